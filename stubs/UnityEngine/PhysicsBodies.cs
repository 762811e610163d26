// Stand-in for UnityEngine (physics module): colliders with world-space shapes, rigidbodies, collision data.
using System;

namespace UnityEngine
{
	#region Enums and materials
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	/// <summary>
	/// Only these four flags exist here. Unity's enum also has None, FreezePositionX,
	/// FreezePositionZ and combined values such as FreezeRotation and FreezeAll.
	/// </summary>
	[Flags]
	public enum RigidbodyConstraints { FreezePositionY = 4, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }
	/// <summary>
	/// This stub's material has no friction or bounciness properties, and the contact resolution
	/// reads no material values.
	/// </summary>
	public sealed class PhysicMaterial : Object { }
	#endregion

	#region Colliders
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		[SerializeField] PhysicMaterial m_Material;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		/// <summary>
		/// Returns the stored reference itself and has no sharedMaterial counterpart. Unity's
		/// material getter gives the collider its own instance of the material.
		/// </summary>
		public PhysicMaterial material { get => m_Material; set => m_Material = value; }
		public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
		public Bounds bounds => Shape().Bounds;

		/// <summary>The collider's shape in world space.</summary>
		internal virtual PhysicsShape Shape() => PhysicsShape.Box(transform.position, transform.rotation, Abs(transform.lossyScale) * 0.5f);
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Size; set => m_Size = value; }
		internal override PhysicsShape Shape() => PhysicsShape.Box(transform.TransformPoint(m_Center), transform.rotation, Abs(Vector3.Scale(m_Size, transform.lossyScale)) * 0.5f);
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }
		internal override PhysicsShape Shape()
		{
			Vector3 c = transform.TransformPoint(m_Center);
			return PhysicsShape.Capsule(c, c, m_Radius * MaxAbs(transform.lossyScale));
		}
	}

	/// <summary>Along the local Y axis, as Unity's default direction.</summary>
	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public float radius { get => m_Radius; set => m_Radius = value; }
		public float height { get => m_Height; set => m_Height = value; }
		internal override PhysicsShape Shape()
		{
			Vector3 c = transform.TransformPoint(m_Center), s = transform.lossyScale;
			float r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
			float half = Math.Max(0f, m_Height * Math.Abs(s.y) * 0.5f - r);
			Vector3 axis = transform.up * half;
			return PhysicsShape.Capsule(c - axis, c + axis, r);
		}
	}

	/// <summary>Collides as the oriented box of its mesh's bounds (a unit box without a mesh).</summary>
	public class MeshCollider : Collider
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		internal override PhysicsShape Shape()
		{
			if (m_Mesh == null) return base.Shape();
			Bounds b = m_Mesh.bounds;
			return PhysicsShape.Box(transform.TransformPoint(b.center), transform.rotation, Abs(Vector3.Scale(b.extents, transform.lossyScale)));
		}
	}
	#endregion

	#region Rigidbody
	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] bool m_DetectCollisions = true;
		[SerializeField] RigidbodyConstraints m_Constraints;
		Vector3 _Velocity, _AngularVelocity, _Acceleration, _AngularAcceleration, _VelocityChange, _AngularVelocityChange;
		Vector3? _MovePosition;
		Vector3 _MoveFrom;
		Quaternion? _MoveRotation;

		public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
		public float drag { get => m_Drag; set => m_Drag = value; }
		public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
		public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
		public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
		public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
		public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }
		public Vector3 velocity { get => _Velocity; set => _Velocity = value; }
		/// <summary>Radians per second, in world space.</summary>
		public Vector3 angularVelocity { get => _AngularVelocity; set => _AngularVelocity = value; }
		/// <summary>
		/// Unlike Unity, position and rotation have no setters here. They only read the transform,
		/// so a move has to go through the transform or through MovePosition and MoveRotation.
		/// </summary>
		public Vector3 position { get => transform.position; }
		public Quaternion rotation { get => transform.rotation; }

		/// <summary>A teleport through the transform before the next step wins over the pending move.</summary>
		public void MovePosition(Vector3 inPosition) { _MovePosition = inPosition; _MoveFrom = transform.position; }
		public void MoveRotation(Quaternion inRotation) => _MoveRotation = inRotation;

		#region Forces (applied at the next simulation step)
		public void AddForce(Vector3 inForce, ForceMode inMode = ForceMode.Force)
		{
			if (m_IsKinematic) return;
			switch (inMode)
			{
				case ForceMode.Force: _Acceleration += inForce / m_Mass; break;
				case ForceMode.Acceleration: _Acceleration += inForce; break;
				case ForceMode.Impulse: _VelocityChange += inForce / m_Mass; break;
				case ForceMode.VelocityChange: _VelocityChange += inForce; break;
			}
		}

		/// <summary>The inertia is taken as the mass on every axis.</summary>
		public void AddTorque(Vector3 inTorque, ForceMode inMode = ForceMode.Force)
		{
			if (m_IsKinematic) return;
			switch (inMode)
			{
				case ForceMode.Force: _AngularAcceleration += inTorque / m_Mass; break;
				case ForceMode.Acceleration: _AngularAcceleration += inTorque; break;
				case ForceMode.Impulse: _AngularVelocityChange += inTorque / m_Mass; break;
				case ForceMode.VelocityChange: _AngularVelocityChange += inTorque; break;
			}
		}
		public void AddRelativeTorque(Vector3 inTorque, ForceMode inMode = ForceMode.Force) => AddTorque(transform.TransformDirection(inTorque), inMode);
		#endregion

		#region Simulation
		internal bool IsDynamic => !m_IsKinematic;
		internal Vector3 FreezePosition(Vector3 v)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			return v;
		}
		Vector3 FreezeRotation(Vector3 w)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			return w;
		}

		internal void Integrate(float inStep)
		{
			if (_MovePosition.HasValue) { if (transform.position == _MoveFrom) transform.position = _MovePosition.Value; _MovePosition = null; }
			if (_MoveRotation.HasValue) { transform.rotation = _MoveRotation.Value; _MoveRotation = null; }
			if (!m_IsKinematic)
			{
				Vector3 a = _Acceleration + (m_UseGravity ? Physics.gravity : Vector3.zero);
				_Velocity = FreezePosition((_Velocity + _VelocityChange + a * inStep) / (1f + m_Drag * inStep));
				_AngularVelocity = FreezeRotation((_AngularVelocity + _AngularVelocityChange + _AngularAcceleration * inStep) / (1f + m_AngularDrag * inStep));
				transform.position += _Velocity * inStep;
				float angle = _AngularVelocity.magnitude * inStep * Mathf.Rad2Deg;
				if (angle > 0f) transform.rotation = Quaternion.AngleAxis(angle, _AngularVelocity.normalized) * transform.rotation;
			}
			_Acceleration = _AngularAcceleration = _VelocityChange = _AngularVelocityChange = Vector3.zero;
		}
		#endregion
	}
	#endregion

	#region Collision data
	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;
		public Vector3 point => m_Point;
		/// <summary>Points from the other collider towards the receiver.</summary>
		public Vector3 normal => m_Normal;
	}

	/// <summary>A collision as seen by one receiver: collider, rigidbody and gameObject are the other side's.</summary>
	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		internal Vector3 m_RelativeVelocity, m_Impulse;
		internal ContactPoint[] m_Contacts = Array.Empty<ContactPoint>();

		public Collider collider => m_Collider;
		public Rigidbody rigidbody => m_Rigidbody;
		public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
		/// <summary>The other body's velocity minus the receiver's, before the contact was resolved.</summary>
		public Vector3 relativeVelocity => m_RelativeVelocity;
		public Vector3 impulse => m_Impulse;
		public ContactPoint[] contacts => m_Contacts;
	}
	#endregion
}
