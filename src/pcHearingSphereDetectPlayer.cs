/*
 * Each level update decides whether the tagged player can be heard: within a radius set by
 * crouching, walking or sprinting, and with no other collider in between when the line check is
 * on. While heard, the duration grows and the position is recorded; any failed check resets the
 * flag and the duration. The player is looked up only once, in Start.
 */
using UnityEngine;

public class pcHearingSphereDetectPlayer : pcLevelMonoBehavior
{
	public float _HearRadius_Crouching = 5f;
	public float _HearRadius_Walking = 10f;
	public float _HearRadius_Sprinting = 15f;
	public bool _HearBicycle = true;
	public float _HearingRadius_Bicycle = 15f;
	public float _HearingBicycle_MinSpeed = 2f;

	public bool _DoLineCheck = true;
	public LayerMask _LineCheckMask = (LayerMask) ~0;

	[Header("Debug")]
	public bool _DebugLog;

	private GameObject _PlayerGO;
	private Collider _PlayerCollider;
	private pcPlayer _Player;

	public Vector3 LastHeardPosition { get; private set; } = Vector3.zero;
	public float DurationPlayerHeard { get; private set; }

	public bool IsPlayerHeard { get; private set; }

	// Use this for initialization
	void Start()
	{
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
		if (_PlayerGO)
		{
			_PlayerCollider = _PlayerGO.GetComponent<Collider>();
			_Player = _PlayerGO.GetComponent<pcPlayer>();
		}
	}

	public override void OnLevelUpdate()
	{
		if (_PlayerGO == null)
		{
			IsPlayerHeard = false;
			DurationPlayerHeard = 0f;
			if (_DebugLog)
			{
				Debug.Log("Hearin: Player NULL, skipping...");
			}
			return;
		}

		// The collider's bounds center is used when there is one, so checks aim at the middle of
		// the body rather than the pivot.
		Vector3 playerPos = _PlayerCollider
			? _PlayerCollider.bounds.center
			: _PlayerGO.transform.position;
		Vector3 directionToPlayer = playerPos - transform.position;

		// The radius follows how the player moves, walking when there is no player body to ask.
		// Anything other than the player between the two blocks the sound.
		float radius = !_Player ? _HearRadius_Walking
			: (_Player.IsCrouching ? _HearRadius_Crouching : (_Player.IsSprinting ? _HearRadius_Sprinting : _HearRadius_Walking));
		RaycastHit hitInfo;
		// Squared distances avoid a square root; with the walking radius of 10, a squared distance
		// of 101 fails. The ray stops at the player and ignores triggers, so a player hit or no
		// hit at all both count as clear.
		if (directionToPlayer.sqrMagnitude > radius * radius
			|| (_DoLineCheck && Physics.Raycast(transform.position, directionToPlayer.normalized, out hitInfo, directionToPlayer.magnitude, _LineCheckMask.value, QueryTriggerInteraction.Ignore)
				&& !hitInfo.collider.gameObject.CompareTag("Player")))
		{
			IsPlayerHeard = false;
			DurationPlayerHeard = 0f;
			return;
		}

		IsPlayerHeard = true;

		// Duration grows only across consecutive heard updates, since every miss sets it back to
		// zero.
		DurationPlayerHeard += Time.deltaTime;
		LastHeardPosition = playerPos;
	}
}
