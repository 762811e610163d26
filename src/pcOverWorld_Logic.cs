/*
 * Runs the overworld's input and scene flow as a singleton that level markers reach through
 * Instance. Markers report enter and exit, which set the current marker and show or hide the level
 * info canvas. Update then turns button presses into activating that marker, asking to delete its
 * progress, or going to the crow house scene. Activation either changes scene directly or, in New
 * Game Plus, opens a mode picker whose buttons choose normal or sandbox play. The delete confirm
 * and the mode picker are modal: while either is open, Update only fades it in and
 * CanMarkerLogicProcess rejects marker actions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

using PC;

public class pcOverWorld_Logic : MonoBehaviour, ILevelPauseMenu
{
	public bool _SaveGameOnStart = true;

	private GameObject _PlayerGO = null;
	public Vector3 _StartPlayerPositionOffset = new Vector3(0f, 3f, 0f);

    [Header("Controls")]
    public bool _ActivateOnMouseClick = true;
    public string _ActivateMarkerButton = "Crow Action";
    public string _DeleteLevelDataMarkerButton = "Cancel";
    public string _CrowHouseButton = "ShowLevelObjectives";

    // GUI
    
    [Header("Delete Level Progress Confirm")]
    public CanvasGroup _DeleteLevelProgressConfirmCanvas = null;
	public Button _DeleteLevelProgressConfirmCanvas_FirstButton = null;
	
	public PC.CAudioClipList _DeleteLevelProgressConfirmCanvasShowSFX = null;
	public PC.CAudioClipList _DeleteLevelProgressConfirmCanvas_YesSFX = null;
	public PC.CAudioClipList _DeleteLevelProgressConfirmCanvas_NoSFX = null;
	/// <summary>
	/// Set only while the Yes handler reuses the No handler, to silence the No sound.
	/// </summary>
	private bool _IsConfirmingDeleteLevelProgress = false;
	
	[Header("Level Select: Mode Picker")]
	public CanvasGroup _LevelModePickerCanvas = null;
	protected Button _LevelModePickerCanvas_FirstButton = null;
	private bool _IsShowingLevelModePicker = false;
	
	public PC.CAudioClipList _UnlockLevelsCheatActivatedSFX = null;
	
	[Header("Debug")]
	public bool _EditorAllowAllLevels = false;
	
	private pcOverWorld_LevelInfoCanvas _LevelInfoCanvas = null;
	
	private pcMusicPlayer _Music = null;

	private bool _IsChangingLevel = false;

    /// <summary>
    /// Seconds during which Update ignores all input; at zero or below it has no effect.
    /// </summary>
    private float _FreezeControlTimer = -1f;
	
	/// <summary>
	/// Marker last entered while marker logic could process; only that same marker's exit clears
	/// it.
	/// </summary>
	private pcOverWorld_LevelMarker _CurrentLevelMarker = null;
	
	// === SINGLETON INSTANCE =========================

	protected static pcOverWorld_Logic sInstance = null;
	
	void Awake()
	{
		// The last Awake wins; Instance searches the scene only while this is null.
		sInstance = this;
		
		_LevelInfoCanvas = FindObjectOfType<pcOverWorld_LevelInfoCanvas>();
		
		// Cached before the canvas is deactivated, because GetComponentInChildren without
		// includeInactive does not return components on inactive objects.
		_LevelModePickerCanvas_FirstButton = _LevelModePickerCanvas.gameObject.GetComponentInChildren<Button>();
		_LevelModePickerCanvas.gameObject.SetActive(false);
		
		// Delete level progress confirm
		_DeleteLevelProgressConfirmCanvas.alpha = 0f;
		_DeleteLevelProgressConfirmCanvas.gameObject.SetActive(false);
		
		// Try to find the player
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
		if(pcPersistentData.Instance && _PlayerGO != null)
		{
			// Set camera position while preserving offset
			Camera cam = Camera.main;
			Vector3 camOffset = Vector3.zero;
			if(cam)
			{
				camOffset = cam.transform.position - _PlayerGO.transform.position;
			}
			
			if(cam)
			{
				cam.transform.position = _PlayerGO.transform.position + camOffset;
			}
		}
	}
	
	public void Start()
	{
		if(_SaveGameOnStart && pcSaveGameManager.Instance)
		{
			pcSaveGameManager.Instance.SaveGame();
		}
		
		_Music = FindFirstObjectByType<pcMusicPlayer>();
		
		// Paired with Unregister in OnDestroy; this is what delivers OnLevelPauseMenu callbacks.
		pcEventSystem.Register<ILevelPauseMenu>(this);
	}

	private void Update()
	{
		// This freeze is so that the first time you show this screen, it will show your level sucessfully
		// Otherwise if you press "SHIFT" on the game over screen it will auto-select the play button...
		if(_FreezeControlTimer > 0f)
		{
			// Counts down and swallows the frame, so the button release that closed a dialog is
			// not read again as marker input.
			_FreezeControlTimer -= Time.deltaTime;
			return;
		}
		
		if(pcCutscene.IsCutscenePlaying || pcPhotoMode.IsPhotomodeActive)
		{
			return;
		}
		
		if(_IsChangingLevel)
		{
			return;
		}
		
		if(_IsShowingLevelModePicker)
		{
			// Alpha rises by 2 per second, so the picker fades in over 0.5 s; no other input is
			// read while it is shown.
			_LevelModePickerCanvas.alpha += Time.deltaTime / 0.5f;
			
			if(_LevelModePickerCanvas.alpha >= 1f)
			{
				_LevelModePickerCanvas.alpha = 1f;
			}
			
			return;
		}
		
		if(_DeleteLevelProgressConfirmCanvas &&
		   _DeleteLevelProgressConfirmCanvas.gameObject.activeSelf)
		{
			_DeleteLevelProgressConfirmCanvas.alpha += Time.deltaTime / 0.5f;
			if(_DeleteLevelProgressConfirmCanvas.alpha >= 1f)
			{
				_DeleteLevelProgressConfirmCanvas.alpha = 1f;
			}
			
			return;
		}

		// Crow house
		if(_AllowCrowHouse && pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_CrowHouseButton))
		{
			// The crow house button is checked before marker input and wins if both are released
			// in the same frame.
			SaveOverworldPosition();
			GoToCrowHouse();
			return;
		}

		// Select Marker
		if(_CurrentLevelMarker && _CurrentLevelMarker._IsUnlocked)
		{
			// At most one action runs per frame, in this order: activate button, delete button,
			// mouse click.
			if(!string.IsNullOrEmpty(_ActivateMarkerButton) && pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_ActivateMarkerButton))
			{
				ActivateLevelMarker(_CurrentLevelMarker);
				return;
			}
			if(!string.IsNullOrEmpty(_DeleteLevelDataMarkerButton) && pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_DeleteLevelDataMarkerButton))
			{
				DeleteProgressForLevelMarker(_CurrentLevelMarker);
				return;
			}
			if(_ActivateOnMouseClick && Input.GetKeyUp(KeyCode.Mouse0))
			{
				ActivateLevelMarker(_CurrentLevelMarker);
				return;
			}
		}
		
		bool isCheatCodeActive = pcEngineObject.Instance.IsLevelSkipCodeSquenceActivated;
		// && binds tighter than ||, so the F7 key needs cheats allowed while an active skip code
		// sequence works on its own; either way every marker in the scene is unlocked.
		if(pcEngineObject.ShouldAllowCheats() && Input.GetKeyUp(KeyCode.F7) || isCheatCodeActive)
		{
			pcOverWorld_LevelMarker[] allMarkers = FindObjectsOfType<pcOverWorld_LevelMarker>();
			foreach(pcOverWorld_LevelMarker marker in allMarkers)
			{
				marker._IsUnlocked = true;
			}
			
			_UnlockLevelsCheatActivatedSFX.Play();
		}
	}

	public void OnLevelPauseMenu(bool inIsShowing)
	{
		if(inIsShowing == false)
		{
			// Closing the pause menu cancels an open delete confirm through the No path, which
			// also restarts the music and plays the No sound.
			if(_DeleteLevelProgressConfirmCanvas.gameObject.activeSelf)
			{
				OnDeleteLevelProgressConfirmClickNo();
			}
			
			if(_IsShowingLevelModePicker)
			{
				_IsShowingLevelModePicker = false;
				_LevelModePickerCanvas.gameObject.SetActive(false);
			}
		}
	}
	
	private bool CanMarkerLogicProcess
	{
		get
		{
			// A time scale of zero or below, such as while paused, also blocks marker actions.
			if(Time.timeScale <= 0f ||
			   pcCutscene.IsCutscenePlaying ||
			   pcPhotoMode.IsPhotomodeActive ||
			   _IsChangingLevel ||
			   _IsShowingLevelModePicker ||
			   (_DeleteLevelProgressConfirmCanvas && _DeleteLevelProgressConfirmCanvas.gameObject.activeSelf))
			{
				return false;
			}
			
			return true;
		}
	}

	// Level Marker functions
	public void OnLevelMarkerEntered(pcOverWorld_LevelMarker inMarker)
	{
		Debug.Log("Overworld Entering Level Marker: " + inMarker.gameObject.name);

		// An enter that arrives while blocked is dropped after the log, so the previous current
		// marker stays in place.
		if(!CanMarkerLogicProcess)
			return;
		
		_CurrentLevelMarker = inMarker;
		
		if(_LevelInfoCanvas)
		{
			_LevelInfoCanvas.ShowInfoPanel(_CurrentLevelMarker);
		}
	}

	public void OnLevelMarkerExited(pcOverWorld_LevelMarker inMarker)
	{
		Debug.Log("Overworld Exiting Level Marker: " + inMarker.gameObject.name);
		
		// Hiding runs for any exiting marker, but the current marker is cleared only when it is
		// the one leaving.
		if(_LevelInfoCanvas && _LevelInfoCanvas.IsShowing)
		{
			_LevelInfoCanvas.HideInfoPanel();
		}
		
		if(_CurrentLevelMarker == inMarker)
		{
			_CurrentLevelMarker = null;
		}
	}

	private void ActivateLevelMarker(pcOverWorld_LevelMarker inMarker)
	{
		if(!CanMarkerLogicProcess)
			return;
		
		Debug.Log("Overworld Activating Level Marker: " + inMarker.gameObject.name);
		
		SaveOverworldPosition();
		
		// Uses the engine's New Game Plus flag, not the marker's own copy.
		if(pcEngineObject.IsNewGamePlus)
		{
			_IsShowingLevelModePicker = true;
			_LevelModePickerCanvas.alpha = 0f;
			_LevelModePickerCanvas.gameObject.SetActive(true);
			
			// Selection is cleared now and the first picker button is selected after 0.5 s. Invoke
			// finds the method by its string name, so renaming the method breaks the call.
			EventSystem.current.SetSelectedGameObject(null);
			Invoke("SelectLevelModePickerFirstButton", 0.5f);
			
			return;
		}
		
		// Blocks further input and marker processing while the scene fades out.
		_IsChangingLevel = true;
		pcEngineObject.sIsSandboxMode = false;
		
		// Not new game plus then just go to the level and play
		GoToMarkerLevel(inMarker);
	}
	
	private void SelectLevelModePickerFirstButton()
	{
		EventSystem.current.SetSelectedGameObject(_LevelModePickerCanvas_FirstButton.gameObject);
	}

	private void GoToMarkerLevel(pcOverWorld_LevelMarker inMarker)
	{
		// The scene name defaults to the marker's GameObject name, not its LevelID, e.g. a marker
		// named Level03 with no custom scene loads Level03.
		string nextLevelName = inMarker.gameObject.name;
		
		if(!string.IsNullOrEmpty(inMarker._CustomSceneName))
		{
			nextLevelName = inMarker._CustomSceneName;
		}

        bool skipLoader = inMarker._CustomSceneSkipLoader;
		
		Debug.Log("Going to next level: " + nextLevelName);

        // Calls the engine directly rather than this class's FadeOutAndChangeScene, so the music
        // is not faded here.
        pcEngineObject.FadeOutAndChangeScene(nextLevelName, skipLoader);
    }

	private void DeleteProgressForLevelMarker(pcOverWorld_LevelMarker inMarker)
	{
		if(!CanMarkerLogicProcess)
			return;
		
		// Checks the current marker rather than inMarker, and deleting needs CanDeleteLevelData,
		// which is true only for markers using live data.
		if(_CurrentLevelMarker == null || _CurrentLevelMarker.CanDeleteLevelData == false)
			return;
		
		// An active canvas makes the dialog modal: Update fades it in and CanMarkerLogicProcess
		// now returns false.
		_DeleteLevelProgressConfirmCanvas.gameObject.SetActive(true);
		_DeleteLevelProgressConfirmCanvas.alpha = 0f;
		
		_LevelInfoCanvas.HideInfoPanel();
		EventSystem.current.SetSelectedGameObject(null);
		Invoke("SelectDeleteLevelProgressFirstButton", 0.5f);
		
		if(_Music)
		{
			_Music.FadeOut();
		}
		
		if(_DeleteLevelProgressConfirmCanvasShowSFX != null)
		{
			_DeleteLevelProgressConfirmCanvasShowSFX.Play();
		}
	}
	
	private void SelectDeleteLevelProgressFirstButton()
	{
		EventSystem.current.SetSelectedGameObject(_DeleteLevelProgressConfirmCanvas_FirstButton.gameObject);
	}

	[Header("Crow House")]
    public bool _AllowCrowHouse = true;
    public string _CrowHouseSceneName = "pcCrowHouse";

    protected void GoToCrowHouse()
	{
		if(!CanMarkerLogicProcess)
			return;
		
		// Set before the fade so no marker action or second crow house request can run.
		_IsChangingLevel = true;
		
		FadeOutAndChangeScene(_CrowHouseSceneName);
	}
	
	private void FadeOutAndChangeScene(string inScene)
	{
		if(_Music)
		{
			_Music.FadeOut();
		}
		
		pcEngineObject.FadeOutAndChangeScene(inScene, false);
	}
	
	public void OnLevelModePickerClickNormal()
	{
		// Button handlers: they do nothing unless the picker is open, and they load the current
		// marker's level with the sandbox flag set accordingly.
		if(!_IsShowingLevelModePicker)
			return;
		
		pcEngineObject.sIsSandboxMode = false;
		Debug.Log("Setting Level Normal mode!");
		
		GoToMarkerLevel(_CurrentLevelMarker);
	}
	
	public void OnLevelModePickerClickSandbox()
	{
		if(!_IsShowingLevelModePicker)
			return;
		
		pcEngineObject.sIsSandboxMode = true;
		Debug.Log("Setting Level Sandbox mode!");

		GoToMarkerLevel(_CurrentLevelMarker);
	}
	
	// Confirm delete progress yes
	public void OnDeleteLevelProgressConfirmClickYes()
	{
		if(_CurrentLevelMarker)
		{
			_CurrentLevelMarker.DeleteLevelData();
		}
		
		// The panel is hidden before the No path reshows it, so the reset data is displayed. The No
		// path skips its own sound here, so only the Yes sound plays.
		_LevelInfoCanvas.HideInfoPanel();
		_IsConfirmingDeleteLevelProgress = true;
		OnDeleteLevelProgressConfirmClickNo();
		_IsConfirmingDeleteLevelProgress = false;
		
		if(_DeleteLevelProgressConfirmCanvas_YesSFX != null)
		{
			_DeleteLevelProgressConfirmCanvas_YesSFX.Play();
		}
	}
	
	// Confirm delete progress no
	public void OnDeleteLevelProgressConfirmClickNo()
	{
		_DeleteLevelProgressConfirmCanvas.alpha = 0f;
		_DeleteLevelProgressConfirmCanvas.gameObject.SetActive(false);
		
		Invoke("RestoreControlToPlayer", 0.25f);
		// The freeze lasts 0.25 s, so Update ignores the frames around the release of the confirm
		// button.
		_FreezeControlTimer = 0.25f;
		
		// Reshows info for the current marker, and the music restarts from zero after the FadeOut
		// in DeleteProgressForLevelMarker.
		_LevelInfoCanvas.ShowInfoPanel(_CurrentLevelMarker);
		
		if(_Music)
		{
			_Music.PlayAndFadeInFromZero();
		}
		
		if(_DeleteLevelProgressConfirmCanvas_NoSFX != null && !_IsConfirmingDeleteLevelProgress)
		{
			_DeleteLevelProgressConfirmCanvas_NoSFX.Play();
		}
	}
	
	private void RestoreControlToPlayer()
	{
	}

	public void SaveOverworldPosition()
	{
		if(pcPersistentData.Instance == false)
			return;
	}

	private void OnDestroy()
	{
		// Clears the static only if it points at this object, so a newer instance stays
		// registered.
		if(sInstance == this)
			sInstance = null;

		pcEventSystem.Unregister<ILevelPauseMenu>(this);
	}


	public static pcOverWorld_Logic Instance
	{
		get
		{
			if(sInstance == null)
			{
				// Lazy lookup; it returns null if the scene has no pcOverWorld_Logic.
				sInstance = FindObjectOfType<pcOverWorld_Logic>();
			}
			
			return sInstance;
		}
	}
}
