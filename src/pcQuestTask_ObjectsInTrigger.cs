/*
 * Succeeds once the collision tracker holds at least _RequiredCount objects of any kind. The
 * progress text reads like "3/5".
 */
using UnityEngine;
using UnityEngine.Rendering;

public class pcQuestTask_ObjectsInTrigger : pcQuestTask
{
	public CCollisionTracker _CollisionTracker;

	public int _RequiredCount = 5;

	public override void UpdateTask()
	{
		base.UpdateTask();
		if (_CollisionTracker._CollidingObjects.Count >= _RequiredCount)
		{
			MarkAsCompletedSuccess();
		}
	}

	public override string GetCompletionProgressText()
	{
		return _CollisionTracker._CollidingObjects.Count + "/" + _RequiredCount;
	}
}
