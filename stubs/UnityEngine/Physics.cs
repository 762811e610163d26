// Stand-in for UnityEngine (physics module): queries against collider shapes, a simple step with trigger/collision messages, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	#region Layers and hits
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		/// <summary>
		/// Layer names come from this fixed table rather than from the project's settings as in
		/// Unity. A name not in the table gives -1 from NameToLayer and adds no bit in GetMask, as
		/// an undefined layer name does in Unity.
		/// </summary>
		static readonly string[] sNames = new string[32];
		static LayerMask()
		{
			sNames[0] = "Default"; sNames[1] = "TransparentFX"; sNames[2] = "Ignore Raycast"; sNames[4] = "Water"; sNames[5] = "UI";
			sNames[10] = "Boundary";
		}

		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask inMask) => inMask.m_Mask;
		public static implicit operator LayerMask(int inMask) => new LayerMask { m_Mask = inMask };
		public static int NameToLayer(string inName) => Array.IndexOf(sNames, inName);
		public static int GetMask(params string[] inNames)
		{
			int mask = 0;
			foreach (string n in inNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	/// <summary>
	/// Unlike Unity's RaycastHit, this one has no public normal, transform or triangleIndex. The
	/// cast stores the surface normal in m_Normal, but callers have no way to read it.
	/// </summary>
	public struct RaycastHit
	{
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;
		public Vector3 point { get => m_Point; }
		public float distance { get => m_Distance; }
		public Collider collider => m_Collider;
		public int colliderInstanceID => m_Collider != null ? m_Collider.GetInstanceID() : 0;
		public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
	}
	#endregion

	#region Shapes
	/// <summary>A convex core (an oriented box, or a segment: a point for a sphere) grown by a radius.</summary>
	internal struct PhysicsShape
	{
		public bool IsBox;
		public Vector3 A, B, Half;
		public Quaternion Rot;
		public float Radius;

		internal static PhysicsShape Box(Vector3 inCenter, Quaternion inRot, Vector3 inHalf) => new PhysicsShape { IsBox = true, A = inCenter, B = inCenter, Rot = inRot, Half = inHalf };
		internal static PhysicsShape Capsule(Vector3 inA, Vector3 inB, float inRadius) => new PhysicsShape { A = inA, B = inB, Rot = Quaternion.identity, Radius = inRadius };

		internal Vector3 ClosestOnCore(Vector3 p)
		{
			if (IsBox)
			{
				Vector3 l = Quaternion.Inverse(Rot) * (p - A);
				for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -Half[i], Half[i]);
				return A + Rot * l;
			}
			Vector3 ab = B - A;
			float len = ab.sqrMagnitude;
			return len < 1e-12f ? A : A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / len);
		}

		internal Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = ClosestOnCore(p), d = p - c;
			float m = d.magnitude;
			return m <= Radius ? p : c + d * (Radius / m);
		}

		internal Bounds Bounds
		{
			get
			{
				if (!IsBox) { Bounds b = new Bounds((A + B) * 0.5f, Collider.Abs(B - A)); b.Expand(Radius * 2f); return b; }
				Vector3 e = Vector3.zero;
				for (int i = 0; i < 3; i++) { Vector3 axis = Vector3.zero; axis[i] = Half[i]; e += Collider.Abs(Rot * axis); }
				return new Bounds(A, e * 2f);
			}
		}

		/// <summary>First hit of a ray (unit direction) with this shape grown by inGrow; a ray starting inside finds nothing.</summary>
		internal bool Cast(Vector3 o, Vector3 d, float inGrow, out float outT, out Vector3 outNormal)
		{
			outT = 0; outNormal = Vector3.zero;
			if (IsBox)
			{
				Quaternion inv = Quaternion.Inverse(Rot);
				Vector3 lo = inv * (o - A), ld = inv * d;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1; float sign = 0;
				for (int i = 0; i < 3; i++)
				{
					float h = Half[i] + Radius + inGrow;
					if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > h) return false; continue; }
					float t1 = (-h - lo[i]) / ld[i], t2 = (h - lo[i]) / ld[i];
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > tmin) { tmin = t1; axis = i; sign = ld[i] > 0 ? -1f : 1f; }
					tmax = Math.Min(tmax, t2);
				}
				if (axis < 0 || tmin > tmax || tmin < 0) return false;
				Vector3 n = Vector3.zero; n[axis] = sign;
				outT = tmin; outNormal = Rot * n;
				return true;
			}
			float r = Radius + inGrow;
			if ((ClosestOnCore(o) - o).sqrMagnitude <= r * r) return false;
			float best = float.PositiveInfinity;
			foreach (Vector3 c in new[] { A, B })
			{
				Vector3 oc = o - c;
				float b = Vector3.Dot(oc, d), h = b * b - (oc.sqrMagnitude - r * r);
				if (h >= 0) { float t = -b - (float)Math.Sqrt(h); if (t >= 0) best = Math.Min(best, t); }
			}
			Vector3 ba = B - A, oa = o - A;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float qa = baba - bard * bard, qb = baba * Vector3.Dot(d, oa) - baoa * bard, qc = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
			float disc = qb * qb - qa * qc;
			if (baba > 1e-12f && qa > 1e-9f && disc >= 0)
			{
				float t = (-qb - (float)Math.Sqrt(disc)) / qa, y = baoa + t * bard;
				if (t >= 0 && y > 0 && y < baba) best = Math.Min(best, t);
			}
			if (float.IsPositiveInfinity(best)) return false;
			Vector3 p = o + d * best;
			outT = best; outNormal = (p - ClosestOnCore(p)).normalized;
			return true;
		}

		/// <summary>Whether two shapes touch within inSkin; outNormal points from inB towards inA, outDepth is the overlap.</summary>
		internal static bool Contact(PhysicsShape inA, PhysicsShape inB, float inSkin, out Vector3 outNormal, out float outDepth)
		{
			Vector3 p = (inA.A + inA.B) * 0.5f, q = p;
			for (int i = 0; i < 8; i++) { q = inB.ClosestOnCore(p); p = inA.ClosestOnCore(q); }
			Vector3 d = p - q;
			float dist = d.magnitude;
			if (dist > 1e-4f)
			{
				outNormal = d / dist;
				outDepth = inA.Radius + inB.Radius - dist;
				return outDepth > -inSkin;
			}
			// The cores intersect: separate along the axis of least overlap of the bounds.
			Bounds ba = inA.Bounds, bb = inB.Bounds;
			outDepth = float.PositiveInfinity; outNormal = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float up = bb.max[i] - ba.min[i], down = ba.max[i] - bb.min[i];
				Vector3 axis = Vector3.zero; axis[i] = 1f;
				if (up < outDepth) { outDepth = up; outNormal = axis; }
				if (down < outDepth) { outDepth = down; outNormal = -axis; }
			}
			return true;
		}
	}
	#endregion

	public static class Physics
	{
		const int kDefaultRaycastLayers = ~(1 << 2), kAllLayers = ~0;
		const float kSkin = 0.01f;
		static readonly Vector3 kGravity = new Vector3(0f, -9.81f, 0f);
		public static Vector3 gravity { get; set; } = kGravity;

		#region Queries
		static IEnumerable<(Collider col, PhysicsShape shape)> Candidates(int inMask, QueryTriggerInteraction inTriggers)
		{
			foreach (Collider c in StubEngine.Find(typeof(Collider), false))
			{
				if (!c.enabled || (inMask & (1 << c.gameObject.layer)) == 0) continue;
				// UseGlobal acts as Collide here because this stub has no queriesHitTriggers
				// setting. Unity resolves UseGlobal through Physics.queriesHitTriggers, which is
				// on by default, so the two agree only while that setting stays on.
				if (c.isTrigger && inTriggers == QueryTriggerInteraction.Ignore) continue;
				yield return (c, c.Shape());
			}
		}

		/// <summary>A rigidbody with detectCollisions off takes its colliders out of the world.</summary>
		static bool Detects(Collider inCollider)
		{
			Rigidbody rb = inCollider.attachedRigidbody;
			return rb == null || rb.detectCollisions;
		}

		/// <summary>Every hit of a ray (or a sphere of inGrow, or a box of world half extents inBox) along inDir, nearest first.</summary>
		static List<RaycastHit> Cast(Vector3 inOrigin, Vector3 inDir, float inGrow, Vector3? inBox, float inMaxDistance, int inMask, QueryTriggerInteraction inTriggers)
		{
			Vector3 dir = inDir.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach ((Collider c, PhysicsShape s) in Candidates(inMask, inTriggers))
			{
				PhysicsShape target = s;
				if (inBox.HasValue) { Bounds b = s.Bounds; target = PhysicsShape.Box(b.center, Quaternion.identity, b.extents + inBox.Value); }
				if (!target.Cast(inOrigin, dir, inBox.HasValue ? 0f : inGrow, out float t, out Vector3 n) || t > inMaxDistance || !Detects(c)) continue;
				Vector3 at = inOrigin + dir * t;
				hits.Add(new RaycastHit { m_Point = inGrow > 0f || inBox.HasValue ? s.ClosestPoint(at) : at, m_Normal = n, m_Distance = t, m_Collider = c });
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits;
		}

		static int Fill<T>(List<T> inFound, T[] outResults)
		{
			int n = Math.Min(inFound.Count, outResults.Length);
			for (int i = 0; i < n; i++) outResults[i] = inFound[i];
			return n;
		}

		public static bool Raycast(Ray inRay, out RaycastHit outHit, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Raycast(inRay.origin, inRay.direction, out outHit, inMaxDistance, inLayerMask, inTriggers);
		public static bool Raycast(Ray inRay, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Raycast(inRay.origin, inRay.direction, out _, inMaxDistance, inLayerMask, inTriggers);
		public static bool Raycast(Vector3 inOrigin, Vector3 inDirection, out RaycastHit outHit, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = Cast(inOrigin, inDirection, 0f, null, inMaxDistance, inLayerMask, inTriggers);
			outHit = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		public static int RaycastNonAlloc(Ray inRay, RaycastHit[] outResults, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Fill(Cast(inRay.origin, inRay.direction, 0f, null, inMaxDistance, inLayerMask, inTriggers), outResults);
		public static int SphereCastNonAlloc(Ray inRay, float inRadius, RaycastHit[] outResults, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Fill(Cast(inRay.origin, inRay.direction, inRadius, null, inMaxDistance, inLayerMask, inTriggers), outResults);
		/// <summary>The box is swept as its world bounds against each collider's world bounds.</summary>
		public static int BoxCastNonAlloc(Vector3 inCenter, Vector3 inHalfExtents, Vector3 inDirection, RaycastHit[] outResults, Quaternion inOrientation, float inMaxDistance = Mathf.Infinity, int inLayerMask = kDefaultRaycastLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Fill(Cast(inCenter, inDirection, 0f, PhysicsShape.Box(inCenter, inOrientation, inHalfExtents).Bounds.extents, inMaxDistance, inLayerMask, inTriggers), outResults);

		static List<Collider> Overlap(Vector3 inCenter, float inRadius, int inMask, QueryTriggerInteraction inTriggers)
			=> Candidates(inMask, inTriggers).Where(c => (c.shape.ClosestPoint(inCenter) - inCenter).sqrMagnitude <= inRadius * inRadius && Detects(c.col)).Select(c => c.col).ToList();
		public static Collider[] OverlapSphere(Vector3 inPosition, float inRadius, int inLayerMask = kAllLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Overlap(inPosition, inRadius, inLayerMask, inTriggers).ToArray();
		public static int OverlapSphereNonAlloc(Vector3 inPosition, float inRadius, Collider[] outResults, int inLayerMask = kAllLayers, QueryTriggerInteraction inTriggers = QueryTriggerInteraction.UseGlobal)
			=> Fill(Overlap(inPosition, inRadius, inLayerMask, inTriggers), outResults);
		#endregion

		#region Simulation
		sealed class Pair
		{
			public Collider A, B;
			public Rigidbody BodyA, BodyB;
			public bool Trigger;
			public Vector3 Normal, Point, VelocityA, VelocityB, Impulse;
		}
		static Dictionary<(int, int), Pair> sPairs = new Dictionary<(int, int), Pair>();

		internal static void ResetState() { gravity = kGravity; sPairs.Clear(); }

		sealed class Body { public Collider Col; public Rigidbody Rb; public PhysicsShape Shape; public Bounds Bounds; }
		static void Refresh(Body inBody)
		{
			inBody.Shape = inBody.Col.Shape();
			inBody.Bounds = inBody.Shape.Bounds;
			inBody.Bounds.Expand(kSkin * 2f);
		}

		internal static void Simulate(float inStep)
		{
			foreach (Rigidbody rb in StubEngine.Find(typeof(Rigidbody), false).Cast<Rigidbody>().ToList()) rb.Integrate(inStep);

			List<Body> cols = new List<Body>();
			foreach (Collider c in StubEngine.Find(typeof(Collider), false))
			{
				Rigidbody rb = c.attachedRigidbody;
				if (!c.enabled || rb != null && !rb.detectCollisions) continue;
				Body body = new Body { Col = c, Rb = rb };
				Refresh(body);
				cols.Add(body);
			}
			// Bodies first, so every pair with a rigidbody is met once without walking static pairs.
			cols = cols.OrderBy(c => c.Rb == null).ToList();
			int moving = cols.FindIndex(c => c.Rb == null);
			if (moving < 0) moving = cols.Count;
			Dictionary<(int, int), Pair> now = new Dictionary<(int, int), Pair>();
			for (int i = 0; i < moving; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Body a = cols[i], b = cols[j];
					if (ReferenceEquals(a.Rb, b.Rb) || !a.Bounds.Intersects(b.Bounds)) continue;
					bool trigger = a.Col.isTrigger || b.Col.isTrigger;
					if (!trigger && !(a.Rb != null && a.Rb.IsDynamic) && !(b.Rb != null && b.Rb.IsDynamic)) continue;
					if (!PhysicsShape.Contact(a.Shape, b.Shape, trigger ? 0f : kSkin, out Vector3 n, out float depth)) continue;
					Pair p = new Pair { A = a.Col, B = b.Col, BodyA = a.Rb, BodyB = b.Rb, Trigger = trigger, Normal = n, Point = (a.Shape.ClosestPoint(b.Shape.A) + b.Shape.ClosestPoint(a.Shape.A)) * 0.5f };
					if (!trigger) { Resolve(p, depth); Refresh(a); Refresh(b); }
					int ia = a.Col.GetInstanceID(), ib = b.Col.GetInstanceID();
					now[ia < ib ? (ia, ib) : (ib, ia)] = p;
				}

			Dictionary<(int, int), Pair> before = sPairs;
			sPairs = now;
			foreach (KeyValuePair<(int, int), Pair> kv in now)
			{
				bool had = before.TryGetValue(kv.Key, out Pair old);
				if (had && old.Trigger != kv.Value.Trigger) { Send(old, "Exit"); had = false; }
				Send(kv.Value, had ? "Stay" : "Enter");
			}
			foreach (KeyValuePair<(int, int), Pair> kv in before)
				if (!now.ContainsKey(kv.Key)) Send(kv.Value, "Exit");
		}

		/// <summary>Pushes the dynamic bodies apart and removes their approaching velocity (a perfectly inelastic contact).</summary>
		static void Resolve(Pair p, float inDepth)
		{
			// Friction, bounciness and any PhysicMaterial are ignored here, and no torque is
			// applied at the contact. A contact therefore never spins a body and never slows
			// sliding along the surface, whereas Unity's solver combines both colliders' materials
			// and changes angular velocity at contacts.
			bool dynA = p.BodyA != null && p.BodyA.IsDynamic, dynB = p.BodyB != null && p.BodyB.IsDynamic;
			float wa = dynA ? 1f / p.BodyA.mass : 0f, wb = dynB ? 1f / p.BodyB.mass : 0f;
			p.VelocityA = p.BodyA != null ? p.BodyA.velocity : Vector3.zero;
			p.VelocityB = p.BodyB != null ? p.BodyB.velocity : Vector3.zero;
			float vn = Vector3.Dot(p.VelocityA - p.VelocityB, p.Normal);
			if (vn < 0f)
			{
				float j = -vn / (wa + wb);
				p.Impulse = p.Normal * j;
				if (dynA) p.BodyA.velocity = p.BodyA.FreezePosition(p.BodyA.velocity + p.Normal * (j * wa));
				if (dynB) p.BodyB.velocity = p.BodyB.FreezePosition(p.BodyB.velocity - p.Normal * (j * wb));
			}
			if (inDepth > 0f)
			{
				float s = inDepth / (wa + wb);
				if (dynA) p.BodyA.transform.position += p.BodyA.FreezePosition(p.Normal * (s * wa));
				if (dynB) p.BodyB.transform.position -= p.BodyB.FreezePosition(p.Normal * (s * wb));
			}
		}

		static void Send(Pair p, string inPhase)
		{
			if (p.Trigger)
			{
				Deliver(p.A, p.BodyA, "OnTrigger" + inPhase, p.B);
				Deliver(p.B, p.BodyB, "OnTrigger" + inPhase, p.A);
				return;
			}
			bool exit = inPhase == "Exit";
			ContactPoint[] toA = exit ? Array.Empty<ContactPoint>() : new[] { new ContactPoint { m_Point = p.Point, m_Normal = p.Normal } };
			ContactPoint[] toB = exit ? Array.Empty<ContactPoint>() : new[] { new ContactPoint { m_Point = p.Point, m_Normal = -p.Normal } };
			Deliver(p.A, p.BodyA, "OnCollision" + inPhase, new Collision { m_Collider = p.B, m_Rigidbody = p.BodyB, m_RelativeVelocity = p.VelocityB - p.VelocityA, m_Impulse = exit ? Vector3.zero : p.Impulse, m_Contacts = toA });
			Deliver(p.B, p.BodyB, "OnCollision" + inPhase, new Collision { m_Collider = p.A, m_Rigidbody = p.BodyA, m_RelativeVelocity = p.VelocityA - p.VelocityB, m_Impulse = exit ? Vector3.zero : p.Impulse, m_Contacts = toB });
		}

		/// <summary>Messages go to the scripts of the collider's object and of its rigidbody's object, when still active.</summary>
		static void Deliver(Collider inSelf, Rigidbody inBody, string inMethod, object inArg)
		{
			GameObject go = inSelf.gameObject;
			if (go != null && go.activeInHierarchy) StubEngine.SendMessageTo(go, inMethod, inArg);
			GameObject bodyGO = inBody != null ? inBody.gameObject : null;
			if (bodyGO != null && !ReferenceEquals(bodyGO, go) && bodyGO.activeInHierarchy) StubEngine.SendMessageTo(bodyGO, inMethod, inArg);
		}
		#endregion
	}
}
