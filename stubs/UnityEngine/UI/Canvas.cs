// Stand-in for UnityEngine (UI module): Canvas, CanvasGroup and RectTransformUtility; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

		/// <summary>False if an enabled CanvasGroup on the object or above it is not interactable.</summary>
		internal static bool AllowsInteraction(GameObject inGO)
		{
			for (Transform t = inGO.transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
					if (g.enabled && !g.m_Interactable) return false;
			return true;
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Where a screen point falls in the plane of the rectangle, in its local space; false if the ray misses the plane.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform inRect, Vector2 inScreenPoint, Camera inCamera, out Vector2 outLocalPoint)
		{
			outLocalPoint = Vector2.zero;
			// Without a camera (an overlay canvas) screen space is world space looking down +z.
			Ray ray = inCamera != null ? inCamera.ScreenPointToRay(inScreenPoint)
				: new Ray(new Vector3(inScreenPoint.x, inScreenPoint.y, inRect.position.z - 1000f), Vector3.forward);
			Plane plane = new Plane(inRect.rotation * Vector3.back, inRect.position);
			if (!plane.Raycast(ray, out float enter)) return false;
			Vector3 local = inRect.InverseTransformPoint(ray.GetPoint(enter));
			outLocalPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}
