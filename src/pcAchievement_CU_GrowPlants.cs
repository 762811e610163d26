/*
 * Unlocks an achievement once enough of the listed plants report being grown through
 * pcEventSystem. Start resolves the target count and registers the listener, and OnDestroy
 * unregisters it. Reaching the target disables the component, so no further events are counted.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

public class pcAchievement_CU_GrowPlants : MonoBehaviour, pcGrowingPlant.IGrown
{
	public List<pcGrowingPlant> _Plants = new List<pcGrowingPlant>();
	/// <summary>
	/// A negative value, such as the default -1, becomes the number of listed plants in Start.
	/// </summary>
	public int _Needed = -1;

	public pcAchivementDefinitionObject _Achievement;

	// interface
	int _Done = 0;

	void Start()
	{
		if (_Needed < 0)
			_Needed = _Plants.Count;

		pcEventSystem.Register<pcGrowingPlant.IGrown>(this);
	}

	void OnDestroy()
	{
		pcEventSystem.Unregister<pcGrowingPlant.IGrown>(this);
	}



	public void OnPlantGrown(pcGrowingPlant inPlant)
	{
		if (!this.isActiveAndEnabled) return;

		if (_Plants.Contains(inPlant))
		{
			_Done++;
			if (_Done >= _Needed)
			{
				Debug.Log("pcAchievement_CU_GrowPlants: All Plants Grown!");
				_Achievement.Unlock();
				this.enabled = false;
			}
		}
	}
}
