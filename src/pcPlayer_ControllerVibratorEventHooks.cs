/*
 * Turns tool and cleaning events from the event system into controller vibrations through the
 * sibling pcPlayer_ControllerVibrator. One-shot events play their definition at once, replacing
 * whatever is playing. Vacuum and sprayer use is polled each frame and their looping definition is
 * restarted whenever no vibration is running, so a one-shot event interrupts the loop and the loop
 * resumes after it. Any definition left unassigned is skipped.
 */
using UnityEngine;

//Tiny class that hooks up control vibrations to various callbacks, using the pcPlayer_ControllerVibrator on the pcPlayer
public class pcPlayer_ControllerVibratorEventHooks : MonoBehaviour, pcPlayer_Tool_Vacuum.IEvents, pcPlayer_Tool_AirFreshener.IUsed, pcMoppable.ICleaned, pcSprayable.ICleaned, pcGrime.ICleaned
{
    [Header("One time calls")]
    public pcVibrationsDefinition _VacuumSwallowVib;
    public pcVibrationsDefinition _VacuumEjectVib;
    public pcVibrationsDefinition _GrimeCleanedVib;
    public pcVibrationsDefinition _MoppableCleanedVib;
    public pcVibrationsDefinition _SprayableCleanedVib;

    [Header("Continuous, Using calls")]
    public pcVibrationsDefinition _UsingVacuumVib;
    public pcVibrationsDefinition _UsingSprayableVib;
    public pcVibrationsDefinition _UsingAirFreshenerVib;

    pcPlayer_ControllerVibrator _Vib;

    private pcPlayer_Tool_Vacuum _ToolVacuum;
    private pcPlayer_Tool_Sprayer _ToolSprayer;

    // Start is called before the first frame update
    void Start()
    {
        pcEventSystem.Register<pcPlayer_Tool_Vacuum.IEvents>(this);
        pcEventSystem.Register<pcMoppable.ICleaned>(this);
        pcEventSystem.Register<pcSprayable.ICleaned>(this);
        pcEventSystem.Register<pcGrime.ICleaned>(this);
        pcEventSystem.Register<pcPlayer_Tool_AirFreshener.IUsed>(this);

        _Vib = GetComponent<pcPlayer_ControllerVibrator>();

        // Passing true also finds tools on inactive children, so tools that are switched off at
        // start are still found.
        _ToolVacuum = GetComponentInChildren<pcPlayer_Tool_Vacuum>(true);
        _ToolSprayer = GetComponentInChildren<pcPlayer_Tool_Sprayer>(true);
    }

    private void OnDestroy()
    {
        pcEventSystem.Unregister<pcPlayer_Tool_Vacuum.IEvents>(this);
        pcEventSystem.Unregister<pcMoppable.ICleaned>(this);
        pcEventSystem.Unregister<pcSprayable.ICleaned>(this);
        pcEventSystem.Unregister<pcGrime.ICleaned>(this);
        pcEventSystem.Unregister<pcPlayer_Tool_AirFreshener.IUsed>(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Restarting only when nothing is playing lets one-shot vibrations finish and then resumes
        // the held-tool rumble.
        if (_UsingVacuumVib != null && _ToolVacuum.IsBeingUsed && !_Vib.IsPlayingVibration)
            _Vib.PlayVribration(_UsingVacuumVib);


        if (_UsingSprayableVib != null && _ToolSprayer.IsBeingUsed && !_Vib.IsPlayingVibration)
            _Vib.PlayVribration(_UsingSprayableVib);
    }

    public void OnVacuumSwallowedRB(Rigidbody inRB)
    {
        // Unity's object-to-bool check, which also treats destroyed assets as absent.
        if (_VacuumSwallowVib)
            _Vib.PlayVribration(_VacuumSwallowVib);
    }

    public void OnVacuumEjectedRB(Rigidbody inRB)
    {
        if (_VacuumEjectVib)
            _Vib.PlayVribration(_VacuumEjectVib);
    }

    public void OnMoppableCleaned(pcMoppable inSprayable)
    {
        if(_MoppableCleanedVib != null)
            _Vib.PlayVribration(_MoppableCleanedVib);
    }
    public void OnSprayableCleaned(pcSprayable inSprayable)
    {
        if (_SprayableCleanedVib != null)
            _Vib.PlayVribration(_SprayableCleanedVib);
    }
    public void OnGrimeCleaned( pcGrime inGrime )
    {
        if ( _GrimeCleanedVib != null )
            _Vib.PlayVribration( _GrimeCleanedVib );
    }
    /// <summary>
    /// Plays the definition from the Using group once per event, not from the per-frame polling in
    /// Update.
    /// </summary>
    public void OnAirFreshenerUsed()
    {
        if (_UsingAirFreshenerVib != null)
            _Vib.PlayVribration(_UsingAirFreshenerVib);
    }
}
