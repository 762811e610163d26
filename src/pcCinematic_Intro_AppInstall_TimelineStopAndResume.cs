/*
 * Pauses the parent timeline after _PauseOnStartDelay and resumes it on input. Input counts only
 * after _ResumeOnButtonPressDelay seconds of being paused. Other timeline code can also call
 * PauseTimeline and ResumeTimeline directly, and IsPaused tracks which was called last.
 */
using PC;
using UnityEngine;

public class pcCinematic_Intro_AppInstall_TimelineStopAndResume : MonoBehaviour
{
    public bool _PauseOnStart = true;
    public float _PauseOnStartDelay = 0;
    public bool _ResumeOnButtonPress = true;
    public float _ResumeOnButtonPressDelay = 1.0f;
    public string _ResumeButton = "UISubmit";
    public bool _ResumeOnAnyButton = false;
    [Header("If NULL, auto-set from parent")]
    public UnityEngine.Playables.PlayableDirector _Director;

    public bool IsPaused { get; private set; }

    void Start()
    {
        if(_Director ==  null)
        {
            // Looks for the director on this object or its parents when none is assigned.
            _Director = gameObject.GetComponentInParent<UnityEngine.Playables.PlayableDirector>();
        }

        if(_PauseOnStart)
        {
            Invoke("PauseTimeline", _PauseOnStartDelay);
        }
    }

    public void PauseTimeline()
    {
        _Director.Pause();
        IsPaused = true;
    }

    public void ResumeTimeline()
    {
        _Director.Resume();
        IsPaused = false;
    }

    void Update()
    {
        if(IsPaused && _ResumeOnButtonPress)
        {
            // The delay counts down only while paused and is never reset. It applies only to the
            // first pause; later pauses can be resumed at once.
            if(_ResumeOnButtonPressDelay > 0)
            {
                _ResumeOnButtonPressDelay -= Time.deltaTime;
                return;
            }

            // Resumes either on any key going down, when that option is on, or when the named
            // input action is released.
            if((_ResumeOnAnyButton && Input.anyKeyDown) || (!string.IsNullOrEmpty(_ResumeButton) && pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_ResumeButton)))
            {
                ResumeTimeline();
            }
        }
    }
}
