/*
 * Swaps the main menu window for the settings window and back, keeping controller selection and
 * the animator in step; _IsShowing guards both directions so repeated calls do nothing. While
 * settings are showing, the close button either backs out of the delete-save confirmation or
 * closes settings. Confirming a save deletion wipes progress and restarts at the splash scene.
 * Declining restores the settings window and its previous selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Windows;


public class pcMainMenu_SettingsToggler : MonoBehaviour
{
	public float _CrossFadeTime = 1.0f;
	public bool _CloseWithButton = true;
	public string _CloseButton = "UICancel";
	public bool _SaveToConfigOnClose = true;

    public pcMusicPlayer _Music;
    
    [Header("Control Mapper")]
    public bool _ControlMapperAllowed = true;
	public KeyCode _ControlMapperOpenKey = KeyCode.F2;
	
    // Tracking
	protected Animator _myAnimator;
	protected bool _IsShowing = false;
	
    [Header("Main Panel to Disable When Showing Settings")]
	public GameObject _MainMenuWindow;
	private GameObject _MainMenuWindow_LastSelected;
	
    [Header("Main Settings Window")]
	public GameObject _SettingsWindow;

    [Header("Delete Save Data")]
    public CanvasGroup _pnlDeleteSaveDataConfirmWindow;
    public GameObject _pnlDeleteSaveDataWindow_SelectButton;
    private GameObject _pnlDeleteSaveDataConfirmWindow_PrevSelectedGO;


    private void Start()
	{
		// Find animator
		_myAnimator = GetComponentInChildren<Animator> ();

		// hide settings window
		_SettingsWindow.gameObject.SetActive(false);
        if (_pnlDeleteSaveDataConfirmWindow)
        {
            _pnlDeleteSaveDataConfirmWindow.gameObject.SetActive(false);
        }
	}
	
	public void ShowSettingsMenu()
	{
        if (_IsShowing)
		{
			return;
		}
		
		Debug.Log ("Showing settings...");

		// Disable the provided window
		if (_MainMenuWindow)
		{
            // The selection is stored before the window is hidden so HideSettingsMenu can restore
            // focus to the same control.
            _MainMenuWindow_LastSelected = EventSystem.current.currentSelectedGameObject;

			_MainMenuWindow.gameObject.SetActive (false);
		}
		
		// Enable this panel and have the first button selected
		if (_SettingsWindow)
		{
            _SettingsWindow.SetActive(true);

			Button Temp = _SettingsWindow.GetComponentInChildren<Button> ();
			EventSystem.current.SetSelectedGameObject (Temp.gameObject);
		}
		
		// Play the animations
		if (_myAnimator)
		{
			_myAnimator.CrossFade ("Show", _CrossFadeTime);
		}

        // Update state
        _IsShowing = true;

        // Listeners on the settings window get OnSettingsShow once it is active; the option means
        // a missing receiver is not an error.
        _SettingsWindow.SendMessage("OnSettingsShow", SendMessageOptions.DontRequireReceiver);
    }
	
	public void HideSettingsMenu()
	{
		if(!_IsShowing)
		{
			return;
		}
		
		// Update state
		_IsShowing = false;

        // Play the animations
        if (_myAnimator)
		{
			_myAnimator.CrossFade ("Hide", _CrossFadeTime);
		}
		
		if (_SettingsWindow)
		{
            // This is sent before deactivation, so receivers still see the window active when they
            // handle OnSettingsHide.
            _SettingsWindow.SendMessage("OnSettingsHide", SendMessageOptions.DontRequireReceiver);

            // disable this window
            _SettingsWindow.SetActive(false);
		}

		// re-enable the original window
		if (_MainMenuWindow)
		{
			_MainMenuWindow.gameObject.SetActive (true);

			EventSystem.current.SetSelectedGameObject (_MainMenuWindow_LastSelected);
		}

        pcEngineObject.UpdateFPSCap();

        if (_SaveToConfigOnClose)
        {
            pcConfig.Instance.Save();
        }
	}
	
	// Update is called once per frame
	public void Update()
	{
		if(_IsShowing && _CloseWithButton && !string.IsNullOrEmpty(_CloseButton))
		{
			// GetButtonUp fires on release, once per press. If the confirmation prompt is open,
			// the cancel goes to it first, so one press steps back one level instead of closing
			// settings outright.
			if(pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_CloseButton))
			{
                if (_pnlDeleteSaveDataConfirmWindow && _pnlDeleteSaveDataConfirmWindow.gameObject.activeSelf)
                {
                    OnDeleteSaveDataPrompt_No();
                }
                else
                {
                    HideSettingsMenu();
                }
			}
		}
	}

    public void OnDeleteSaveDataClick()
    {
        // These handlers return early while this component or its object is disabled, so stray UI
        // events then change nothing.
        if (!isActiveAndEnabled) { return; }

        // Remembered so OnDeleteSaveDataPrompt_No can return focus to whatever was selected when
        // the prompt opened.
        _pnlDeleteSaveDataConfirmWindow_PrevSelectedGO = EventSystem.current.currentSelectedGameObject;

        _SettingsWindow.gameObject.SetActive(false);
        if (_pnlDeleteSaveDataConfirmWindow)
        {
            _pnlDeleteSaveDataConfirmWindow.gameObject.SetActive(true);
        }

        // Falls back to the first Button found under the confirm panel when no explicit select
        // button is assigned.
        if (_pnlDeleteSaveDataWindow_SelectButton)
        {
            EventSystem.current.SetSelectedGameObject(_pnlDeleteSaveDataWindow_SelectButton);
        }
        else
        {
            Button Temp = _pnlDeleteSaveDataConfirmWindow.GetComponentInChildren<Button>();
            EventSystem.current.SetSelectedGameObject(Temp.gameObject);
        }

        // Mute Music
        if (_Music)
        {
            _Music.Stop();
        }
    }

    public void OnDeleteSaveDataPrompt_Yes()
    {
        if (!isActiveAndEnabled) { return; }

        Debug.Log("Deleting Save Data...");

        // Progress is reset and saved before config is changed and saved, so both stores are
        // written before the scene reload.
        pcPersistentData.Instance.ResetAllProgress();
        pcSaveGameManager.Instance.SaveGame();

        pcConfig.Instance.SetBool("GAME.EnablePet", false);

        pcConfig.Instance.Save();

        Debug.Log("Restarting Splash Screens!");

        // Time scale and listener volume are global and persist across scene loads, so they are
        // restored to normal before restarting.
        Time.timeScale = 1.0f;
        AudioListener.volume = 1.0f;

        SceneManager.LoadScene("pcSplashScreens");
    }

    public void OnDeleteSaveDataPrompt_No()
    {
        if (!isActiveAndEnabled) { return; }

        if (_pnlDeleteSaveDataConfirmWindow)
        {
            _pnlDeleteSaveDataConfirmWindow.gameObject.SetActive(false);
        }

        _SettingsWindow.gameObject.SetActive(true);
        EventSystem.current.SetSelectedGameObject(_pnlDeleteSaveDataConfirmWindow_PrevSelectedGO);

        // Continue Music
        if (_Music)
        {
            _Music.Play();
        }
    }
}
