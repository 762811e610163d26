using K;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures air freshener progress as the share of ground sample points, generated at Start, that
/// lie within range of at least one active cloud.
/// </summary>
public class pcAirFreshenerSystem : pcCleaningSystemBase
{
	public LayerMask _PointRaycastMask;

	[Header("Generate Points")]
	public float _PointDensity = 0.5f;

	public float _PointGroundOffset = 1f;

	public bool _GenerateDebugLog;

	[Header("Checking cleaned points")]
	public bool _CheckIgnoreY = true;

	[Range(0f, 1f)]
	public float _CompletedTreshold = 0.95f;

	[NonSerialized]
	private List<Vector3> _Points = new List<Vector3>();

	[NonSerialized]
	private List<pcPlayer_Tool_AirFreshener_Cloud> _Clouds = new List<pcPlayer_Tool_AirFreshener_Cloud>();

	[Header("Editor Preview")]
	[Range(0f, 1f)]
	public float _EditorPointOpaciety = 0.4f;

	public float _EditorPointSize = 0.1f;

	private static pcAirFreshenerSystem sInstance;

	public float CleanedAmount { get; private set; }

	public bool IsCleanedFully { get; private set; }

	public bool AvailabelThisLevel
	{
		get
		{
			if (!pcDebugSettings_CU.EditorUnlockAllTools)
			{
				if ((bool)pcPersistentData.Instance)
				{
					return pcPersistentData.Instance._Tools._AirFreshenerUnlocked;
				}
				return true;
			}
			return true;
		}
	}

	private void Start()
	{
		if ((bool)pcLevelSettings.Instance && (bool)pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._AirFreshCleanedTresholdOverride)
		{
			_CompletedTreshold = pcLevelSettings.Instance._LevelDefinition._AirFreshCleanedTreshold;
		}
		GeneratePoints();
	}

	/// <summary>
	/// Recounts every point against every cloud, so each register or unregister costs points times
	/// clouds. Once fully cleaned it never recounts, so progress cannot drop.
	/// </summary>
	private void CheckCloudCoverage()
	{
		if (IsCleanedFully || _Points.Count <= 0)
		{
			return;
		}
		int num = 0;
		for (int i = 0; i < _Points.Count; i++)
		{
			Vector3 a = _Points[i];
			for (int j = 0; j < _Clouds.Count; j++)
			{
				pcPlayer_Tool_AirFreshener_Cloud pcPlayer_Tool_AirFreshener_Cloud = _Clouds[j];
				float num2 = (_CheckIgnoreY ? K.Math.DistanceXZ(pcPlayer_Tool_AirFreshener_Cloud.transform.position, a) : (pcPlayer_Tool_AirFreshener_Cloud.transform.position - a).magnitude);
				// Cloud range is scaled by the cloud's X scale, so upgraded larger clouds cover
				// more points. Each point counts once, at its first covering cloud.
				if (!(num2 > pcPlayer_Tool_AirFreshener_Cloud._Range * pcPlayer_Tool_AirFreshener_Cloud.transform.localScale.x))
				{
					num++;
					break;
				}
			}
		}
		// Dividing by the threshold makes the threshold itself read as full; with threshold 0.95,
		// 95 of 100 points covered gives 0.95/0.95 = 1. A threshold of zero would divide by zero.
		CleanedAmount = Mathf.Clamp01((float)num / (float)_Points.Count / _CompletedTreshold);
		// Latched: stays true even after clouds disappear.
		IsCleanedFully = IsCleanedFully || CleanedAmount >= 1f;
		if (IsCleanedFully)
		{
			PlayFullyCleanedSFXIfCan();
			Debug.Log("pcAirFreshenerSystem: Fully cleaned :)");
		}
	}

	public void RegisterCloud(pcPlayer_Tool_AirFreshener_Cloud inCloud)
	{
		_Clouds.Add(inCloud);
		CheckCloudCoverage();
	}

	public void UnregisterCloud(pcPlayer_Tool_AirFreshener_Cloud inCloud)
	{
		_Clouds.Remove(inCloud);
		CheckCloudCoverage();
	}

