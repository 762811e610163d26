/*
 * Pauses the game and shows a child canvas when Rewired reports that the default player has lost
 * its last joystick. Before pausing it saves the time scale, audio volume and UI selection. Any
 * key press while the canvas is visible hides it and restores those three saved values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class pcControllerDisconnectedPrompt : MonoBehaviour
{
    public bool _IsEnabled = true;
    /// <summary>
    /// Found among this object's children in Start. Its active state is the single flag for whether
    /// the prompt is showing.
    /// </summary>
    Canvas _ControllerDisconnectedCanvasPrompt;
    protected float _ControllerDisconnected_OrgTimeScale = 1.0f, _ControllerDisconnected_OrgVolume = 1.0f;
    protected GameObject _ControllerDisconnected_OrgSelectedGO = null;
    void Start()
    {
        // Without a canvas there is nothing to show, so the whole object is switched off and the
        // input events are never subscribed.
        _ControllerDisconnectedCanvasPrompt = gameObject.GetComponentInChildren<Canvas>();
        if (_ControllerDisconnectedCanvasPrompt == null)
        {
            Debug.LogError("pcControllerDisconnectedPrompt: no Canvas child object!");
            gameObject.SetActive(false);
            return;
        }
        _ControllerDisconnectedCanvasPrompt.gameObject.SetActive(false);
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    void Update()
    {
        if (!_IsEnabled) return;

        // Update keeps running while Time.timeScale is 0, so the prompt can still be dismissed
        // during the pause it caused.
        if (_ControllerDisconnectedCanvasPrompt && _ControllerDisconnectedCanvasPrompt.gameObject.activeSelf)
        {
            // Dismiss the prompt by pressing any key
            if (Input.anyKeyDown)
            {
                HideControllerDisconnectedPrompt();
            }
            return;
        }
    }

    /// <summary>
    /// Reconnecting only logs. The prompt stays up until a key is pressed.
    /// </summary>
    void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        if (!_IsEnabled || !isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("pcControllerDisconnectedPrompt: Controller was Connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        if (!_IsEnabled || !isActiveAndEnabled)
        {
            return;
        }
        Debug.Log("pcControllerDisconnectedPrompt: Controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        
        // Pause the game if the default player has no joysticks left
        if (
            pcEngineObject.DefaultRewiredPlayer != null
            && pcEngineObject.DefaultRewiredPlayer.controllers.joystickCount <= 0
            )
        {
            // Last joystick was disconnected!
            ShowControllerDisconnectedPrompt();
        }
    }

    /// <summary>
    /// The activeSelf guard stops a repeated disconnect from saving the already paused values of 0
    /// over the real ones.
    /// </summary>
    void ShowControllerDisconnectedPrompt()
    {
        // Make sure we show it
        if (_ControllerDisconnectedCanvasPrompt && !_ControllerDisconnectedCanvasPrompt.gameObject.activeSelf)
        {
            _ControllerDisconnectedCanvasPrompt.gameObject.SetActive(true);


            // Pause the game, mute audio, and deselect everything
            _ControllerDisconnected_OrgTimeScale = Time.timeScale;
            Time.timeScale = 0;
            _ControllerDisconnected_OrgVolume = AudioListener.volume;
            AudioListener.volume = 0;
            // Clearing the selection keeps UI navigation from acting on the menu behind the
            // prompt.
            _ControllerDisconnected_OrgSelectedGO = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Restores exactly what ShowControllerDisconnectedPrompt saved. The guard keeps it from
    /// running when the prompt was never shown.
    /// </summary>
    void HideControllerDisconnectedPrompt()
    {
        // Make sure we hide it
        if (_ControllerDisconnectedCanvasPrompt && _ControllerDisconnectedCanvasPrompt.gameObject.activeSelf)
        {
            _ControllerDisconnectedCanvasPrompt.gameObject.SetActive(false);


            // Unpause the game, unmute audio and reselect whatever was selected before
            Time.timeScale = _ControllerDisconnected_OrgTimeScale;
            AudioListener.volume = _ControllerDisconnected_OrgVolume;
            EventSystem.current.SetSelectedGameObject(_ControllerDisconnected_OrgSelectedGO);
        }
    }
}
