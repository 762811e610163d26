/*
 * Succeeds when the photo-mode button is released while time is running and no cutscene is
 * playing.
 */
using UnityEngine;

public class pcQuestTask_PhotoModeEnter : pcQuestTask
{
	public override void UpdateTask()
	{
		base.UpdateTask();
		if (Time.timeScale > 0f && !pcCutscene.IsCutscenePlaying && pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Photomode Toggle"))
		{
			MarkAsCompletedSuccess();
		}
	}
}