	[ContextMenu("Generate Points")]
	private void GeneratePoints()
	{
		_Points.Clear();
		pcAirFreshener_Zone[] array = UnityEngine.Object.FindObjectsOfType<pcAirFreshener_Zone>();
		pcAirFreshener_Zone_Blocker[] inBlockers = UnityEngine.Object.FindObjectsOfType<pcAirFreshener_Zone_Blocker>();
		pcAirFreshener_Zone[] array2 = array;
		foreach (pcAirFreshener_Zone pcAirFreshener_Zone in array2)
		{
			Debug.Log("Checking Zone: " + K.Unity.GetHierarchicalName(pcAirFreshener_Zone.gameObject));
			float num = pcAirFreshener_Zone._Size.x * pcAirFreshener_Zone.transform.localScale.x;
			float num2 = pcAirFreshener_Zone._Size.z * pcAirFreshener_Zone.transform.localScale.z;
			// Zone 5 wide at density 0.5 gives RoundToInt(10) = 10 columns, starting at the zone's
			// left edge.
			for (int j = 0; j < Mathf.RoundToInt(num / _PointDensity); j++)
			{
				for (int k = 0; k < Mathf.RoundToInt(num2 / _PointDensity); k++)
				{
					Vector3 vector = new Vector3(pcAirFreshener_Zone.transform.position.x - num / 2f + (float)j * _PointDensity, 1000f, pcAirFreshener_Zone.transform.position.z - num2 / 2f + (float)k * _PointDensity);
					if (_GenerateDebugLog)
					{
						Debug.Log("Shooting ray from: " + vector);
					}
					if (!Physics.Raycast(new Ray(vector, Vector3.down), out var hitInfo, 1100f, _PointRaycastMask, QueryTriggerInteraction.Ignore))
					{
						continue;
					}
					GameObject gameObject = (hitInfo.collider.attachedRigidbody ? hitInfo.collider.attachedRigidbody.gameObject : hitInfo.collider.gameObject);
					if (_GenerateDebugLog)
					{
						Debug.Log("> Hit: " + K.Unity.GetHierarchicalName(gameObject));
					}
					// Points landing on the Boundary layer are skipped entirely.
					if (gameObject.layer != LayerMask.NameToLayer("Boundary"))
					{
						vector = hitInfo.point + Vector3.up * _PointGroundOffset;
						// Points above the zone's top face (centre y plus half its height) or
						// inside a blocker are dropped.
						if (!(vector.y > pcAirFreshener_Zone.transform.position.y + pcAirFreshener_Zone._Size.y / 2f) && !IsInsideForbiddenZone(vector, inBlockers))
						{
							_Points.Add(vector);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Blocker test ignores Y and blocker rotation; it is an axis-aligned XZ box check.
	/// </summary>
	private bool IsInsideForbiddenZone(Vector3 inPoint, pcAirFreshener_Zone_Blocker[] inBlockers)
	{
		for (int i = 0; i < inBlockers.Length; i++)
		{
			pcAirFreshener_Zone_Blocker pcAirFreshener_Zone_Blocker = inBlockers[i];
			Vector3 vector = inPoint - pcAirFreshener_Zone_Blocker.transform.position;
			float num = pcAirFreshener_Zone_Blocker._Size.x * pcAirFreshener_Zone_Blocker.transform.localScale.x;
			float num2 = pcAirFreshener_Zone_Blocker._Size.z * pcAirFreshener_Zone_Blocker.transform.localScale.z;
			if (vector.x >= (0f - num) / 2f && vector.x <= num / 2f && vector.z >= (0f - num2) / 2f && vector.z <= num2 / 2f)
			{
				return true;
			}
		}
		return false;
	}

	[ContextMenu("Clear Points")]
	private void ClearPoints()
	{
		_Points.Clear();
	}

	/// <summary>
	/// Marks done without recounting points or clouds.
	/// </summary>
	public void InstantClean()
	{
		CleanedAmount = 1f;
		IsCleanedFully = true;
	}

	public static pcAirFreshenerSystem Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = UnityEngine.Object.FindObjectOfType<pcAirFreshenerSystem>();
			}
			return sInstance;
		}
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}
}
