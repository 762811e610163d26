/*
 * Runs a quest as an ordered series of child pcQuestStep objects. Awake collects the steps and
 * deactivates them. Start restores a completed state from pcQuestPersistentData, or starts the
 * quest if set to. AdvanceStep then activates one step at a time until the index runs past the
 * end, at which point the quest succeeds. While the quest is in progress, Update drives the
 * current step's UpdateStep. Changes are announced through SendMessage, pcEventSystem handlers and
 * UnityEvents. Sound effects are throttled by a timestamp shared by every quest. Hidden quests
 * reveal themselves according to _HiddenShowOn.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class pcQuest : MonoBehaviour
{
	[HideInInspector]
	public string _LocalizationGroup = "pcQuest";

	public EHiddenShowOn _HiddenShowOn = EHiddenShowOn.QuestCompleted;

	[Header("Saving quest state between levels")]
	public bool _SavePersistentState = true;

	[Header("Points")]
	public int _AwardQuestPointsAmount = 10;

	public bool _AwardPointsOnSuccess = true;

	[Header("Juice")]
	public bool _PlayStartedSFX = true;

	public bool _PlaySucceededSFX = true;

	public bool _PlayFailedSFX = true;

	/// <summary>
	/// -1 means no step. AdvanceStep increments before indexing, so its first call selects step 0.
	/// </summary>
	protected int _CurrentStepIndex = -1;

	[Header("Callbacks")]
	public CEvent _OnQuestStart = new CEvent();

	public CEvent _OnQuestEnd = new CEvent();

	public string _QuestName;

	public Sprite _CustomIcon;

	public bool _StartOnStart;

	[Header("Hidden")]
	public bool _IsHidden;

	private bool _IsCurrentlyHidden;

	[Header("This pins quest to HUD, maybe shows objective arrows")]
	public bool _DontTrackOnStart;

	[HideInInspector]
	public bool _TrackOnStart;

	[HideInInspector]
	public bool _IsTracked;

	public bool _AwardPointsOnFailure;

	[Header("Debug")]
	public bool _EditorSimulateCompletedFromSaveData;

	/// <summary>
	/// This static value is shared by all quests. A quest sound plays only if more than one
	/// unscaled second has passed since the last one.
	/// </summary>
	protected static float sLastPlayedSFXTime;

	protected string _PersistentID;

	private string _GameObjectName;

	public EState State { get; private set; }

	public float StartedTime { get; private set; }

	public bool HasEverAwardedQuestPoints { get; private set; }

	public string PersistentID
	{
		get
		{
			// The ID is built lazily and lowercased, for example scene "Level1" and object
			// "FindKey" give "level1.findkey". It uses the name captured in Awake, so the later "
			// [SUCCESS]" or " [FAIL]" suffix does not change it.
			if (_PersistentID == null)
			{
				string sceneName = SceneManager.GetActiveScene().name;
				_PersistentID = (sceneName + "." + _GameObjectName).ToLower();
			}
			return _PersistentID;
		}
	}

	public string LevelID => SceneManager.GetActiveScene().name;

	public bool IsComplete
	{
		get
		{
			// IsComplete is true for either success or failure.
			if (State != EState.CompletedSuccess)
			{
				return State == EState.CompletedFailure;
			}
			return true;
		}
	}

	public bool IsCurrentlyHidden => _IsCurrentlyHidden;

	public pcQuestStep CurrentStep { get; private set; }

	[Header("Runtime")]
	public pcQuestStep[] _Steps;

	public void Awake()
	{
		_PersistentID = null;
		_GameObjectName = gameObject.name;
		// In sandbox mode the quest object is switched off before any step is set up.
		if (pcEngineObject.sIsSandboxMode)
		{
			gameObject.SetActive(false);
			return;
		}
		_IsCurrentlyHidden = _IsHidden;
		// The default GetComponentsInChildren only finds active steps, so each step is collected
		// before it is deactivated. Hierarchy order sets the step order.
		_Steps = GetComponentsInChildren<pcQuestStep>();
		for (int i = 0; i < _Steps.Length; i++)
		{
			_Steps[i].InitializeStep();
			_Steps[i].gameObject.SetActive(false);
		}
	}

	public void Start()
	{
		// Loading runs first, so a quest restored as completed is no longer NotStarted and is not
		// started again.
		LoadQuestFromPersistentData();
		if (_StartOnStart && State == EState.NotStarted)
		{
			StartQuest();
		}
	}

	private bool _SkipNextUpdate;

	public void Update()
	{
		// AdvanceStep sets this flag, so a newly started step gets its first UpdateStep one Update
		// call later.
		if (_SkipNextUpdate)
		{
			_SkipNextUpdate = false;
		}
		else if (State == EState.InProgress && CurrentStep)
		{
			CurrentStep.UpdateStep();
		}
	}

	[ContextMenu("Start Quest")]
	public void StartQuest()
	{
		if (State != EState.NotStarted)
		{
			Debug.LogWarning("Trying to start quest [" + name + "] but it's already started");
			return;
		}
		// The flag makes the SendQuestChangedMessage call inside AdvanceStep send a start notice
		// instead of a change notice.
		_NeedsToSendStartedMessage = true;
		State = EState.InProgress;
		if (!_DontTrackOnStart)
		{
			_IsTracked = true;
		}
		StartedTime = Time.unscaledTime;
		// With zero steps, AdvanceStep succeeds the quest at once, before _OnQuestStart is
		// invoked.
		AdvanceStep();
		if (_OnQuestStart != null)
		{
			_OnQuestStart.Invoke(this, arg1: false);
		}
		// Quests started automatically from Start never play the start sound.
		if (!_StartOnStart && Time.unscaledTime > sLastPlayedSFXTime + 1f && _PlayStartedSFX)
		{
			sLastPlayedSFXTime = Time.unscaledTime;
			pcPrefabLibrary.Instance._QuestStartedSFX.Play();
		}
	}

	[ContextMenu("Advance Step")]
	public void AdvanceStep()
	{
		bool previousStepEnded = false;
		if (CurrentStep)
		{
			CurrentStep.EndStep();
			CurrentStep.gameObject.SetActive(value: false);
			previousStepEnded = true;
		}
		CurrentStep = null;
		// The reveal needs a step that has just ended, so the first AdvanceStep call never unhides
		// the quest.
		if (_IsCurrentlyHidden && previousStepEnded && (_HiddenShowOn == EHiddenShowOn.AnyStepCompleted || _HiddenShowOn == EHiddenShowOn.AnyProgressMade))
		{
			UnhideQuest();
		}
		_CurrentStepIndex++;
		if (_CurrentStepIndex >= _Steps.Length)
		{
			SucceedQuest();
			return;
		}
		CurrentStep = _Steps[_CurrentStepIndex];
		CurrentStep.gameObject.SetActive(value: true);
		CurrentStep.StartStep();
		SendQuestChangedMessage();
		_SkipNextUpdate = true;
	}

	[ContextMenu("Succeed Quest")]
	public void SucceedQuest()
	{
		// Clearing the step and resetting the index to -1 leaves no step for Update to drive. This
		// path writes the final state to persistent data.
		State = EState.CompletedSuccess;
		CurrentStep = null;
		_CurrentStepIndex = -1;
		if (_IsCurrentlyHidden && _HiddenShowOn != EHiddenShowOn.Manually)
		{
			UnhideQuest();
		}
		_IsTracked = false;
		// The flag latches and is never cleared here. It is saved with the quest and restored in
		// LoadQuestFromPersistentData.
		if (!HasEverAwardedQuestPoints && _AwardQuestPointsAmount > 0 && _AwardPointsOnSuccess)
		{
			HasEverAwardedQuestPoints = true;
		}
		SaveQuestStateToPersistentData();
		SendQuestChangedMessage();
		SendMessage("MsgQuestEndSuccess", false, SendMessageOptions.DontRequireReceiver);
		if (_OnQuestEnd != null)
		{
			_OnQuestEnd.Invoke(this, arg1: false);
		}
		if (Time.unscaledTime > sLastPlayedSFXTime + 1f && _PlaySucceededSFX)
		{
			sLastPlayedSFXTime = Time.unscaledTime;
			pcPrefabLibrary.Instance._QuestSuccessSFX.Play();
		}
		gameObject.name += " [SUCCESS]";
	}

	[ContextMenu("Fail Quest")]
	public void FailQuest()
	{
		// Unlike SucceedQuest, this path does not call SaveQuestStateToPersistentData.
		State = EState.CompletedFailure;
		CurrentStep = null;
		_CurrentStepIndex = -1;
		if (_IsCurrentlyHidden && _HiddenShowOn != EHiddenShowOn.Manually)
		{
			UnhideQuest();
		}
		_IsTracked = false;
		if (!HasEverAwardedQuestPoints && _AwardQuestPointsAmount > 0 && _AwardPointsOnFailure)
		{
			HasEverAwardedQuestPoints = true;
		}
		SendQuestChangedMessage();
		SendMessage("MsgQuestEndFail", false, SendMessageOptions.DontRequireReceiver);
		if (_OnQuestEnd != null)
		{
			_OnQuestEnd.Invoke(this, arg1: false);
		}
		if (Time.unscaledTime > sLastPlayedSFXTime + 1f && _PlayFailedSFX)
		{
			sLastPlayedSFXTime = Time.unscaledTime;
			pcPrefabLibrary.Instance._QuestFailSFX.Play();
		}
		gameObject.name += " [FAIL]";
	}

	private void LoadQuestFromPersistentData()
	{
		// Nothing is restored if saving is off or no pcQuestPersistentData exists.
		if (!_SavePersistentState || !pcQuestPersistentData.Instance)
		{
			return;
		}
		Debug.Log("Quest [" + PersistentID + "] loading persistent state.");
		pcQuestPersistentData.CQuestData questData = pcQuestPersistentData.Instance.GetQuestData(PersistentID);
		bool isCompletedInSaveData = questData != null && (questData._State == EState.CompletedSuccess || questData._State == EState.CompletedFailure);
		// The points flag is restored whenever a record exists, even if the quest was not
		// completed.
		HasEverAwardedQuestPoints = questData?._HasAwardedQuestPoints ?? false;
		bool simulateCompleted = false;
		if (!(isCompletedInSaveData || simulateCompleted))
		{
			return;
		}
		EState loadedState = (simulateCompleted ? EState.CompletedSuccess : questData._State);
		Debug.Log("Quest [" + PersistentID + "] loading persistent state: " + loadedState);
		State = loadedState;
		_IsCurrentlyHidden = false;
		_IsTracked = false;
		CurrentStep = null;
		_CurrentStepIndex = -1;
		// The true argument here and in _OnQuestEnd marks a restored ending. Live endings pass
		// false.
		if (loadedState == EState.CompletedSuccess)
		{
			SendMessage("MsgQuestEndSuccess", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (loadedState == EState.CompletedFailure)
		{
			SendMessage("MsgQuestEndFail", true, SendMessageOptions.DontRequireReceiver);
		}
		pcEventSystem.Execute<IQuestStateLoadedFromPersistentData>(null, delegate(IQuestStateLoadedFromPersistentData i, BaseEventData d)
		{
			i.OnQuestStateLoaded(this);
		});
		if (_OnQuestEnd != null)
		{
			_OnQuestEnd.Invoke(this, arg1: true);
		}
	}

	private void SaveQuestStateToPersistentData()
	{
		if (_SavePersistentState && pcQuestPersistentData.Instance)
		{
			Debug.Log("Quest [" + PersistentID + "] saving persistent state: " + State);
			pcQuestPersistentData.Instance.SetQuestStatus(PersistentID, State, HasEverAwardedQuestPoints, LevelID);
		}
	}

	private bool _NeedsToSendStartedMessage;

	public void SendQuestChangedMessage()
	{
		// The start notice is sent only once. Every later call sends a state-changed notice.
		if (_NeedsToSendStartedMessage)
		{
			_NeedsToSendStartedMessage = false;
			SendMessage("MsgQuestStart", this, SendMessageOptions.DontRequireReceiver);
			pcEventSystem.Execute<IQuestStateChanged>(null, delegate(IQuestStateChanged i, BaseEventData d)
			{
				i.OnQuestStarted(this);
			});
		}
		else
		{
			SendMessage("MsgQuestStateChanged", this, SendMessageOptions.DontRequireReceiver);
			pcEventSystem.Execute<IQuestStateChanged>(null, delegate(IQuestStateChanged i, BaseEventData d)
			{
				i.OnQuestStateChanged(this);
			});
		}
	}

	[ContextMenu("Unhide Quest")]
	public void UnhideQuest()
	{
		// Unhiding is a no-op when the quest is already visible. Revealing resets StartedTime to
		// the moment of reveal.
		if (_IsCurrentlyHidden)
		{
			_IsCurrentlyHidden = false;
			StartedTime = Time.unscaledTime;
			SendMessage("MsgQuestUnhidden", this, SendMessageOptions.DontRequireReceiver);
			pcEventSystem.Execute<IQuestStateChanged>(null, delegate(IQuestStateChanged i, BaseEventData d)
			{
				i.OnQuestUnhidden(this);
			});
		}
	}

	public string GetPreparedName()
	{
		// If cutscene lines hold a key equal to PersistentID, its first line becomes the displayed
		// name. Otherwise _QuestName is used.
		if (pcCutsceneLinesLibrary.Instance.HasKey(PersistentID))
		{
			return pcCutsceneLinesLibrary.Instance.GetFirstLine(PersistentID);
		}
		return _QuestName;
	}

	public string GetLocalizationExportText()
	{
		// Returns the persistent key and default name separated by a tab.
		return PersistentID + "\t" + _QuestName;
	}

	/// <summary>
	/// The bool argument is true only when the ending comes from loaded save data.
	/// </summary>
	[Serializable]
	public class CEvent : UnityEvent<pcQuest, bool>
	{
	}

	[Serializable]
	public enum EState
	{
		NotStarted,
		InProgress,
		CompletedSuccess,
		CompletedFailure
	}

	[Serializable]
	public enum EHiddenShowOn
	{
		Manually,
		QuestCompleted,
		AnyProgressMade,
		AnyTaskCompleted,
		AnyStepCompleted
	}
}
