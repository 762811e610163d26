/*
 * Lets an exhibit build jump back to a start scene. Releasing the restart key triggers it at once.
 * On a controller, the player holds the first button and releases the second four times. A restart
 * is refused from boot or scene-loader scenes and from the restart scene itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Exhibit_EngineLogic : MonoBehaviour {

    public bool _AllowQuickRestart = true;
    public string _RestartScene = "Exhibit_Welcome";
    public KeyCode _QuickRestartKey = KeyCode.F5;

    public bool _AllowJoystickQuickRestart = true;
    public string _JoystickRestartButtonOne = "Prev Tool";
    public string _JoystickRestartButtonTwo = "Next Tool";
    private int _JoystickQuickRestartSequence = 0;

    private void Update() {

		// When the key fires, the joystick sequence is not checked that frame.
		if (_AllowQuickRestart == true && Input.GetKeyUp(_QuickRestartKey)) {
            RestartScene();
        }
        else if (_AllowJoystickQuickRestart == true) {
            if (pcEngineObject.DefaultRewiredPlayer.GetButton(_JoystickRestartButtonOne)) {
                if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_JoystickRestartButtonTwo)) {
                    _JoystickQuickRestartSequence++;
                    // Example: holding Prev Tool and tapping Next Tool counts 1, 2, 3, 4, and the
                    // fourth release restarts. Releasing any other button while holding resets the
                    // count to 0, and so does letting go of the first button.
                    if (_JoystickQuickRestartSequence >= 4) {
                        RestartScene();
                    }
                }
                else if (pcEngineObject.DefaultRewiredPlayer.GetAnyButtonUp()) {
                    _JoystickQuickRestartSequence = 0;
                }
            }
            else {
                _JoystickQuickRestartSequence = 0;
            }
        }
    }

    void RestartScene() {
        string sceneName = SceneManager.GetActiveScene().name.ToLower();
        // Names are compared in lower case, so a scene such as "BootScene" or "SceneLoader_Main"
        // is refused too.
        if (sceneName.Contains("boot") == false && sceneName.Contains("sceneloader") == false && sceneName != _RestartScene.ToLower()) {
            Debug.Log("Exhibit_EngineLogic: Restarting to scene " + _RestartScene);
            _JoystickQuickRestartSequence = 0;
			// Time.timeScale carries across scene loads, so a paused or slowed scene would
			// otherwise pass its time scale to the restarted one.
			Time.timeScale = 1f;
            pcSceneLoader.LoadScene(_RestartScene);
        }
    }
}
