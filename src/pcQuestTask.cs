/*
 * Base class for one quest objective. Subclasses override UpdateTask to detect their condition and
 * call MarkAsCompletedSuccess or MarkAsCompletedFailure. These act only once, from Incomplete:
 * they rename the object, may reveal the hidden parent quest, and announce a quest change. The
 * quest and step are found from parent objects in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class pcQuestTask : MonoBehaviour
{
	[Serializable]
	public class CEvent : UnityEvent<pcQuestTask>
	{
	}

	[Serializable]
	public enum EState
	{
		Incomplete,
		CompletedSuccess,
		CompletedFailure
	}

	[Header("Task Info")]
	public string _Name;

	public Sprite _CustomIcon;

	public bool _ShowCompletionProgress;

	[Header("Callbacks")]
	public CEvent _OnTaskCompletedSuccess = new CEvent();

	public CEvent _OnTaskCompletedFail = new CEvent();

	/// <summary>
	/// The name is captured before the completion prefixes are added, so localization keys built
	/// from it stay stable.
	/// </summary>
	private string _GameObjectName;

	public EState State { get; private set; }

	public pcQuest Quest { get; private set; }

	public pcQuestStep QuestStep { get; private set; }

	public bool IsCompletedAny => State != EState.Incomplete;

	protected virtual void Awake()
	{
		QuestStep = GetComponentInParent<pcQuestStep>();
		Quest = GetComponentInParent<pcQuest>();
		_GameObjectName = gameObject.name;
	}

	public virtual void InitializeTask()
	{
	}

	public virtual void UpdateTask()
	{
	}

	[ContextMenu("Editor: Mark As Completed Succcess")]
	public void MarkAsCompletedSuccess()
	{
		// The state is final once left. Repeated calls do nothing.
		if (State == EState.Incomplete)
		{
			State = EState.CompletedSuccess;
			if (_OnTaskCompletedSuccess != null)
			{
				_OnTaskCompletedSuccess.Invoke(this);
			}
			gameObject.name = "[OK] " + gameObject.name;
			// A success reveals the quest only for AnyTaskCompleted. A failure also reveals it for
			// AnyProgressMade.
			if (Quest.IsCurrentlyHidden && Quest._HiddenShowOn == pcQuest.EHiddenShowOn.AnyTaskCompleted)
			{
				Quest.UnhideQuest();
			}
			SendMessage("MsgQuestTaskCompletedSuccess", SendMessageOptions.DontRequireReceiver);
			Quest.SendQuestChangedMessage();
			pcPrefabLibrary.Instance._QuestTaskSuccessSFX.Play();
		}
	}

	[ContextMenu("Editor: Mark As Completed Failure")]
	public void MarkAsCompletedFailure()
	{
		if (State == EState.Incomplete)
		{
			State = EState.CompletedFailure;
			if (_OnTaskCompletedFail != null)
			{
				_OnTaskCompletedFail.Invoke(this);
			}
			gameObject.name = "[FAIL] " + gameObject.name;
			if (Quest.IsCurrentlyHidden && (Quest._HiddenShowOn == pcQuest.EHiddenShowOn.AnyTaskCompleted || Quest._HiddenShowOn == pcQuest.EHiddenShowOn.AnyProgressMade))
			{
				Quest.UnhideQuest();
			}
			SendMessage("MsgQuestTaskCompletedFail", SendMessageOptions.DontRequireReceiver);
			Quest.SendQuestChangedMessage();
			pcPrefabLibrary.Instance._QuestTaskFailSFX.Play();
		}
	}

	public virtual string GetCompletionProgressText()
	{
		return "";
	}

	/// <summary>
	/// Lets subclasses reveal an AnyProgressMade quest on partial progress before the task
	/// completes.
	/// </summary>
	protected void UnhideParentQuestOnAnyProgressMade()
	{
		if (Quest.IsCurrentlyHidden && Quest._HiddenShowOn == pcQuest.EHiddenShowOn.AnyProgressMade)
		{
			Quest.UnhideQuest();
		}
	}

	public string GetPreparedName()
	{
		// The key is the quest ID plus the task object's name, for example
		// "level1.findkey.pickup". Keys starting with "pctutorialmini." are mapped to
		// "pctutorial." so both use the same lines.
		string text = Quest.PersistentID + "." + _GameObjectName;
		if (text.StartsWith("pctutorialmini."))
		{
			text = text.Replace("pctutorialmini.", "pctutorial.");
		}
		if (pcCutsceneLinesLibrary.Instance.HasKey(text))
		{
			return pcCutsceneLinesLibrary.Instance.GetFirstLine(text);
		}
		return _Name;
	}

	public string GetLocalizationExportText()
	{
		// The quest is resolved from the parent transform here rather than from the cached Quest.
		return transform.parent.GetComponentInParent<pcQuest>().PersistentID + "." + _GameObjectName + "\t" + _Name;
	}
}
