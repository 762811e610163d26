/*
 * Each level update decides whether the tagged player is seen: within range, inside a horizontal
 * and a vertical view angle around this object's forward, and not blocked by another collider when
 * the line check is on. A player close enough can count as seen whatever the direction. Seen
 * updates add to DurationPlayerVisible and any failure resets it; the player is looked up only
 * once, in Start.
 */
using UnityEngine;

public class pcVisionConeDetectPlayer : pcLevelMonoBehavior
{
	[Header("Auto Detect if player is close enough")]
	public bool _DetectIfPlayerNearby;
	public float _HorizontalAngle = 90f;
	public float _VerticalAngle = 45f;
	public float _Range = 10f;
	public bool _DoLineCheck = true;
	public LayerMask _LineCheckMask = (LayerMask) ~0;

	public float _PlayerNearbyRange = 1.0f;

	[Header("Bicycle")]
	public bool _DetectBikeDifferently;
	public float _BikeDetectRangeIfLight = 10f;
	public float _BikeDetectRangeIfUnlit = 2f;

	[Header("Debug")]
	public bool _DebugLog;

	private GameObject _PlayerGO;
	private Collider _PlayerCollider;

	public float DurationPlayerVisible { get; private set; }


	public bool IsPlayerVisible { get; private set; }

	// Use this for initialization
	void Start()
	{
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
		if (_PlayerGO)
		{
			_PlayerCollider = _PlayerGO.GetComponent<Collider>();
		}
	}

	public override void OnLevelUpdate()
	{
		if (_PlayerGO == null)
		{
			IsPlayerVisible = false;
			DurationPlayerVisible = 0f;
			return;
		}

		float range = _Range;

		Vector3 playerPos = _PlayerCollider
			? _PlayerCollider.bounds.center
			: _PlayerGO.transform.position;
		Vector3 directionToPlayer = playerPos - transform.position;

		// Distance Check
		float playerDistSqrd = directionToPlayer.sqrMagnitude;
		if (playerDistSqrd > range*range)
		{
			IsPlayerVisible = false;
			DurationPlayerVisible = 0f;
			return;
		}


		// This shortcut comes after the range check, so the player must also be within Range, and
		// it skips both angle checks and the line check.
		if (_DetectIfPlayerNearby && playerDistSqrd <= _PlayerNearbyRange * _PlayerNearbyRange)
		{
			IsPlayerVisible = true;
			DurationPlayerVisible += Time.deltaTime;
			return;
		}



		// Direction Check
		Vector3 normalizedHorizontalDirToPlayer = new Vector3(directionToPlayer.x, 0f, directionToPlayer.z);
		// The flattened direction is compared with forward against half the angle, so the default
		// 90 allows 45 degrees to each side.
		if (Vector3.Angle(transform.forward, normalizedHorizontalDirToPlayer) > this._HorizontalAngle / 2f)
		{
			IsPlayerVisible = false;
			DurationPlayerVisible = 0f;
			return;
		}

		// The player's elevation above or below the horizontal is compared with the full vertical
		// angle, not half of it.
		if (Vector3.Angle(directionToPlayer, normalizedHorizontalDirToPlayer) > _VerticalAngle)
		{
			IsPlayerVisible = false;
			DurationPlayerVisible = 0f;
			return;
		}

		{
			if (_DoLineCheck)
			{
				RaycastHit hitInfo;
				Ray ray = new Ray(transform.position, directionToPlayer.normalized);
				Debug.DrawLine(ray.origin, ray.origin + (ray.direction * _Range), Color.red);
				// Only the first hit matters: anything other than the player blocks the view,
				// while no hit at all leaves the player visible.
				if (Physics.Raycast(ray, out hitInfo, _Range, _LineCheckMask.value, QueryTriggerInteraction.Ignore))
				{
					if (_DebugLog)
					{
						Debug.Log(K.Unity.GetHierarchicalName(gameObject) + " vision cone line check: " + hitInfo.collider.gameObject.name);
					}

					if (!hitInfo.collider.gameObject.CompareTag("Player"))
					{
						IsPlayerVisible = false;
						DurationPlayerVisible = 0f;
						return;
					}
				}
			}
		}

		IsPlayerVisible = true;
		DurationPlayerVisible += Time.deltaTime;
	}
}
