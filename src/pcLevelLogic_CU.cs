using PC.CleaningUp;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Level flow for the cleaning scenario: counts available stars at start, scores the level once on
/// end, writes progress into the level's persistent data and picks the next scene.
/// </summary>
public class pcLevelLogic_CU : pcLevelLogic
{
	// ****************************************************************************
	// Public Inspector Variables

	public bool _OnEndStopMusic = true;

	[Header("Gravity")]
	public bool _UseLowGravity = false;
	public float _LowGravity = -4.0f;


	// ****************************************************************************
	// Public Properties

	public bool IsLevelEnding { get; private set; }

	public bool IsLevelBeaten { get; private set; }
	/// <summary>
	/// True only when persistent state is saved for this level and its stored data says it was
	/// beaten, so levels without persistent state always report false.
	/// </summary>
	public bool WasLevelEverBeaten
	{
		get
		{
			return this._LevelData != null && this._LevelData._IsBeaten;
		}
	}

	/// <summary>
	/// One possible star per cleaning system that is present and available this level, so the range
	/// is 0 to 5.
	/// </summary>
	public int EndMaxStarsCount { get; private set; } = 0;
	public int EndStarCount { get; private set; } = 0;
	public int EndPenalties { get; private set; } = 0;
	public int EndBonuses { get; private set; } = 0;
	public int EndMaxCashReward { get; private set; } = 0;
	public int EndCashReward { get; private set; } = 0;

	public string LevelID
	{
		get
		{
			// Cached on first read; later scene changes do not refresh it.
			if (_LevelID == null)
			{
				_LevelID = SceneManager.GetActiveScene().name;
			}
			return _LevelID;
		}
	}

	public PC.CLevelData LevelData
	{
		get
		{
			return _LevelData;
		}
	}


	// ****************************************************************************
	// Private/Protected Members

	protected string _LevelID;
	private pcLevelDefinition _LevelDefinition;
	private PC.CLevelData _LevelData;
	private pcLevelEndCanvas _EndCanvas;
	private pcLevelEndSequence _EndSequence;
	private Vector3 _DefaultGravity;
	private int _CheatBeatGameButtonPressCounter;


	// ****************************************************************************
	// Unity Overrides

