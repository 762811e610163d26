/*
 * Measures how much of a level the air freshener clouds have covered. On Start it lays sample
 * points over every pcAirFreshener_Zone by casting rays straight down onto the ground. It drops
 * points that land on the Boundary layer, above a zone's top or inside a blocker. Clouds add and
 * remove themselves through RegisterCloud and UnregisterCloud, and each such call recounts the
 * covered points into CleanedAmount. IsCleanedFully latches once reached, and after that coverage
 * is no longer recomputed.
 */
using K;
using System;
using System.Collections.Generic;
using UnityEngine;

public class pcAirFreshenerSystem : pcCleaningSystemBase
{
	public LayerMask _PointRaycastMask;

	[Header("Generate Points")]
	public float _PointDensity = 0.5f;

	/// <summary>
	/// Height added above each ray hit before the point is stored.
	/// </summary>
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

	/// <summary>
	/// True unless debug unlocking is off, persistent data exists and its air freshener flag is
	/// false.
	/// </summary>
	public bool AvailabelThisLevel
	{
		get
		{
			if (!pcDebugSettings_CU.EditorUnlockAllTools)
			{
				if (pcPersistentData.Instance)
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
		// A level definition override replaces the inspector threshold before any points or
		// coverage exist.
		if (pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._AirFreshCleanedTresholdOverride)
		{
			_CompletedTreshold = pcLevelSettings.Instance._LevelDefinition._AirFreshCleanedTreshold;
		}
		GeneratePoints();
	}

	/// <summary>
	/// Counts points within reach of at least one cloud, where reach is _Range times the cloud's X
	/// scale. Example: 95 of 100 points covered with threshold 0.95 gives 0.95 / 0.95 = 1, which
	/// latches IsCleanedFully; 50 covered gives about 0.53.
	/// </summary>
	private void CheckCloudCoverage()
	{
		// Once fully cleaned the amount is frozen, so removing clouds later never lowers it, and
		// the sound plays only on the call that crosses the threshold.
		if (IsCleanedFully || _Points.Count <= 0)
		{
			return;
		}
		int coveredCount = 0;
		for (int i = 0; i < _Points.Count; i++)
		{
			Vector3 point = _Points[i];
			for (int j = 0; j < _Clouds.Count; j++)
			{
				pcPlayer_Tool_AirFreshener_Cloud cloud = _Clouds[j];
				float distance = (_CheckIgnoreY ? K.Math.DistanceXZ(cloud.transform.position, point) : (cloud.transform.position - point).magnitude);
				if (!(distance > cloud._Range * cloud.transform.localScale.x))
				{
					coveredCount++;
					// A point is counted once no matter how many clouds cover it.
					break;
				}
			}
		}
		CleanedAmount = Mathf.Clamp01((float)coveredCount / _Points.Count / _CompletedTreshold);
		IsCleanedFully = IsCleanedFully || CleanedAmount >= 1f;
		if (IsCleanedFully)
		{
			PlayFullyCleanedSFXIfCan();
			Debug.Log("pcAirFreshenerSystem: Fully cleaned :)");
		}
	}

	/// <summary>
	/// Coverage is only recomputed here and in UnregisterCloud, so clouds enabled before points
	/// exist are not counted until the next change.
	/// </summary>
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
		pcAirFreshener_Zone[] zones = UnityEngine.Object.FindObjectsOfType<pcAirFreshener_Zone>();
		pcAirFreshener_Zone_Blocker[] inBlockers = UnityEngine.Object.FindObjectsOfType<pcAirFreshener_Zone_Blocker>();
		foreach (pcAirFreshener_Zone zone in zones)
		{
			Debug.Log("Checking Zone: " + K.Unity.GetHierarchicalName(zone.gameObject));
			float zoneWidth = zone._Size.x * zone.transform.localScale.x;
			float zoneDepth = zone._Size.z * zone.transform.localScale.z;
			// Columns and rows start at the zone's minimum corner; a 10 unit wide zone at density
			// 0.5 gives 20 columns, from center minus 5 to center plus 4.5.
			for (int j = 0; j < Mathf.RoundToInt(zoneWidth / _PointDensity); j++)
			{
				for (int k = 0; k < Mathf.RoundToInt(zoneDepth / _PointDensity); k++)
				{
					// Rays start at height 1000 and reach 1100 units down, so ground as low as y =
					// -100 is found.
					Vector3 point = new Vector3(zone.transform.position.x - zoneWidth / 2f + j * _PointDensity, 1000f, zone.transform.position.z - zoneDepth / 2f + k * _PointDensity);
					if (_GenerateDebugLog)
					{
						Debug.Log("Shooting ray from: " + point);
					}
					if (!Physics.Raycast(new Ray(point, Vector3.down), out var hitInfo, 1100f, _PointRaycastMask, QueryTriggerInteraction.Ignore))
					{
						continue;
					}
					// The layer is read from the rigidbody's object when there is one, so child
					// colliders take the body's layer.
					GameObject hitObject = (hitInfo.collider.attachedRigidbody ? hitInfo.collider.attachedRigidbody.gameObject : hitInfo.collider.gameObject);
					if (_GenerateDebugLog)
					{
						Debug.Log("> Hit: " + K.Unity.GetHierarchicalName(hitObject));
					}
					if (hitObject.layer != LayerMask.NameToLayer("Boundary"))
					{
						point = hitInfo.point + Vector3.up * _PointGroundOffset;
						// Points above the zone's top face are dropped; there is no lower bound.
						if (!(point.y > zone.transform.position.y + zone._Size.y / 2f) && !IsInsideForbiddenZone(point, inBlockers))
						{
							_Points.Add(point);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Tests X and Z only, against each blocker's half extents taken from _Size and scale; height
	/// and rotation are not considered, and edges count as inside.
	/// </summary>
	private bool IsInsideForbiddenZone(Vector3 inPoint, pcAirFreshener_Zone_Blocker[] inBlockers)
	{
		for (int i = 0; i < inBlockers.Length; i++)
		{
			pcAirFreshener_Zone_Blocker blocker = inBlockers[i];
			Vector3 offset = inPoint - blocker.transform.position;
			float blockerWidth = blocker._Size.x * blocker.transform.localScale.x;
			float blockerDepth = blocker._Size.z * blocker.transform.localScale.z;
			if (offset.x >= (0f - blockerWidth) / 2f && offset.x <= blockerWidth / 2f && offset.z >= (0f - blockerDepth) / 2f && offset.z <= blockerDepth / 2f)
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

	public void InstantClean()
	{
		CleanedAmount = 1f;
		IsCleanedFully = true;
	}

	/// <summary>
	/// Found with FindObjectOfType on first use and cached until that object is destroyed.
	/// </summary>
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
