// Stand-in for Easy Character Movement 2 (ECM2): the Character controller, its CharacterMovement component, the relativeTo extension.
using System.Collections;
using UnityEngine;

namespace ECM2
{
	public delegate void JumpedEventHandler();

	/// <summary>
	/// A character moved kinematically after each physics step: its velocity turns toward the movement direction times
	/// maxWalkSpeed at maxAcceleration (less in the air), gravity pulls it while airborne, forces and jumps add to it,
	/// and the transform moves by it. Ground is the nearest non-trigger collider below the feet (the transform's
	/// position), or the plane at groundPlaneHeight when no collider is there. No sideways collision: walls do not stop it.
	/// </summary>
	[RequireComponent(typeof(CharacterMovement))]
	public class Character : MonoBehaviour
	{
		[SerializeField] float _maxWalkSpeed = 5f;
		[SerializeField] float _maxAcceleration = 20f;
		[SerializeField] float _brakingDeceleration = 20f;
		[Range(0f, 1f)] [SerializeField] float _airControl = 0.3f;
		[SerializeField] float _jumpImpulse = 6.5f;
		[SerializeField] Vector3 _gravity = new Vector3(0f, -9.81f, 0f);
		[Tooltip("A floor under everything, used where no collider is below. Negative infinity for none.")]
		[SerializeField] float _groundPlaneHeight = 0f;
		[SerializeField] LayerMask _groundLayers = ~0;

		const float kProbeUp = 0.5f, kSnap = 0.05f;
		static readonly RaycastHit[] sHits = new RaycastHit[16];

		Vector3 _Velocity, _MovementDirection, _PendingVelocityChange, _PendingAcceleration;
		bool _Grounded, _JumpHeld, _JumpRequested;
		Coroutine _Simulation;

		public event JumpedEventHandler Jumped;

		public float maxWalkSpeed { get => _maxWalkSpeed; set => _maxWalkSpeed = Mathf.Max(0f, value); }
		public float maxAcceleration { get => _maxAcceleration; set => _maxAcceleration = Mathf.Max(0f, value); }
		public Vector3 gravity { get => _gravity; set => _gravity = value; }
		public Vector3 velocity => _Velocity;

		#region Unity messages
		void Awake()
		{
			// ECM2 moves the body itself: a rigidbody on the character only carries its colliders.
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb != null) { rb.isKinematic = true; rb.useGravity = false; }
		}

		void OnEnable()
		{
			_Grounded = FindGround(transform.position, transform.position.y, out float ground) && transform.position.y <= ground + kSnap;
			_Simulation = StartCoroutine(LateFixedUpdate());
		}

		void OnDisable()
		{
			if (_Simulation != null) StopCoroutine(_Simulation);
			_Simulation = null;
		}

		/// <summary>Runs after each physics step, once every script's FixedUpdate has set this step's input.</summary>
		IEnumerator LateFixedUpdate()
		{
			WaitForFixedUpdate wait = new WaitForFixedUpdate();
			while (true)
			{
				yield return wait;
				Simulate(Time.fixedDeltaTime);
			}
		}
		#endregion

		#region Input
		public void SetMovementDirection(Vector3 inDirection) => _MovementDirection = Vector3.ClampMagnitude(inDirection, 1f);
		public void SetVelocity(Vector3 inVelocity) => _Velocity = inVelocity;
		public void SetRotation(Quaternion inRotation) => transform.rotation = inRotation;
		public Quaternion GetRotation() => transform.rotation;
		public bool IsGrounded() => _Grounded;
		public bool CanJump() => _Grounded && _jumpImpulse > 0f;

		/// <summary>Presses jump: a press (not a hold) jumps at the next step if the character can jump then.</summary>
		public void Jump()
		{
			if (!_JumpHeld) _JumpRequested = true;
			_JumpHeld = true;
		}
		public void StopJumping() => _JumpHeld = false;

