using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


/// <summary>
/// 
/// 
/// The base script for any cutscene. This contains a reference to the cutscene player, and any dialog lines
/// 
/// Also, sets _ShouldFreezePlayer to inform the PCCharController not to process input while the cutscene is playing
/// 
/// </summary>
public class pcCutscene : pcLevelMonoBehavior {

	[System.Serializable]
	public enum EPlayOn
	{
		_Manually,
		_Start,
		_LevelStart
	}

	[System.Serializable]
	public class CEvent : UnityEvent<pcCutscene> { }

	public interface IEventsHandler : IEventSystemHandler 
	{
		void OnCutsceneStarting(pcCutscene inCutscne);

		void OnCutsceneEnded(pcCutscene inCutscne);

		void OnMakeTimelineCutsceneSkippable(bool onlySkippable);
		
		void OnMakeControlsHidden();
	}

	//ANY cutscene can freeze the player, no matter who triggers it. This global is used by the PCCharController
	public bool			_ShouldFreezePlayer = true;

	public string				_CutsceneLinesID;
	public pcCutscene_CharacterDefinition	_Character;

	[Header("Settings")]
	public EPlayOn				_PlayOn;
	public bool					_ShowControlsCanvas = false;

	[Header("CutscenePlayer (auto-find if NULL)")]
	public pcCutscenePlayer_Base	_CutscenePlayer;

	[Header("Callbacks")]
	public CEvent				_OnStartEvent = new CEvent();
	public CEvent				_OnEndEvent = new CEvent();


	protected static pcCutscene	sActiveCutscene;


	//Global Statics
	public static pcCutscene ActiveCutscene
	{
		get { return sActiveCutscene; }
	}
	public static bool IsCutscenePlaying
	{
		// True from CutsceneStart until CutsceneEnd or destruction of the active cutscene.
		get	{ return ActiveCutscene != null; }
	}
	public static bool IsCutscenePlayingAndFreezePlayer
	{
		// The freeze flag is read from the active cutscene, not from whichever cutscene happens to
		// be asking.
		get { return ActiveCutscene != null && ActiveCutscene._ShouldFreezePlayer; }
	}


	//Get
	public bool IsPlaying { get; private set; }
	public pcCutscenePlayer_Base myPlayer { get { return _CutscenePlayer; } }


	void Awake()
	{
		//Search for a cutscene player if we didn't have one (by default)
		if (_CutscenePlayer == null)
		{
			//First, we search on this gameObject for a cutscene player (timeline player)
			_CutscenePlayer = GetComponent<pcCutscenePlayer_Base>();

			//If that failed, see if any active player exists
			if (_CutscenePlayer == null)
				_CutscenePlayer = FindObjectOfType<pcCutscenePlayer_Base>();

			//Still null? Error
			if (_CutscenePlayer == null)
			{
				Debug.LogError("pcCutscene Object [" + K.Unity.GetHierarchicalName(gameObject) + "] can't play, not pcCutscenePlayer player found!");
			}
		}
	}



	// Use this for initialization
	public virtual void Start()
	{
		//Console/platform override?
		var ccoo = GetComponent<pcCutscene_PlatformSpecificLibraryKeyOverrides>();
		if (ccoo)
		{
			var specificKey = ccoo.GetOverrideKey();
			// An empty or null override leaves the inspector key unchanged.
			if (!string.IsNullOrEmpty(specificKey))
			{
				Debug.Log("pcCutscene [" + _CutsceneLinesID + "] replaced with console override [" + specificKey + "]");
				// Runs in Start, so a cutscene started before this Start runs uses the
				// un-overridden key.
				_CutsceneLinesID = specificKey;
			}
		}

		//If we want to start automatically, do so
		if (_PlayOn == EPlayOn._Start && IsPlaying == false)
		{
			CutsceneStart();
		}
	}


	public override void OnLevelStart()
	{
		base.OnLevelStart();

		if (_PlayOn == EPlayOn._LevelStart && IsPlaying == false)
		{
			CutsceneStart();
		}
	}

	protected virtual void OnDestroy()
	{
		//Global management pointer clear
		if (sActiveCutscene == this)
			sActiveCutscene = null;
	}




	public virtual void CutsceneStart()
	{
		//Global management pointer. Only one cutscene is allowed to play (for now, until we are okay with nested/multi cutscenes)
		if (sActiveCutscene != null)
		{
			Debug.LogError("pcCutscene [" + K.Unity.GetHierarchicalName(gameObject) + "] starthing while anothe cutscene [" + K.Unity.GetHierarchicalName( sActiveCutscene.gameObject ) + "] is playing.");
			return;
		}

		//No cutscene player to play on
		if (myPlayer == null)
		{
			Debug.LogError("pcCutscene [" + K.Unity.GetHierarchicalName(gameObject) + "] can't start, no pcCutscenePlayer found.");
			return;
		}

		//Cutscene is now active!
		sActiveCutscene = this;


		//Begin
		IsPlaying = true;

		//Start our cutscene player (TimelinePlayer, StillPlayer etc)
		myPlayer.PlayerStart( this );

		//Notifications
		SendMessage("MsgCutsceneStart", SendMessageOptions.DontRequireReceiver);

		//Notify the cutscene manager we started. This can be used for ESRB-violent cutscene detection and other global ordinance
		pcCutsceneManager.Instance.OnCutsceneStarting(this);
		
		pcEventSystem.Execute<IEventsHandler>(null, (handler, eventData) =>
		{
			handler.OnCutsceneStarting(this);
		});


		//Callbacks
		_OnStartEvent.Invoke(this);


		//Log
		Debug.Log("Playing Cutscene: " + K.Unity.GetHierarchicalName(gameObject));
	}

	



	public virtual void CutsceneEnd()
	{
		//End
		if (IsPlaying == false)
			return;


		//End our cutscene player
		myPlayer.PlayerEnd();

		//Not our cutscene anymore
		IsPlaying = false;

		//Global management pointer
		if (sActiveCutscene == this)
			sActiveCutscene = null;

		//Notifications
		SendMessage("MsgCutsceneEnd", SendMessageOptions.DontRequireReceiver);
		
		//Notify the cutscene manager
		pcCutsceneManager.Instance.OnCutsceneEnded(this);
		
		pcEventSystem.Execute<IEventsHandler>(null, (handler, eventData) =>
		{
			handler.OnCutsceneEnded(this);
		});
		
		//Callbacks
		_OnEndEvent.Invoke( this );
	}
}
