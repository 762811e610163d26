/*
 * Equippable air freshener that sprays pooled cloud objects. Awake builds a fixed-size pool of the
 * cloud prefab. Each release of the use button, limited by a spawn delay, activates a cloud at the
 * spray point, scaled by the upgradable cloud size stat. Activation makes the cloud register with
 * pcAirFreshenerSystem, whose coverage is the cleaned amount reported here. Spraying also grows
 * nearby city trees and broadcasts IUsed.
 */
using System;
using PC;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcPlayer_Tool_AirFreshener : pcPlayer_Tool_Base
{
	[Header("Upgradable Stats")]
	public CUpgradableStatFloat _CloudSize = new CUpgradableStatFloat("AirFreshener_CloudSize");

	public bool _ScaleMeshWithUpgrades = true;

	public float _MeshMaxScale = 4f;

	private Vector3 _MeshBaseScale = Vector3.one;

	public GameObject _EquippedMesh;

	[Header("Clouds")]
	public GameObject _CloudPrefab;

	private CGameObjectStaticPool _CloudPool;

	private float _LastSpawnTime;

	public Transform _CloudSpawnPos;

	[Header("Juice")]
	public ParticleSystem _SprayVFX;

	public CAudioClipList _SpraySFX;

	/// <summary>
	/// Pool capacity; levels flagged for extra clouds get twice this.
	/// </summary>
	public int _MaxCloudCount = 256;

	public float _SpawnDelay = 0.2f;

	[Header("Finale")]
	private pcFinale_CityTree[] _CityTrees;

	public interface IUsed : IEventSystemHandler
	{
		void OnAirFreshenerUsed();
	}

	public override bool IsUnlocked()
	{
		if (!pcDebugSettings_CU.EditorUnlockAllTools)
		{
			return pcPersistentData.Instance._Tools._AirFreshenerUnlocked;
		}
		return true;
	}

	public override void UnlockPermanently()
	{
		pcPersistentData.Instance._Tools._AirFreshenerUnlocked = true;
	}

	public override float GetSystemCleanedAmount()
	{
		return pcAirFreshenerSystem.Instance.CleanedAmount;
	}

	public override bool GetIsSystemFullyCleaned()
	{
		return pcAirFreshenerSystem.Instance.IsCleanedFully;
	}

	public override CUpgradableStatFloat[] GetUpgradableStats()
	{
		return new CUpgradableStatFloat[1] { _CloudSize };
	}

	private void Awake()
	{
		_CityTrees = UnityEngine.Object.FindObjectsOfType<pcFinale_CityTree>();
		// A prefab kept as a child of the tool serves only as a template and is hidden.
		if (_CloudPrefab.transform.parent == transform)
		{
			_CloudPrefab.SetActive(value: false);
		}
		bool useExtraCloudCount = false;
		if (pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._AirFreshenerExtraMaxCloudCount)
		{
			useExtraCloudCount = true;
		}
		GameObject poolObject = new GameObject("CloudPool");
		poolObject.transform.SetParent(transform);
		int spawnSize = (useExtraCloudCount ? (_MaxCloudCount * 2) : _MaxCloudCount);
		// Objects are prespawned into fixed arrays, and the ReUseSpawned mode is passed for when
		// every cloud is in use.
		_CloudPool = CGameObjectStaticPool.AddPoolToGameObject(poolObject, _CloudPrefab, spawnSize, useFixedArrays: true, prespawnObjects: true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned);
		if (_EquippedMesh)
		{
			// The mesh's authored scale is kept as the base for upgrade scaling.
			_MeshBaseScale = _EquippedMesh.transform.localScale;
			_EquippedMesh.gameObject.SetActive(value: false);
		}
	}

	public override void OnToolDraw()
	{
		base.OnToolDraw();
		if (_EquippedMesh)
		{
			_EquippedMesh.gameObject.SetActive(value: true);
			if (_ScaleMeshWithUpgrades)
			{
				// Scale grows linearly with upgrade level; with the default max of 4, level 2 of 4
				// gives Lerp(1, 4, 0.5) = 2.5 times the base.
				_EquippedMesh.transform.localScale = _MeshBaseScale * Mathf.Lerp(1f, _MeshMaxScale, (float)_CloudSize.GetLevel() / _CloudSize.GetMaxLevel());
			}
		}
	}

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();
		// Spraying fires on button release and needs more than _SpawnDelay seconds since the last
		// cloud.
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool") && Time.time - _LastSpawnTime > _SpawnDelay)
		{
			_LastSpawnTime = Time.time;
			SpawnCloud();
			pcEventSystem.Execute(delegate(IUsed i, BaseEventData d)
			{
				i.OnAirFreshenerUsed();
			});
		}
	}

	public override void OnToolHide()
	{
		base.OnToolHide();
		if (_SprayVFX && _SprayVFX.isPlaying)
		{
			_SprayVFX.Stop();
		}
		if (_EquippedMesh)
		{
			_EquippedMesh.gameObject.SetActive(value: false);
		}
	}

	private void SpawnCloud()
	{
		GameObject cloud = _CloudPool.SpawnInactive();
		cloud.transform.position = _CloudSpawnPos.transform.position;
		// Scale is set before activation because enabling the cloud registers it and counts
		// coverage at once, using its X scale for range.
		cloud.transform.localScale = _CloudPrefab.transform.localScale * _CloudSize.GetValue();
		cloud.SetActive(value: true);
		_SprayVFX.Play();
		_SpraySFX.Play3D(_CloudSpawnPos.transform.position);
		GrowTrees();
	}

	private void GrowTrees()
	{
		// Trees within 3 units of the spray point grow on every spray.
		float growRadius = 3f;
		for (int i = 0; i < _CityTrees.Length; i++)
		{
			if (Vector3.Distance(_CityTrees[i].transform.position, _CloudSpawnPos.transform.position) <= growRadius)
			{
				_CityTrees[i].GrowTree();
			}
		}
	}
}