		/// <summary>Applied at the next step, scaled by the rigidbody's mass (1 without one) for Force and Impulse.</summary>
		public void AddForce(Vector3 inForce, ForceMode inMode = ForceMode.Force)
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			float mass = rb != null ? rb.mass : 1f;
			switch (inMode)
			{
				case ForceMode.Force: _PendingAcceleration += inForce / mass; break;
				case ForceMode.Acceleration: _PendingAcceleration += inForce; break;
				case ForceMode.Impulse: _PendingVelocityChange += inForce / mass; break;
				case ForceMode.VelocityChange: _PendingVelocityChange += inForce; break;
			}
		}
		#endregion

		#region Simulation
		void Simulate(float inDt)
		{
			if (_JumpRequested)
			{
				_JumpRequested = false;
				if (CanJump())
				{
					_Velocity.y = _jumpImpulse;
					_Grounded = false;
					Jumped?.Invoke();
				}
			}
			_Velocity += _PendingVelocityChange + _PendingAcceleration * inDt;
			_PendingVelocityChange = _PendingAcceleration = Vector3.zero;
			if (_Velocity.y > 0f) _Grounded = false;

			Vector3 flat = new Vector3(_Velocity.x, 0f, _Velocity.z);
			Vector3 wanted = new Vector3(_MovementDirection.x, 0f, _MovementDirection.z) * _maxWalkSpeed;
			bool moving = wanted.sqrMagnitude > 0f;
			float rate = _Grounded ? (moving ? _maxAcceleration : _brakingDeceleration) : (moving ? _maxAcceleration * _airControl : 0f);
			flat = Vector3.MoveTowards(flat, wanted, rate * inDt);
			_Velocity = new Vector3(flat.x, _Velocity.y, flat.z);
			if (!_Grounded) _Velocity += _gravity * inDt;

			Vector3 from = transform.position, to = from + _Velocity * inDt;
			if (_Velocity.y <= 0f && FindGround(to, Mathf.Max(from.y, to.y), out float ground) && to.y <= ground + kSnap)
			{
				to.y = ground;
				_Velocity.y = 0f;
				_Grounded = true;
			}
			else _Grounded = false;
			transform.position = to;
		}

		/// <summary>The height of the ground under a point: the highest non-trigger collider hit below inTop, else the ground plane.</summary>
		bool FindGround(Vector3 inAt, float inTop, out float outHeight)
		{
			Vector3 origin = new Vector3(inAt.x, inTop + kProbeUp, inAt.z);
			int n = Physics.RaycastNonAlloc(new Ray(origin, Vector3.down), sHits, origin.y - inAt.y + kSnap, _groundLayers, QueryTriggerInteraction.Ignore);
			for (int i = 0; i < n; i++)
			{
				if (sHits[i].collider.transform.IsChildOf(transform)) continue;
				outHeight = sHits[i].point.y;
				return true;
			}
			outHeight = _groundPlaneHeight;
			return !float.IsNegativeInfinity(_groundPlaneHeight);
		}
		#endregion
	}

	/// <summary>ECM2's low-level mover. The Character here does the moving itself; this component is only looked up.</summary>
	public class CharacterMovement : MonoBehaviour { }

	public static class Extensions
	{
		/// <summary>
		/// Turns a direction given in a transform's frame (e.g. stick input relative to the camera) into world space.
		/// Planar: the frame is the transform's heading on the ground plane, so the result stays horizontal.
		/// </summary>
		public static Vector3 relativeTo(this Vector3 inVector, Transform inRelativeTo, bool inIsPlanar = true)
		{
			if (!inIsPlanar) return inRelativeTo.rotation * inVector;
			Vector3 forward = Vector3.ProjectOnPlane(inRelativeTo.forward, Vector3.up);
			if (forward.sqrMagnitude < 1e-6f) forward = Vector3.ProjectOnPlane(inRelativeTo.up, Vector3.up);
			return Quaternion.LookRotation(forward, Vector3.up) * inVector;
		}
	}
}
