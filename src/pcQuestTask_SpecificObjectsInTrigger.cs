/*
 * Counts how many direct children of _ObjectRoot are in the collision tracker and succeeds when
 * the count reaches _RequiredCount. Optionally, objects under a Player-tagged parent are ignored.
 * The child list is captured once, in InitializeTask.
 */
using PC;
using UnityEngine;
using UnityEngine.Rendering;

public class pcQuestTask_SpecificObjectsInTrigger : pcQuestTask
{
	public GameObject _ObjectRoot;

	protected GameObject[] _Objects;

	public CCollisionTracker _CollisionTracker;

	public bool _NotHeldByPlayer;

	public int _RequiredCount = -1;

	private int _CurrentObjectsInTrigger;

	[Header("Juice")]
	public bool _OnIncrementPlaySFX;

	public CAudioClipList _OnIncrementSFX = new CAudioClipList();

	private int _LastIncrementSFXPlay;

	public override void InitializeTask()
	{
		_Objects = new GameObject[_ObjectRoot.transform.childCount];
		for (int i = 0; i < _ObjectRoot.transform.childCount; i++)
		{
			_Objects[i] = _ObjectRoot.transform.GetChild(i).gameObject;
		}
		// Zero or negative means every child is required, so 4 children with -1 need 4.
		if (_RequiredCount <= 0)
		{
			_RequiredCount = _Objects.Length;
		}
	}

	public override void UpdateTask()
	{
		base.UpdateTask();
		// The count is rebuilt each update, so objects that leave the trigger lower it.
		_CurrentObjectsInTrigger = 0;
		for (int i = 0; i < _Objects.Length; i++)
		{
			GameObject gameObject = _Objects[i];
			if (_CollisionTracker._CollidingObjects.Contains(gameObject) && (!_NotHeldByPlayer || !RecursiveCheckPlayerTag(gameObject)))
			{
				_CurrentObjectsInTrigger++;
			}
		}
		if (_CurrentObjectsInTrigger >= _RequiredCount)
		{
			MarkAsCompletedSuccess();
		}
		else if (_OnIncrementPlaySFX && _CurrentObjectsInTrigger > 0 && _CurrentObjectsInTrigger > _LastIncrementSFXPlay)
		{
			_LastIncrementSFXPlay = _CurrentObjectsInTrigger;
			_OnIncrementSFX.Play();
		}
	}

	/// <summary>
	/// Checks the object itself and then each parent up to the root. Any one tagged Player counts
	/// as held.
	/// </summary>
	private bool RecursiveCheckPlayerTag(GameObject inGo)
	{
		if (inGo.CompareTag("Player"))
		{
			return true;
		}
		if (inGo.transform.parent != null)
		{
			return RecursiveCheckPlayerTag(inGo.transform.parent.gameObject);
		}
		return false;
	}

	public override string GetCompletionProgressText()
	{
		return _CurrentObjectsInTrigger + "/" + _RequiredCount;
	}
}
