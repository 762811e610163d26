using Cinemachine;
using UnityEngine;
using PC;

/// <summary>
/// Runs before default-order scripts so the start camera priority and the disabled mover are in
/// place before other Start and Update code sees the scene.
/// </summary>
[DefaultExecutionOrder(-100)] // Set the script to run first.
public class pcUnlockLevel_Logic : MonoBehaviour
{
    public pcPlayer_Tool_Base _UnlockTool;

    public CinemachineVirtualCamera _StartCamera;
    [Header("Camera Zoom")]
    public float _CameraSwitchDelay = 1.0f;
    public CAudioClipList _CameraSwitchSFX;
    public float _CameraSwitchSFXDelay = 0.5f;
    
    [Header("Initial Cutscene")]
    public pcCutscene _InitialCutscene;
    public float _InitialCutsceneDelay = 2.0f;
    public bool _AutoEquip = true;

    private pcPlayer_MoverBase _PlayerMover;
    private pcPlayer_ToolManager _PlayerToolManager;

    // Awake. This happens when the scene is first loaded.
    private void Awake()
    {
        // Save references to things in the scene.
        _PlayerMover = FindObjectOfType<pcPlayer_MoverBase>();
        _PlayerToolManager = FindObjectOfType<pcPlayer_ToolManager>();

        // Change our camera setup so we start where that camera is, rather than overview. Also, turn movement OFF because
        // we don't want the player to be allowed to move when the start camera hasn't transitioned to the main player camera.
        // We will enable movement when the cutscene starts.
        _StartCamera.Priority = 1000;
        // Movement stays off until PlayInitialCutscene, which runs _CameraSwitchDelay plus
        // _InitialCutsceneDelay after Start (1 + 2 = 3 seconds by default).
        _PlayerMover.enabled = false;

        // Permanently unlock the tool, and don't let any cutscene code unlock it for us.
        if (_UnlockTool)
            _UnlockTool.UnlockPermanently();
    }

    private void Start()
    {
        // Invoke calls by method name, so renaming SwitchCameras or the other invoked methods
        // breaks these calls silently.
        Invoke("SwitchCameras", _CameraSwitchDelay);
    }
    
    // Switch the camera priority so that the overview camera is now in charge.  
    private void SwitchCameras()
    {
        _StartCamera.Priority = 0;
        
        // Switch the camera
        Invoke("PlayCameraSwitchSFX", _CameraSwitchSFXDelay);
        
        // Both invokes are timed from this switch, not from each other: with defaults the SFX
        // plays at 1.5 s and the cutscene at 3 s after Start.
        Invoke("PlayInitialCutscene", _InitialCutsceneDelay);
    }
    
    // Play the camera switch SFX
    private void PlayCameraSwitchSFX()
    {
        _CameraSwitchSFX.Play();
    }

    // Play the initial cutscene.
    private void PlayInitialCutscene()
    {
        _InitialCutscene.CutsceneStart();
        // Re-enable the movement.
        _PlayerMover.enabled = true;

        // Quickly equip the tool if it's set to perform that behavior.
        if (_UnlockTool && _AutoEquip)
        {
            // ChangeTool is generic, so the runtime type is mapped to a type argument here; a tool
            // type not listed is unlocked but never equipped.
            if (_UnlockTool is pcPlayer_Tool_Broom)
                _PlayerToolManager.ChangeTool<pcPlayer_Tool_Broom>();
            else if (_UnlockTool is pcPlayer_Tool_Vacuum)
                _PlayerToolManager.ChangeTool<pcPlayer_Tool_Vacuum>();
            else if (_UnlockTool is pcPlayer_Tool_Sprayer)
                _PlayerToolManager.ChangeTool<pcPlayer_Tool_Sprayer>();
            else if (_UnlockTool is pcPlayer_Tool_Mop)
                _PlayerToolManager.ChangeTool<pcPlayer_Tool_Mop>();
            else if (_UnlockTool is pcPlayer_Tool_AirFreshener)
                _PlayerToolManager.ChangeTool<pcPlayer_Tool_AirFreshener>();
        }
    }

    // Player's first tutorial level is over. This gets called from an event coming from the pcCutscene
    // attached to the final cutscene.
    public void OnEndCutsceneFinished()
    {
        // Star and tutorial data are written only when LevelData exists, but the level is marked
        // beaten and transitioned either way.
        if(pcLevelLogic_CU.InstanceCU.LevelData != null)
        {
            pcLevelLogic_CU.InstanceCU.LevelData._StarsEarned = 1;
            pcLevelLogic_CU.InstanceCU.LevelData._StarsAvailable = 1;
            pcLevelLogic_CU.InstanceCU.LevelData._IsTutorial = true;
            pcLevelLogic_CU.InstanceCU.LevelData._PlayedTimesCount++;
        }

        // Mark the level as beaten.
        pcLevelLogic_CU.InstanceCU.MarkLevelBeaten();

        // Perform a level transition to move us to the next level now, probably Orientation.
        pcLevelLogic_CU.InstanceCU.TransitionToNextScene();
    }
}
