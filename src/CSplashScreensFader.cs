/*
 * Plays a splash sequence: each active child of _ScreensList, except the fader panel, is shown in
 * turn behind a full-screen Image whose alpha fades out, holds and fades back in. Start collects
 * and hides the screens and shows the first, and Update then runs a four-state machine. After the
 * last screen it loads _NextSceneName, through pcSceneLoader or the SceneManager.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class CSplashScreensFader : MonoBehaviour
{
    public Image _FaderPanel;
    public GameObject _ScreensList;
    public float _FadeTime = 1.0f;
    public float _HoldTime = 2.0f;
    public string _NextSceneName;

    public bool _UseSceneLoader = true;

    protected List<GameObject> _Screens = new List<GameObject>();

    protected float _StartTime;

    protected int _CurrentScreen = -1;
    /// <summary>
    /// States as Update uses them: 0 fades the panel to clear, 1 waits, 2 fades it to opaque and
    /// switches screen, 3 waits on the opaque panel and then loops to 0 or loads the next scene.
    /// </summary>
    protected int _State = 0; //0 = Hold Back Color, 1 = Hold, 2 = Hold Color, 3 = Hold.
    /// <summary>
    /// Starts at 1 so the first screen begins fully covered.
    /// </summary>
    protected float _CurrentFade = 1.0f;
    protected float _CurrentHold = 0;

    void Start()
    {
        Debug.Log("Splash Screen Fader Starting...");
        _FaderPanel.gameObject.SetActive(true); //Activate the FaderPanel itself as it will default to OFF

        foreach (Transform t in _ScreensList.transform)
        {
            // Inactive children are skipped and collected ones are hidden, so only the current
            // screen shows.
            if (t.gameObject != _FaderPanel.gameObject && t.gameObject.activeSelf)
            {
                _Screens.Add(t.gameObject);
                t.gameObject.SetActive(false);
            }
        }

        _StartTime = Time.time;

        _CurrentScreen = 0;
        if (_Screens.Count == 0)
        {
            Debug.LogError("No fading screens!");
            return;
        }

        _Screens[_CurrentScreen].gameObject.SetActive(true);
    }

    protected void UpdateFaderColor()
    {
        Color faderColor = _FaderPanel.color;
        faderColor.a = _CurrentFade;
        _FaderPanel.color = faderColor;
    }

    void Update()
    {
        if (_State == 0) //Fade-In Black
        {
            // With _FadeTime 1 at 60 frames a second, each step removes about 0.0167, so the fade
            // takes about a second.
            _CurrentFade = Mathf.Clamp01(_CurrentFade - (Time.deltaTime * (1 / _FadeTime)));
            UpdateFaderColor();
            if (_CurrentFade <= 0)
            {
                _State = 1;
                return;
            }
        }

        if (_State == 1) //Hold
        {
            _CurrentHold += Time.deltaTime * 1 / _HoldTime;
            if (_CurrentHold >= 1)
            {
                _State = 2;
                _CurrentHold = 0;
                return;
            }
        }

        if (_State == 2) //Fade-Out black
        {
            _CurrentFade = Mathf.Clamp01(_CurrentFade + (Time.deltaTime * (1 / _FadeTime)));
            UpdateFaderColor();
            if (_CurrentFade >= 1)
            {
                _State = 3;
                _CurrentScreen += 1;
                _CurrentHold = 0;

                for (int i = 0; i < _Screens.Count; ++i)
                {
                    // After the last screen the index equals _Screens.Count, so this loop hides
                    // every screen.
                    _Screens[i].gameObject.SetActive(_CurrentScreen == i);
                }
                return;
            }
        }

        if (_State == 3)
        {
            _CurrentHold += Time.deltaTime * 1 / _HoldTime;
            if (_CurrentHold >= 1)
            {
                _State = 0;
                _CurrentHold = 0;

                // Checked only after the hold, so the final screen still gets its fade-out and
                // hold before the load.
                if (_CurrentScreen >= _Screens.Count)
                {
                    //Switch to next scene
                    if (!string.IsNullOrEmpty(_NextSceneName))
                    {
                        if (_UseSceneLoader)
                        {
                            pcSceneLoader.LoadScene(_NextSceneName, false);
                        }
                        else
                        {
                            UnityEngine.SceneManagement.SceneManager.LoadScene(_NextSceneName);
                        }
                    }
                }
                return;
            }
        }
    }
}
