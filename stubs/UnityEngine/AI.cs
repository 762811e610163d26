// Stand-in for UnityEngine.AI (navigation module): with no baked NavMesh the whole world is walkable and paths are straight lines.
namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	#region NavMeshAgent
	/// <summary>
	/// Each Update the agent steers its velocity toward its destination at speed (changing by at most acceleration per
	/// second), moves its transform by it, stops within stoppingDistance and turns toward its motion at angularSpeed. A path
	/// whose end was reached is dropped on the next Update.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		[SerializeField] float m_Speed = 3.5f;
		[SerializeField] float m_AngularSpeed = 120f;
		[SerializeField] float m_Acceleration = 8f;
		[SerializeField] float m_StoppingDistance;

		Vector3 _Destination, _Velocity;
		bool _HasPath, _IsStopped, _UpdateRotation = true;
		NavMeshPathStatus _PathStatus = NavMeshPathStatus.PathComplete;

		public float speed { get => m_Speed; set => m_Speed = value; }
		public float angularSpeed { get => m_AngularSpeed; set => m_AngularSpeed = value; }
		public float acceleration { get => m_Acceleration; set => m_Acceleration = value; }
		public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
		public bool updateRotation { get => _UpdateRotation; set => _UpdateRotation = value; }
		public Vector3 velocity { get => _Velocity; set => _Velocity = value; }
		public Vector3 destination => _Destination;
		public bool hasPath => _HasPath;
		public NavMeshPathStatus pathStatus => _PathStatus;
		/// <summary>The world never changes here, so a path never goes stale.</summary>
		public bool isPathStale => false;

		public bool isStopped
		{
			get => _IsStopped;
			set { if (Active("isStopped")) _IsStopped = value; }
		}

		/// <summary>Straight distance to the destination; float noise under 0.1 mm at the stopping distance is rounded away.</summary>
		public float remainingDistance
		{
			get
			{
				if (!Active("GetRemainingDistance") || !_HasPath) return 0f;
				float d = (_Destination - transform.position).magnitude;
				return d <= m_StoppingDistance + 1e-4f ? Mathf.Min(d, m_StoppingDistance) : d;
			}
		}

		public bool SetDestination(Vector3 inTarget)
		{
			if (!Active("SetDestination")) return false;
			_Destination = inTarget;
			_HasPath = true;
			_PathStatus = NavMeshPathStatus.PathComplete;
			return true;
		}

		public void ResetPath()
		{
			if (Active("ResetPath")) _HasPath = false;
		}

		bool Active(string inWhat)
		{
			if (isActiveAndEnabled) return true;
			Debug.LogError($"\"{inWhat}\" can only be called on an active agent that has been placed on a NavMesh.");
			return false;
		}

		void Update()
		{
			float dt = Time.deltaTime;
			Vector3 pos = transform.position;
			bool steering = _HasPath && !_IsStopped;
			Vector3 toTarget = _Destination - pos;
			float dist = toTarget.magnitude;
			// An agent that reached the end of its path on an earlier step completes it, as Unity's does: hasPath turns false.
			if (steering && dist <= 1e-4f) { _HasPath = false; steering = false; }
			float left = Mathf.Max(dist - m_StoppingDistance, 0f);
			Vector3 desired = steering && left > 1e-4f ? toTarget / dist * m_Speed : Vector3.zero;
			_Velocity = Vector3.MoveTowards(_Velocity, desired, m_Acceleration * dt);
			Vector3 step = _Velocity * dt;
			if (steering && left > 1e-4f && step.magnitude >= left)
			{
				pos += toTarget / dist * left;
				_Velocity = Vector3.zero;
			}
			else pos += step;
			if (step.sqrMagnitude > 0f) transform.position = pos;

			Vector3 flat = new Vector3(step.x, 0f, step.z);
			if (_UpdateRotation && flat.sqrMagnitude > 1e-10f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), m_AngularSpeed * dt);
		}

		/// <summary>A disabled agent leaves the crowd: its path and velocity are dropped.</summary>
		void OnDisable()
		{
			_HasPath = false;
			_Velocity = Vector3.zero;
		}
	}
	#endregion

	public class NavMeshObstacle : Behaviour { }

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		internal float distance { get; set; }
		internal bool hit { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>Every point is on the walkable world, so the nearest NavMesh point is the point itself.</summary>
		public static bool SamplePosition(Vector3 inSourcePosition, out NavMeshHit outHit, float inMaxDistance, int inAreaMask)
		{
			outHit = new NavMeshHit { position = inSourcePosition, distance = 0f, hit = true };
			return true;
		}
	}
}
