using UnityEngine;
using System.Runtime;

/// <summary>
/// 
/// Cutscene Manager
/// 
/// Manages the skippable/unskippable state of the "Control Prompts Canvas" which dictates whether the user can tap "cancel/B" to skip, and "X/tap" to continue only.
/// Both control prompt canvases are spawned from prefabs, and re-spawned when the language changes.
///   
/// </summary>
public class pcCutsceneManager : MonoBehaviour {


	[Header("Buttons")]
	public string		_ProceedButton = "Confirm";
	public string		_SkipButton = "Cancel";
	public bool			_ControlWithMouseClicks = true;


	[Header("Control Prompt Canvases")]
	public GameObject 	_ControlsPromptCanvasPrefab;
	public GameObject 	_ControlsPromptCanvasSkipOnlyPrefab;
	
	bool				_SkipOnly = false;			//Are we skip but not proceed-only?
	bool				_ControlsHidden = false;	//Are we controls hidden?

	GameObject			_ControlsPromptCanvas;
	GameObject			_ControlsPromptSkipOnlyCanvas;

	//String used to validate a langauge change so this controller remains "in sync"
	string				_CurrentLanguage = "";


	//Global instance
	public static pcCutsceneManager Instance
	{
		get
		{
			// Found lazily and cached; returns null if no manager exists in the scene.
			if (sInstance == null)
				sInstance = FindObjectOfType<pcCutsceneManager>();
			return sInstance;
		}
	}

	protected static pcCutsceneManager	sInstance;



	void Start()
	{
		//Remember our language, only exists if the localizer has started up
		if (pcLocalizer.Instance)
			_CurrentLanguage = pcLocalizer.Instance.CurrentLanguage;

		//Spawn control prompts for player input
		SpawnControlPrompts();
	}

	void SpawnControlPrompts()
	{
		//Spawn new controls canvas of all cutscene controls
		if (_ControlsPromptCanvasPrefab)
		{
			// Any old canvas is deactivated and destroyed before its replacement, so only one copy
			// of each exists.
			if (_ControlsPromptCanvas)
			{
				_ControlsPromptCanvas.SetActive(false);
				Destroy( _ControlsPromptCanvas );
				_ControlsPromptCanvas = null;
			}

			_ControlsPromptCanvas = (GameObject)Instantiate( _ControlsPromptCanvasPrefab, transform );
			// Spawned hidden; a canvas is shown only when a cutscene starts.
			_ControlsPromptCanvas.gameObject.SetActive(false);
		}

		//Spawn new controls canvas of X-only control
		if (_ControlsPromptCanvasSkipOnlyPrefab)
		{
			if (_ControlsPromptSkipOnlyCanvas)
			{
				_ControlsPromptSkipOnlyCanvas.SetActive(false);
				Destroy( _ControlsPromptSkipOnlyCanvas );
				_ControlsPromptSkipOnlyCanvas = null;
			}

			_ControlsPromptSkipOnlyCanvas = (GameObject)Instantiate( _ControlsPromptCanvasSkipOnlyPrefab, transform );
			_ControlsPromptSkipOnlyCanvas.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		//Clear global pointers
		if (sInstance == this)
			sInstance = null;
	}


	//----------------------------------------------------------------------
	//
	//	Global
	//
	//----------------------------------------------------------------------
	public void OnCutsceneStarting(pcCutscene inCutscne)
	{
		//Check to see if our language changed..that means we should refresh our control prompts, because they can be localized with different buttons for different languages
		if (pcLocalizer.Instance && _CurrentLanguage != pcLocalizer.Instance.CurrentLanguage)
		{
			Debug.Log("pcCutsceneManager: Re-spawning Control Prompts since our langauge changed");
			_CurrentLanguage = pcLocalizer.Instance.CurrentLanguage;
			SpawnControlPrompts();
		}


		//Decide skip-only (X) or full controls (X and Cmd)
		if (_SkipOnly == true && _ControlsPromptSkipOnlyCanvas != null)
		{
			_ControlsPromptSkipOnlyCanvas.gameObject.SetActive(true);
		}
		//Don't show controls if nothing requested it
		else if (_ControlsHidden == false && _ControlsPromptCanvas != null)
		{
			_ControlsPromptCanvas.gameObject.SetActive(true);
		}
	}

	public void OnCutsceneEnded(pcCutscene inCutscne)
	{
		//Turn off controls
		if (_ControlsPromptCanvas != null)
		{
			_ControlsPromptCanvas.gameObject.SetActive(false);
		}
		
		if (_ControlsPromptSkipOnlyCanvas != null)
		{
			_ControlsPromptSkipOnlyCanvas.gameObject.SetActive(false);
		}

		// Both flags reset on every end, so they must be set again before each cutscene that needs
		// them.
		_SkipOnly = false;
		_ControlsHidden = false;
	}

	/// <summary>
	/// The flag only takes effect at the next OnCutsceneStarting, not on a cutscene already showing
	/// its prompts.
	/// </summary>
	public void OnMakeTimelineCutsceneSkippable(bool _SkippableOnly)
	{
		_SkipOnly = _SkippableOnly;
	}

	public void OnMakeControlsHidden()
	{
		_ControlsHidden = true;
	}
}