	private void Awake()
	{
		// Captured before any low-gravity override so OnDestroy can restore the global value,
		// which would otherwise leak into later scenes.
		this._DefaultGravity = Physics.gravity;
	}
	private void Start()
	{		
		// Without a level definition, no persistent data is loaded and TransitionToNextScene will
		// dereference a null definition.
		this._LevelDefinition = pcLevelSettings.Instance ? pcLevelSettings.Instance._LevelDefinition : null;
		if (this._LevelDefinition == null)
		{
			Debug.Log("Current level has NO pcLevelSettings and assigned LevelDefinition - this WILL cause problems!");
		}

		if (this._LevelDefinition && this._LevelDefinition._SavePersistentState)
		{
			this._LevelData = pcPersistentData.Instance.GetLevelData(this.LevelID);
		}

		this._EndCanvas = base.GetComponentInChildren<pcLevelEndCanvas>();
		this._EndSequence = base.GetComponentInChildren<pcLevelEndSequence>();

		this.EndMaxStarsCount = 
			(pcGrimeSystem.Instance && pcGrimeSystem.Instance.AvailabelThisLevel ? 1 : 0) +
			(PC.CleaningUp.pcTrashSystem.Instance && PC.CleaningUp.pcTrashSystem.Instance.AvailabelThisLevel ? 1 : 0) +
			(pcSprayerSystem.Instance && pcSprayerSystem.Instance.AvailabelThisLevel ? 1 : 0) +
			(pcMopSystem.Instance && pcMopSystem.Instance.AvailabelThisLevel ? 1 : 0) +
			(pcAirFreshenerSystem.Instance && pcAirFreshenerSystem.Instance.AvailabelThisLevel ? 1 : 0);

        Debug.Log("Starting Level with potential max stars: " + this.EndMaxStarsCount);


		// Bear specific modification ... bears have issues in the mud, so by reducing their gravity, this is beneficial...
		if (_UseLowGravity)
		{
			// **Assumption bear is only object with a character controller**: using it, alter physics gravity *and* ocharcontroller local gravity
			Physics.gravity = new Vector3(0.0f, _LowGravity, 0.0f);

			// Only the first ECM2 character found gets the lower gravity; the character keeps its
			// own gravity vector, so changing Physics.gravity alone would not affect it.
			ECM2.Character _bearController = FindObjectOfType<ECM2.Character>();

			if (_bearController != null)
			{
				_bearController.gravity = new Vector3(0.0f, _LowGravity, 0.0f);
			}
		}
	}
	private void OnDestroy()
	{
		// Physics.gravity is global and survives scene loads, so it is reset here on destroy.
		Physics.gravity = this._DefaultGravity;

		if (sInstanceCU == this)
		{
			sInstanceCU = null;
		}
	}
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.F4))
		{
			// F4 must be pressed five times in a row; any other key resets the count.
			this._CheatBeatGameButtonPressCounter++;
			if (this._CheatBeatGameButtonPressCounter >= 5)
			{
				Debug.Log("CHEAT Beating level!");
				this.MarkLevelBeaten();
				this.TriggerLevelEnd(false);
				return;
			}
		}
		else if (Input.anyKeyDown)
		{
			this._CheatBeatGameButtonPressCounter = 0;
		}
		// Cheat to instantly complete the level
		if (pcEngineObject.Instance.IsLevelSkipCodeSquenceActivated)
		{
			Debug.Log("CHEAT Beating level!");
			this.InstantlyCleanAndTriggerLevelEnd();
			return;
		}
	}

	public void MarkLevelBeaten()
	{
		if (this._LevelData != null)
		{
			this._LevelData._IsBeaten = true;
		}
		// Beaten status is sticky: TriggerLevelEnd only ORs with it and never clears it.
		this.IsLevelBeaten = true;
	}

	public void TriggerLevelEnd(bool inIsPlayerQuitting = false)
	{
		// Early out
		if (this.IsLevelEnding)
		{
			return;
		}
		// Set before any work so a second call, from cheats, the pause menu or gameplay, cannot
		// award cash or count a play twice.
		this.IsLevelEnding = true;


		// Sample looping music at this point will be overrided by some sort of ending sequence sound - or perhaps STOP it entirely
		if (this._OnEndStopMusic)
		{
			pcMusicPlayer _player = FindObjectOfType<pcMusicPlayer>();
			if (_player)
			{
				_player.FadeOutAndStop();
			}
		}


		// If player is *quitting* the level manually; we don't actually care about stats - this should be a *failure* state, basically - not gated off behind requirements
		if (inIsPlayerQuitting)
		{
			// Quitting skips cash, stats, the play count and the ending event.
			Debug.Log("Player quitting level, skipping calculating stats and saving");
			this.TransitionToNextScene();
			return;
		}


		// ========================================================================================
		// CALCULATE END LEVEL STATS
		// ========================================================================================

		// Calculate amount of $$$ given
		pcScenarioInfo_CU _cleaningUpScenarioInfo = pcEngineObject.Instance.GetActiveScenario() as pcScenarioInfo_CU;

		int _penalties = pcLevelPenaltySystem.Instance ? pcLevelPenaltySystem.Instance._PenaltyCount : 0;
		int _bonuses = pcLevelBonusSystem.Instance ? pcLevelBonusSystem.Instance._BonusCount : 0;
		
		int _stars = 
			(pcGrimeSystem.Instance && pcGrimeSystem.Instance.IsCleanedFully ? 1 : 0) +
			(PC.CleaningUp.pcTrashSystem.Instance && PC.CleaningUp.pcTrashSystem.Instance.IsCleanedFully ? 1 : 0) +
			(pcSprayerSystem.Instance && pcSprayerSystem.Instance.IsCleanedFully ? 1 : 0) +
			(pcMopSystem.Instance && pcMopSystem.Instance.IsCleanedFully ? 1 : 0) +
			(pcAirFreshenerSystem.Instance && pcAirFreshenerSystem.Instance.IsCleanedFully ? 1 : 0);
		// Stars are clamped to the maximum counted at Start, in case a system became available
		// after that.
		if (_stars > this.EndMaxStarsCount)
		{
			Debug.LogError("Final Star Count is greater than Max Stars Count! That's not supposed to happen...");
			_stars = this.EndMaxStarsCount;
		}
		// Example: 3 stars at 100 per star, 2 penalties at 30 and 1 bonus at 20 gives 300 - 60 +
		// 20 = 260.
		int _maxCashReward = _stars * _cleaningUpScenarioInfo._CashRewardPerStar;
		int _cashReward = (_maxCashReward - (_penalties * _cleaningUpScenarioInfo._CashCostPerPenalty) + (_bonuses * _cleaningUpScenarioInfo._CashPerBonus)); // Final calculation
		if (_cashReward < 0) // clamp bottom at 0
		{
			_cashReward = 0;
		}

		// CONSTRUCT FINAL DATA SET
		this.EndStarCount = _stars;
		// These End values stay at 0 when the player quits, so the end canvas should only be read
		// after a scored end.
		this.EndPenalties = _penalties;
		this.EndBonuses = _bonuses;
		this.EndMaxCashReward = _maxCashReward;
		this.EndCashReward = _cashReward;
		// Reward Cash
		pcPersistentData.Instance.AddCash(_cashReward);

		// mark is beaten
		this.IsLevelBeaten = this.IsLevelBeaten || _stars >= 1;
		
		Debug.Log("Ending Level [" + (this.IsLevelBeaten ? "Beaten!" : "") + "] with Stars: " + this.EndStarCount + "/" + this.EndMaxStarsCount + ", Penalties " + this.EndPenalties + ", Bonuses " + this.EndBonuses + ", Cash: " + this.EndCashReward + "/" + this.EndMaxCashReward);

		// Mark as beaten if needed
		if (this._LevelData != null)
		{
			// Beaten is ORed so a worse replay never clears an earlier win, but stars earned are
			// overwritten by the latest play even if lower.
			this._LevelData._IsBeaten = this._LevelData._IsBeaten || this.IsLevelBeaten;
			this._LevelData._IsTutorial = this._LevelDefinition && this._LevelDefinition._IsTutorialLevel;
			this._LevelData._PlayedTimesCount += 1;
			this._LevelData._StarsEarned = this.EndStarCount;
			this._LevelData._StarsAvailable = this.EndMaxStarsCount;
		}


		// Trigger Level Ending Event
		pcEventSystem.Execute<ILevelEndingEvent>((i, d) => { i.OnLevelEnding(); });

		// Trigger End Sequence if configured to do so
		if (this._LevelDefinition && this._LevelDefinition._ShowLevelEndSequence && this._EndSequence)
		{
			// The end sequence takes over from here and is then responsible for moving to the next
			// scene.
			this._EndSequence.PlayEndSequence(this._LevelDefinition);
		}
		else
		{
			this.TransitionToNextScene();
		}
	}
	public void TriggerEndCanvas()
    {
		_EndCanvas.Show();
	}
	public void TransitionToNextScene()
	{
		// Transition to next scene...
		pcScenarioInfo _scenario = pcEngineObject.Instance.GetActiveScenario();
		string _nextSceneName = null;

		// The beaten override wins over the normal end behaviour only when it is enabled and names
		// a scene.
		if (this.IsLevelBeaten && 
			this._LevelDefinition._LevelEndGoToCustomSceneIfBeaten && 
			!string.IsNullOrEmpty(this._LevelDefinition._LevelEndCustomSceneIfBeaten)) // "Beaten" check and custom scene configured (idea is to use feature for sequences after Tutorial, where you beat the Tutorial - should go to custom scene set up specifially for tutorial (the final sequence of the tutorial).
		{
			_nextSceneName = this._LevelDefinition._LevelEndCustomSceneIfBeaten;
		}
		else
		{
			switch (this._LevelDefinition._OnLevelEnd)
			{
				case pcLevelDefinition.ELevelEndBehavior.ReturnToLevelSelect: _nextSceneName = _scenario._OverworldScene; break;
				case pcLevelDefinition.ELevelEndBehavior.ReturnToMainMenu: _nextSceneName = _scenario._MainMenuScene; break;
				case pcLevelDefinition.ELevelEndBehavior.CustomScene: _nextSceneName = _LevelDefinition._LevelEndNextScene; break;
				// Any other end behaviour leaves the name null, so no scene is loaded and the game
				// stays here.
				default: break;
			}
		}

		Debug.Log("pcLevelLogic_CU: Transitioning to next scene: " + _nextSceneName);

		// Fade out to next scene
		if (!string.IsNullOrEmpty(_nextSceneName))
		{
			if (pcScreenFader.Instance)
			{
				pcScreenFader.Instance.FadeOutAndChangeScene(_nextSceneName);
			}
			else
			{
				// If for whatever reason, we have no screen fader (should *always* exist between scenes) - load the scene instantly
				pcSceneLoader.LoadScene(_nextSceneName);
			}
		}
	}

	/// <summary>
	/// Reloads the active scene by name; level progress already written to persistent data is not
	/// reverted.
	/// </summary>
	public void TransitionToRetryLevel()
    {
		Debug.Log("pcLevelLogic_CU: Transitioning to Retry Level");

		// reload current level
		string _levelName = SceneManager.GetActiveScene().name;

		// Fade out to next scene
		if (pcScreenFader.Instance)
		{
			pcScreenFader.Instance.FadeOutAndChangeScene(_levelName);
		}
		else
		{
			// If for whatever reason, we have no screen fader (should *always* exist between scenes) - load the scene instantly
			pcSceneLoader.LoadScene(_levelName);
		}
	}

	/// <summary>
	/// Every cleaning system singleton must exist here; any one missing throws before the level
	/// ends.
	/// </summary>
	private void InstantlyCleanAndTriggerLevelEnd()
	{
		// Clean up all stuff
		PC.CleaningUp.pcTrashSystem.Instance.InstantClean();
		pcGrimeSystem.Instance.InstantClean();
		pcMopSystem.Instance.InstantClean();
		pcSprayerSystem.Instance.InstantClean();
		pcAirFreshenerSystem.Instance.InstantClean();

		// Trigger level end
		this.MarkLevelBeaten();
		this.TriggerLevelEnd();
	}


	// ****************************************************************************
	// Private/Protected Statics

	private static pcLevelLogic_CU sInstanceCU = null;



	// ****************************************************************************
	// Public Statics

	public static pcLevelLogic_CU InstanceCU
	{
		get
		{
			if (sInstanceCU == null)
			{
				// Looked up lazily and cleared in OnDestroy so a reloaded level finds its own
				// instance.
				sInstanceCU = UnityEngine.Object.FindAnyObjectByType<pcLevelLogic_CU>();
			}
			return sInstanceCU;
		}
	}
}
