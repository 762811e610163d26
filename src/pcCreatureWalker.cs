/*
 * Drives a creature's NavMeshAgent with either a walk profile or a run profile, and adds a
 * decaying push on top of pathfinding. The agent is fetched in OnLevelStart, so the property
 * getters guard against it being missing and fall back to zero or false. WalkTo and RunTo copy the
 * chosen speed, turn rate and acceleration onto the agent, set _ShouldRun and clear the arrival
 * flag, which OnLevelUpdate raises again later. AddForce builds up a push that OnLevelUpdate
 * writes straight into the agent velocity each frame, with agent rotation turned off, until drag
 * wears the push down.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Diagnostics;

using Debug = UnityEngine.Debug;


public class pcCreatureWalker : pcLevelMonoBehavior
{
	public bool _CanRun = true;

	public float _WalkSpeed = 3f;
	public float _WalkAngularSpeed = 180f;
	public float _WalkAcceleration = 8f;

	public float _RunSpeed = 6f;
	public float _RunAngularSpeed = 360f;
	public float _RunAcceleration = 16f;

	public Vector3 CurrentVelocity
	{
		get
		{
			if ( !_myNavMeshAgent )
			{
				return Vector3.zero;
			}

			return _myNavMeshAgent.velocity;
		}
	}

	public float CurrentSpeed
	{
		get
		{
			if ( !_myNavMeshAgent )
			{
				return 0f;
			}

			return _myNavMeshAgent.velocity.magnitude;
		}
	}

	public float CurrentMaxSpeed
	{
		get
		{
			if ( !_ShouldRun )
			{
				return _WalkSpeed;
			}

			return _RunSpeed;
		}
	}

	/// <summary>
	/// Actual speed as a fraction of the active profile's top speed. For example, running at 3 with
	/// _RunSpeed 6 gives 0.5. A pushed velocity of up to 5 can take it above 1 while walking at 3.
	/// </summary>
	public float CurrentSpeedNormalized
	{
		get
		{
			return CurrentSpeed / CurrentMaxSpeed;
		}
	}

	protected NavMeshAgent _myNavMeshAgent;
	public NavMeshAgent myNavMeshAgent
	{
		get { return _myNavMeshAgent; }
	}

	public bool HasDestination
	{
		get
		{
			if (!_myNavMeshAgent)
			{
				return false;
			}

			return _myNavMeshAgent.hasPath;
			
		}
	}

	public bool HasReachedDestination
	{
		get { return _HasReachedDestination; }
	}

	/// <summary>
	/// The 0.01 units per second threshold treats tiny leftover agent velocity as standing still.
	/// </summary>
	public bool IsMoving
	{
		get
		{
			return CurrentSpeed > 0.01f;
		}
	}

	public bool IsWalking
	{
		get
		{
			return IsMoving && !_ShouldRun;
		}
	}

	public bool IsRunning
	{
		get
		{
			return IsMoving && _ShouldRun;
		}
	}

	/// <summary>
	/// WalkTo and RunTo clear this flag, and only OnLevelUpdate sets it true again. Stop leaves it
	/// unchanged.
	/// </summary>
	protected bool _HasReachedDestination = false;

	/// <summary>
	/// Kept so GetEstimateTimeToDestination can still estimate while the agent has no path. A value
	/// of zero is treated as no destination, and Stop with a path reset sets it to zero.
	/// </summary>
	Vector3 _LastSetDestination;

	protected bool _ShouldRun = false;

	/// <summary>
	/// Velocity pushed onto the agent. Its magnitude is capped at _MaxAddedForceSpeed, and it
	/// shrinks by _Drag units per second every frame.
	/// </summary>
	private Vector3 _AddedForce = Vector3.zero;
	private float _Drag = 2f;
	private float _MaxAddedForceSpeed = 5f;
	bool _HasAddedForce = false;

	public bool HasAddedForce
	{
		get { return _HasAddedForce; }
	}

	public override void OnLevelStart()
	{
		base.OnLevelStart();

		_myNavMeshAgent = GetComponent<NavMeshAgent>();		
	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();

		if ( _myNavMeshAgent && _myNavMeshAgent.hasPath && _myNavMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid )
		{
			// Arrival is either a fully computed path with less than 0.05 left, or any path within
			// the agent's stopping distance. remainingDistance can be Infinity while it is still
			// unknown, and the first test excludes that case.
			if ( _myNavMeshAgent.remainingDistance != Mathf.Infinity && _myNavMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && _myNavMeshAgent.remainingDistance <= 0.05f )
			{
				_HasReachedDestination = true;
			}
			else if ( _myNavMeshAgent.remainingDistance <= _myNavMeshAgent.stoppingDistance )
			{
				_HasReachedDestination = true;
			}
		}

		// While the push has a magnitude above 0.1 (sqrMagnitude 0.01), it overrides the agent
		// velocity and agent rotation is switched off. Once the push decays below that, rotation
		// goes back to the agent, and the small remainder stays in _AddedForce but is ignored.
		if ( _AddedForce != Vector3.zero && _AddedForce.sqrMagnitude > 0.01f )
		{
			ComputeAddedForce();

			_HasAddedForce = true;
			_myNavMeshAgent.updateRotation = false;
		}
		else
		{
			_myNavMeshAgent.updateRotation = true;

			_HasAddedForce = false;
		}
	}

	public void WalkTo(Vector3 inPos)
	{
		if ( _myNavMeshAgent )
		{
			_ShouldRun = false;

			_HasReachedDestination = false;

			_myNavMeshAgent.isStopped = false;

			_myNavMeshAgent.speed = _WalkSpeed;
			_myNavMeshAgent.angularSpeed = _WalkAngularSpeed;
			_myNavMeshAgent.acceleration = _WalkAcceleration;

			 _myNavMeshAgent.SetDestination(inPos);
			_LastSetDestination = inPos;
		}
	}

	public void WalkTo_SameY(Vector3 inPos)
	{
		inPos.y = transform.position.y;

		WalkTo(inPos);
	}

	public void RunTo(Vector3 inPos)
	{
		// When running is not allowed, the creature walks instead, so callers need not check
		// _CanRun.
		if ( !_CanRun )
		{
			WalkTo(inPos);
			return;
		}

		if ( _myNavMeshAgent )
		{
			_ShouldRun = true;

			_HasReachedDestination = false;

			_myNavMeshAgent.isStopped = false;

			_myNavMeshAgent.speed = _RunSpeed;
			_myNavMeshAgent.angularSpeed = _RunAngularSpeed;
			_myNavMeshAgent.acceleration = _RunAcceleration;

			_myNavMeshAgent.SetDestination(inPos);
			_LastSetDestination = inPos;
		}
	}

	public void RunTo_SameY( Vector3 inPos )
	{
		inPos.y = transform.position.y;

		RunTo(inPos);
	}

	/// <summary>
	/// Halts the agent but keeps the arrival flag. With inResetPath, the path and the remembered
	/// destination are dropped, so HasDestination turns false and GetEstimateTimeToDestination
	/// returns 0.
	/// </summary>
	public void Stop(bool inResetPath = false)
	{
		if ( _myNavMeshAgent )
		{
			_myNavMeshAgent.isStopped = true;

			if ( inResetPath )
			{
				_myNavMeshAgent.ResetPath();
				_LastSetDestination = Vector3.zero;
			}
		}
	}

	public void RotateTowardsIncremental(Vector3 inPosition, float inDeltaTime)
	{
		if ( _HasAddedForce )
		{
			return;
		}

		Vector3 dp = inPosition - transform.position;
		Quaternion q = Quaternion.LookRotation(dp.normalized);

		// The turn rate in degrees per second is converted to radians and used as a lerp fraction,
		// capped at 1. For example, walking at 180 with a deltaTime of 0.02 gives about 0.063 of
		// the remaining turn per call, so the turn eases out instead of moving at a fixed rate.
		float amount = (_ShouldRun ? _RunAngularSpeed : _WalkAngularSpeed) * Mathf.Deg2Rad * inDeltaTime;
		amount = Mathf.Min(amount, 1f);

		transform.rotation = Quaternion.Lerp(transform.rotation, q, amount);
	}

	public void RotateTowardsIncremental_SameY(Vector3 inPosition, float inDeltaTime)
	{
		if (_HasAddedForce)
		{
			return;
		}

		Debug.Log("rotating!");

		Vector3 dp = inPosition - transform.position;
		// Flattening the offset keeps the creature upright, so it turns only about the vertical
		// axis.
		dp.y = 0f;

		Quaternion q = Quaternion.LookRotation(dp.normalized);

		float amount = (_ShouldRun ? _RunAngularSpeed : _WalkAngularSpeed) * Mathf.Deg2Rad * inDeltaTime;
		amount = Mathf.Min(amount, 1f);

		transform.rotation = Quaternion.Lerp(transform.rotation, q, amount);
	}

	/// <summary>
	/// Estimates seconds at the profile's top speed, using the agent's remaining path length when
	/// it has a path and the straight-line distance to the last destination otherwise. For example,
	/// 12 units at run speed 6 gives 2. IsRunning requires movement, so a creature that is standing
	/// still is timed at walk speed.
	/// </summary>
	public float GetEstimateTimeToDestination()
	{
		if ( _myNavMeshAgent.hasPath )
		{
			return _myNavMeshAgent.remainingDistance / (IsRunning ? _RunSpeed : _WalkSpeed);
		}
		else if ( _LastSetDestination != Vector3.zero )
		{
			return (_LastSetDestination - transform.position).magnitude / (IsRunning ? _RunSpeed : _WalkSpeed);
		}

		return 0f;
	}

	public void SetEnabledSelfAndNavMeshAgent(bool inIsIt)
	{
		enabled = inIsIt;
		_myNavMeshAgent.enabled = inIsIt;
	}

	public void AddForce( Vector3 inForce )
	{
		_HasAddedForce = true;
		// Pushes add up: two pushes of 4 along x make 8, which the clamp reduces to 5.
		_AddedForce += inForce;
		_AddedForce = Vector3.ClampMagnitude(_AddedForce, _MaxAddedForceSpeed);
	}

	public void ResetForce()
	{
		_HasAddedForce = false;
		_AddedForce = Vector3.zero;
		// Zeroing the agent velocity as well keeps the last pushed velocity from lingering.
		_myNavMeshAgent.velocity = Vector3.zero;
	}

	private void ComputeAddedForce()
	{
		_myNavMeshAgent.velocity = _AddedForce;
		// The decay is linear. With _Drag 2, a push of 5 fades out over 2.5 seconds.
		_AddedForce = Vector3.MoveTowards(_AddedForce, Vector3.zero, _Drag * Time.deltaTime);
	}
}
