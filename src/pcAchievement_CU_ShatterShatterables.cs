/*
 * Unlocks an achievement after enough of the listed shatterables report shattering through
 * pcEventSystem. The target defaults to the list size and is resolved in Start, before
 * registering. Once the target is met, the component turns itself off so later shatter events are
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

public class pcAchievement_CU_ShatterShatterables : MonoBehaviour, IShatterableShattering
{
	public List<pcShatterable_Base> _Shatterables = new List<pcShatterable_Base>();
	/// <summary>
	/// Negative means all listed shatterables. For example, 4 entries with -1 requires 4 matching
	/// events.
	/// </summary>
	public int			 _Needed = -1;

	public pcAchivementDefinitionObject _Achievement;

	// interface
	int _Broken =0;

	void Start()
	{
		if (_Needed < 0)
			_Needed = _Shatterables.Count;

		pcEventSystem.Register<IShatterableShattering>(this);
	}

	void OnDestroy()
	{
		pcEventSystem.Unregister<IShatterableShattering>(this);
	}


	public void OnShatterableShattering(pcShatterable_Base inShatterable)
	{
		if (this.isActiveAndEnabled == false) return;
	
		if (_Shatterables.Contains(inShatterable))
		{
			_Broken++;
			if (_Broken >= _Needed)
			{
				Debug.Log("pcAchievement_CU_ShatterShatterables: All shatterables shattered!");
				_Achievement.Unlock();
				this.enabled = false;
			}
		}
	}
}
