/*
 * Shows a canvas where the player chooses between twin-stick and simple controls. Each choice
 * writes the GAME.SimpleControls config flag, hides the canvas, saves the config, plays a sound
 * and raises _OnModePicked. IsShowing follows the visibility set by Awake, Show and
 * HideAndSaveToConfig.
 */
using PC.CleaningUp;
using System;
using UnityEngine;
using UnityEngine.Events;

public class pcTutorial_01_ControlModePicker : MonoBehaviour
{
	[Serializable] public class CEvent : UnityEvent {}
    
	public bool _HideOnAwake;
    public bool IsShowing { get; private set; }
    Canvas _myCanvas;

	public PC.CAudioClipList _MakeSelectionSFX;
	public CEvent _OnModePicked;
	private void Awake()
    {
        // The first Canvas found on this object or its children is the one shown and hidden.
        _myCanvas = GetComponentInChildren<Canvas>();

        if (_HideOnAwake)
        {
            _myCanvas.gameObject.SetActive(false);
        }
        else
        {
            IsShowing = true;
        }
    }

    public void Show()
    {
        IsShowing = true;
        _myCanvas.gameObject.SetActive(true);
    }

    public void HideAndSaveToConfig()
    {
        IsShowing = false;
        _myCanvas.gameObject.SetActive(false);
        pcConfig.Instance.Save();
    }

    public void OnPickTwinStick()
    {
        // The flag is set before HideAndSaveToConfig so the save includes the choice.
        pcConfig.Instance.SetBool("GAME.SimpleControls", false);
        HideAndSaveToConfig();
        _MakeSelectionSFX.Play();
		_OnModePicked?.Invoke();
	}

    public void OnPickSimple()
    {
        pcConfig.Instance.SetBool("GAME.SimpleControls", true);
        HideAndSaveToConfig();
        _MakeSelectionSFX.Play();
		_OnModePicked?.Invoke();
	}
}
