/*
 * Controls the app-install intro cinematic. Start plays the timeline after a delay. Holding the
 * skip button long enough, or a call to GoToNextScene, loads either the first tutorial scene or
 * the overworld.
 */
using PC;
using UnityEngine;

public class pcCinematic_Intro_AppInstall_Logic : MonoBehaviour
{
    public float _StartDelay = 2.0f;
    public UnityEngine.Playables.PlayableDirector _PlayableDirector;

    public string _NextScene = "pcTutorial_01";
    public bool _AllowSkip = true;
    public string _SkipButton = "UICancel";
    public float _SkipHoldDuration = 1.0f;

    private float _SkipTimer = -1f;

    void Start()
    {
        Invoke("PlayTimeline", _StartDelay);
    }

    void Update()
    {
        if(_AllowSkip)
        {
            // The timer grows while the button is held and drops to 0 on release. With a 1.0 s
            // duration, the button must be held about one real second without letting go.
            if(pcEngineObject.DefaultRewiredPlayer.GetButton(_SkipButton))
            {
                // Unscaled time keeps skipping possible even if the time scale is changed.
                _SkipTimer += Time.unscaledDeltaTime;
            }
            else
            {
                _SkipTimer = 0;
            }

            if(_SkipTimer >= _SkipHoldDuration)
            {
                GoToNextScene();
            }
        }
    }

    private void PlayTimeline()
    {
        _PlayableDirector.Play();
    }

    public void GoToNextScene()
    {
        string nextMap;
        // The tutorial scene is used only if the tutorial has not been completed and a scene name
        // is set; otherwise the active scenario's overworld scene is loaded.
        if(!pcPersistentData.Instance._HasCompletedTutorial && !string.IsNullOrEmpty(_NextScene))
        {
            nextMap = _NextScene;
        }
        else
        {
            nextMap = pcEngineObject.Instance.GetActiveScenario()._OverworldScene;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(nextMap);
    }
}
