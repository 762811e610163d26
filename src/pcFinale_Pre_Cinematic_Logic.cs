/*
 * Runs the pre-finale sequence. It shows the spotlight after a delay, starts the cutscene after
 * that, and fades out to _NextMap some seconds after the cutscene ends. Each step is scheduled
 * with Invoke by method name, so the private method names must match those strings.
 */
using K;
using PC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class pcFinale_Pre_Cinematic_Logic : MonoBehaviour
{
    public string _NextMap = "pcFinale";

    public bool _ShowSpotlight = true;
    public float _ShowSpotlightDelay = 1.0f;
    public GameObject _SpotlightContainer;
    public CAudioClipList _ShowSpotlightSFX;

    public bool _PlayCutscene = true;
    public float _PlayCutsceneDelay = 2.0f;
    public pcCutscene _Cutscene;

    public bool _OnEndPlaySFX = true;
    public CAudioClipList _OnEndSFX;
    public float _OnEndFadeoutDelay = 4f;
    public bool _OnEndReturnToMainMenu = true;

    void Start()
    {
        if(_SpotlightContainer && _ShowSpotlight)
        {
            _SpotlightContainer.SetActive(false);

            Invoke("ShowSpotlight", _ShowSpotlightDelay);
        }

        if(_PlayCutscene && _Cutscene)
        {
            // The end listener is added before the cutscene is scheduled, so OnCutsceneEnd is sure
            // to hear the end.
            _Cutscene._OnEndEvent.AddListener((c) =>
            {
                OnCutsceneEnd(c);
            });

            // The cutscene waits for the spotlight as well. With the default delays, it starts at
            // 1 + 2 = 3 seconds.
            Invoke("PlayCutscene", _PlayCutsceneDelay + (_ShowSpotlight ? _ShowSpotlightDelay : 0f));
        }
    }

    private void ShowSpotlight()
    {
        _SpotlightContainer.SetActive(true);
        _ShowSpotlightSFX.Play();
    }

    private void PlayCutscene()
    {
        _Cutscene.CutsceneStart();
    }

    public void OnCutsceneEnd(pcCutscene inC)
    {
        if(_OnEndPlaySFX)
        {
            _OnEndSFX.Play();
        }

        // The end sound plays at once; the fade and scene change follow after _OnEndFadeoutDelay
        // seconds.
        Invoke("EndLevel", _OnEndFadeoutDelay);
    }

    private void EndLevel()
    {
        Debug.Log("Marking as Game Beaten!");

        pcEngineObject.FadeOutAndChangeScene(_NextMap, false);
    }
}
