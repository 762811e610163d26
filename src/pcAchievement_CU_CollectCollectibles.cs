/*
 * Counts collection events for a configured list of collectibles and unlocks an achievement once
 * enough have arrived. Start fixes the target count and registers with pcEventSystem, and
 * OnDestroy unregisters. Each matching event raises the count, and once the target is reached the
 * component disables itself, which ends all further counting.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

public class pcAchievement_CU_CollectCollectibles : MonoBehaviour, pcBonusCollectible.ICollected
{
	public List<pcBonusCollectible> _Collectibles = new List<pcBonusCollectible>();
	/// <summary>
	/// Any negative value means every listed collectible is needed. Start resolves it to the list
	/// size.
	/// </summary>
	public int _Needed = -1;

	public pcAchivementDefinitionObject _Achievement;

	// interface
	int _Done = 0;

	void Start()
	{
		if (_Needed < 0)
			_Needed = _Collectibles.Count;

		pcEventSystem.Register<pcBonusCollectible.ICollected>(this);
	}

	void OnDestroy()
	{
		pcEventSystem.Unregister<pcBonusCollectible.ICollected>(this);
	}


	public void OnBonusCollectibleCollected(pcBonusCollectible inGo)
	{
		if (!this.isActiveAndEnabled) return;

		// Events from collectibles not in the list are ignored. Each matching event counts,
		// including a repeated one for the same collectible.
		if (_Collectibles.Contains(inGo))
		{
			_Done++;
			if (_Done >= _Needed)
			{
				Debug.Log("pcAchievement_CU_CollectCollectibles: All Collectibles Got !");
				_Achievement.Unlock();
				this.enabled = false;
			}
		}
	}
}
