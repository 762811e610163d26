using UnityEngine;

/// <summary>
/// Tracks how long the player has counted as heard, along with where the player was last heard.
/// </summary>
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

	public Vector3 LastHeardPosition { get; private set; } = Vector3.zero;
	public float DurationPlayerHeard { get; private set; }

	public bool IsPlayerHeard { get; private set; }

	// Use this for initialization
	void Start()
	{
		// The player is looked up only once, so a player spawned later is never found.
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
			IsPlayerHeard = false;
			DurationPlayerHeard = 0f;
			if (_DebugLog)
			{
				Debug.Log("Hearin: Player NULL, skipping...");
			}
			return;
		}

		// The collider centre is used when there is one, since the pivot may sit at the feet.
		Vector3 playerPos = _PlayerCollider
			? _PlayerCollider.bounds.center
			: _PlayerGO.transform.position;
		Vector3 directionToPlayer = playerPos - transform.position;
		
		// The player counts as heard on every frame while present; no radius or line check is
		// applied.
		IsPlayerHeard = true;

		DurationPlayerHeard += Time.deltaTime;
		LastHeardPosition = playerPos;
	}
}
