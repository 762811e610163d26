/*
 * With Start, the task succeeds in the first update that sees the cutscene playing. With End, it
 * succeeds once an update has seen the cutscene playing and a later update sees it stopped. A
 * cutscene that starts and ends between updates goes unseen.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class pcQuestTask_PlayCutscene : pcQuestTask
{
	[Serializable]
	public enum ETriggerOn
	{
		Start,
		End
	}

	public pcCutscene _CutScene;

	public ETriggerOn _TriggerOn;

	private bool _IsPlaying;

	public override void UpdateTask()
	{
		base.UpdateTask();
		if (_CutScene.IsPlaying)
		{
			_IsPlaying = true;
			if (_TriggerOn == ETriggerOn.Start)
			{
				MarkAsCompletedSuccess();
			}
		}
		else if (_IsPlaying && _TriggerOn == ETriggerOn.End)
		{
			_IsPlaying = false;
			MarkAsCompletedSuccess();
		}
	}
}
