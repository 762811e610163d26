using UnityEngine;
using PC;

/// <summary>
/// Polls the chosen cleaning system every frame and fires the end SFX and cutscene once when it
/// reports fully cleaned.
/// </summary>
public class pcUnlockLevel_Logic_CompletionChecker : MonoBehaviour
{
    [System.Serializable]
    public enum ECondition
    {
        CleanSprayables,
        CleanMoppables,
        FreshenAir
    }

    public ECondition _Condition;

    [Header("End")]
    public bool _PlayCompletedSFX = true;
    public CAudioClipList _CompletedSFX;
    public float _EndCutsceneDelay = 1.0f;
    public pcCutscene _EndCutscene;

    /// <summary>
    /// Set before anything else in TriggerEnd so later frames and repeat calls to Update cannot
    /// start the end a second time.
    /// </summary>
    private bool _IsTriggered = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (_IsTriggered)
            return;

        // Check which condition we're waiting for. 
        if (_Condition == ECondition.CleanSprayables)
        {
            // Check if the sprayable is done.
            if (pcSprayerSystem.Instance.IsCleanedFully)
            {
                TriggerEnd();
            }
        }
        else if (_Condition == ECondition.CleanMoppables)
        {
            // Check if the moppable is done.
            if (pcMopSystem.Instance.IsCleanedFully)
            {
                TriggerEnd();
            }
        }
        else if (_Condition == ECondition.FreshenAir)
        {
            // Check if the air freshener is done.
            if (pcAirFreshenerSystem.Instance.IsCleanedFully)
            {
                TriggerEnd();
            }
        }
    }

    // Trigger the SFX/cutscene to end this unlock level.
    public void TriggerEnd()
    {
        _IsTriggered = true;

        if (_PlayCompletedSFX)
        {
            // Play the SFX.
            _CompletedSFX.Play();
        }

        // Trigger the cutscene.
        if (_EndCutscene)
        {
            // Invoke goes by method name; the cutscene is checked again when it fires because the
            // reference may be gone by then.
            Invoke("TriggerEnd_Cutscene", _EndCutsceneDelay);
        }
    }

    private void TriggerEnd_Cutscene()
    {
        if (_EndCutscene)
        {
            _EndCutscene.CutsceneStart();
        }
    }
}
