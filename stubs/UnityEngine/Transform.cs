// Stand-in for UnityEngine (core module): Transform, the parent/child hierarchy with local and world space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Transform _Parent;
		[NonSerialized] internal readonly List<Transform> Children = new List<Transform>();
		[SerializeField] Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;

		#region Hierarchy
		public Transform parent { get => _Parent; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t._Parent != null) t = t._Parent; return t; } }
		public int childCount => Children.Count;
		public Transform GetChild(int inIndex) => Children[inIndex];
		public IEnumerator GetEnumerator() => new List<Transform>(Children).GetEnumerator();
		/// <summary>
		/// On a root object this stub does nothing, whereas Unity also reorders root objects within
		/// their scene.
		/// </summary>
		internal void SetSiblingIndex(int inIndex)
		{
			if (_Parent == null) return;
			_Parent.Children.Remove(this);
			_Parent.Children.Insert(Mathf.Clamp(inIndex, 0, _Parent.Children.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public bool IsChildOf(Transform inParent) { for (Transform t = this; t != null; t = t._Parent) if (t == inParent) return true; return false; }

		public void SetParent(Transform inParent) => SetParent(inParent, true);
		public void SetParent(Transform inParent, bool inWorldPositionStays)
		{
			if (inParent == _Parent) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			_Parent?.Children.Remove(this);
			_Parent = inParent;
			inParent?.Children.Add(this);
			if (inParent != null) gameObject.MoveToScene(inParent.gameObject.scene);
			if (inWorldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = inParent != null ? inParent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) StubEngine.ActiveChanged(gameObject, isActive);
		}
		internal void TakeOver(Transform inOld)
		{
			m_LocalPosition = inOld.m_LocalPosition; m_LocalRotation = inOld.m_LocalRotation; m_LocalScale = inOld.m_LocalScale;
			_Parent = inOld._Parent;
			if (_Parent != null) _Parent.Children[_Parent.Children.IndexOf(inOld)] = this;
			Children.AddRange(inOld.Children);
			foreach (Transform c in Children) c._Parent = this;
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public Transform Find(string inName)
		{
			Transform t = this;
			foreach (string part in inName.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		#endregion

		#region Local space
		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		#endregion

		#region World space
		public Vector3 position
		{
			get => _Parent == null ? m_LocalPosition : _Parent.TransformPoint(m_LocalPosition);
			set => localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _Parent == null ? m_LocalRotation : _Parent.rotation * m_LocalRotation;
			set => localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value;
		}
		/// <summary>
		/// Multiplies local scales component-wise up the chain and ignores rotation, so it matches
		/// Unity only when no rotated parent has non-uniform scale. TransformPoint,
		/// InverseTransformPoint and both matrices build on this value.
		/// </summary>
		public Vector3 lossyScale => _Parent == null ? m_LocalScale : Vector3.Scale(_Parent.lossyScale, m_LocalScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Quaternion inv = Quaternion.Inverse(rotation);
				Vector3 s = lossyScale;
				Vector3 x = inv * Vector3.right, y = inv * Vector3.up, z = inv * Vector3.forward, t = inv * -position;
				return new Matrix4x4
				{
					m00 = Div(x.x, s.x), m01 = Div(y.x, s.x), m02 = Div(z.x, s.x), m03 = Div(t.x, s.x),
					m10 = Div(x.y, s.y), m11 = Div(y.y, s.y), m12 = Div(z.y, s.y), m13 = Div(t.y, s.y),
					m20 = Div(x.z, s.z), m21 = Div(y.z, s.z), m22 = Div(z.z, s.z), m23 = Div(t.z, s.z), m33 = 1,
				};
			}
		}

		public void SetPositionAndRotation(Vector3 inPos, Quaternion inRot) { position = inPos; rotation = inRot; }
		public void SetLocalPositionAndRotation(Vector3 inPos, Quaternion inRot) { localPosition = inPos; localRotation = inRot; }

		internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		internal Vector3 TransformDirection(Vector3 d) => rotation * d;
		#endregion

		#region Movement
		internal void Translate(Vector3 inDelta) => Translate(inDelta, Space.Self);
		internal void Translate(Vector3 inDelta, Space inSpace) => position += inSpace == Space.World ? inDelta : TransformDirection(inDelta);
		public void Rotate(Vector3 inEulers) => Rotate(inEulers, Space.Self);
		public void Rotate(Vector3 inEulers, Space inSpace)
		{
			Quaternion q = Quaternion.Euler(inEulers);
			if (inSpace == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(float x, float y, float z, Space inSpace) => Rotate(new Vector3(x, y, z), inSpace);
		public void Rotate(Vector3 inAxis, float inAngle) => Rotate(inAxis, inAngle, Space.Self);
		public void Rotate(Vector3 inAxis, float inAngle, Space inSpace)
		{
			if (inSpace == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(inAngle, inAxis);
			else rotation = Quaternion.AngleAxis(inAngle, inAxis) * rotation;
		}
		public void LookAt(Transform inTarget) => LookAt(inTarget.position, Vector3.up);
		public void LookAt(Transform inTarget, Vector3 inUp) => LookAt(inTarget.position, inUp);
		public void LookAt(Vector3 inTarget) => LookAt(inTarget, Vector3.up);
		public void LookAt(Vector3 inTarget, Vector3 inUp)
		{
			Vector3 d = inTarget - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, inUp);
		}
		#endregion
	}

	public class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public enum Axis { Horizontal, Vertical }
		[SerializeField] Vector2 m_AnchoredPosition;
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
		internal Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		internal Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition
		{
			get => m_AnchoredPosition;
			// Copies the value straight into localPosition and ignores anchors, pivot and the
			// parent's rect, which Unity takes into account.
			set { m_AnchoredPosition = value; localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		/// <summary>
		/// The size is sizeDelta alone, as in Unity only when anchorMin equals anchorMax; with
		/// stretched anchors Unity also adds the parent's size.
		/// </summary>
		public Rect rect => new Rect(-m_SizeDelta.x * pivot.x, -m_SizeDelta.y * pivot.y, m_SizeDelta.x, m_SizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis inAxis, float inSize)
		{
			// Writes sizeDelta directly, which gives the requested size in Unity only when the
			// anchors on that axis coincide.
			if (inAxis == Axis.Horizontal) m_SizeDelta.x = inSize; else m_SizeDelta.y = inSize;
		}
	}
}
