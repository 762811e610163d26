/*
 * Manages the pcQuestTask objects below one quest step. While the step is current, UpdateStep
 * updates each incomplete task every frame. Once all tasks are complete, the step asks its parent
 * quest to advance.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class pcQuestStep : MonoBehaviour
{
	public bool _AdvanceWhenAllTasksCompleted = true;

	[Header("Callbacks")]
	public CEvent _OnStepStart = new CEvent();

	public CEvent _OnStepEnd = new CEvent();

	private pcQuestTask[] _Tasks;

	private bool _HasInitialized;

	public pcQuestTask[] Tasks => _Tasks;

	public pcQuest Quest { get; private set; }

	public bool IsCurrentStep
	{
		get
		{
			if (Quest)
			{
				return Quest.CurrentStep == this;
			}
			return false;
		}
	}

	[Serializable]
	public class CEvent : UnityEvent<pcQuestStep>
	{
	}

	private void Awake()
	{
		InitializeStep();
	}

	public void InitializeStep()
	{
		// Both this object's Awake and pcQuest.Awake call this method, and whichever runs first
		// does the setup.
		if (!_HasInitialized)
		{
			_HasInitialized = true;
			_Tasks = GetComponentsInChildren<pcQuestTask>();
			Quest = GetComponentInParent<pcQuest>();
			for (int i = 0; i < _Tasks.Length; i++)
			{
				_Tasks[i].InitializeTask();
			}
		}
	}

	public virtual void UpdateStep()
	{
		bool anyTaskIncomplete = false;
		for (int i = 0; i < _Tasks.Length; i++)
		{
			// The incomplete flag is set before UpdateTask runs, so a task that finishes during
			// this pass advances the step on a later update. A step with no tasks advances on its
			// first update.
			if (!_Tasks[i].IsCompletedAny)
			{
				_Tasks[i].UpdateTask();
				anyTaskIncomplete = true;
			}
		}
		if (_AdvanceWhenAllTasksCompleted && !anyTaskIncomplete)
		{
			Quest.AdvanceStep();
		}
	}

	public virtual void StartStep()
	{
		// The message and the event are both skipped if the event is null.
		if (_OnStepStart != null)
		{
			SendMessage("MsgQuestStepStart", SendMessageOptions.DontRequireReceiver);
			_OnStepStart.Invoke(this);
		}
	}

	public virtual void EndStep()
	{
		if (_OnStepEnd != null)
		{
			SendMessage("MsgQuestStepEnd", SendMessageOptions.DontRequireReceiver);
			_OnStepEnd.Invoke(this);
		}
	}
}
