/*
 * Drives the welcome screen. After a short delay, the settings key opens the settings window and
 * selects a button in it. Any other key press fades to the next scene and disables this component.
 * Input is ignored while the window is open, and closing it restarts the delay at one second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Exhibit_Welcome_Logic : MonoBehaviour {

    public float _StartDelay = 1f;
    public string _NextScene = "Exhibit_Tutorial";
    public KeyCode _ShowSettingsButton = KeyCode.F3;

    [Header("Main Settings Window")]
    public GameObject _SettingsWindow;

    private bool _IsShowingSetting = false;

    void Start () {
	
	}
	
	void Update () {
        // The delay counts down by Time.deltaTime, so at 60 fps the default 1 second blocks input
        // for about 60 frames.
        if (_StartDelay > 0f) {
            _StartDelay -= Time.deltaTime;
            return;
        }

        // if showing setting, check to see if we stop
        if (_IsShowingSetting) {
            if (_SettingsWindow.gameObject.activeSelf == false) {
                _IsShowingSetting = false;
                // Restarting the delay stops the press that closed the window from also starting
                // the game.
                _StartDelay = 1f;
            }
            return;
        }

        // see if we showline the setting
        if (Input.GetKeyDown(_ShowSettingsButton) && _SettingsWindow) {
            _SettingsWindow.SetActive(true);
            _IsShowingSetting = true;
            Button settingsBtn = _SettingsWindow.GetComponentInChildren<Button>();
            EventSystem.current.SetSelectedGameObject(settingsBtn.gameObject);
            _SettingsWindow.SendMessage("OnSettingsShow", SendMessageOptions.DontRequireReceiver);
            return;
        }

        // any key will start the level
        if (Input.anyKeyDown) {
            pcEngineObject.FadeOutAndChangeScene(_NextScene);
            // Disabling the component stops further Update calls, so one press triggers only one
            // scene change.
            this.enabled = false;
            return;
        }
    }
}
