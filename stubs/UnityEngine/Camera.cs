// Stand-in for UnityEngine (core module): Camera, with a real perspective/orthographic projection from its transform.
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Nothing is drawn; the camera keeps its settings and maps between world, viewport and screen space as Unity does:
	/// it looks along its transform's forward, the viewport is (0,0) bottom left to (1,1) top right, z is the distance
	/// along forward, and screen space is the viewport scaled by the camera's pixel rect on the Screen.
	/// </summary>
	public class Camera : Behaviour
	{
		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		/// <summary>The normalized viewport rect on the screen.</summary>
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main => StubEngine.Find(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

		internal int pixelWidth => Mathf.RoundToInt(rect.width * Screen.width);
		internal int pixelHeight => Mathf.RoundToInt(rect.height * Screen.height);
		internal float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

		#region Projection
		/// <summary>Half the view's size at distance 1 (perspective) or in world units (orthographic).</summary>
		Vector2 HalfExtents
		{
			get
			{
				float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(h * aspect, h);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 inPosition)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (inPosition - transform.position);
			Vector2 half = HalfExtents;
			float scale = orthographic ? 1f : (c.z != 0f ? 1f / c.z : 0f);
			return new Vector3(c.x * scale / half.x * 0.5f + 0.5f, c.y * scale / half.y * 0.5f + 0.5f, c.z);
		}

		internal Vector3 ViewportToWorldPoint(Vector3 inPosition)
		{
			Vector2 half = HalfExtents;
			float nx = (inPosition.x - 0.5f) * 2f * half.x, ny = (inPosition.y - 0.5f) * 2f * half.y;
			Vector3 c = orthographic ? new Vector3(nx, ny, inPosition.z) : new Vector3(nx * inPosition.z, ny * inPosition.z, inPosition.z);
			return transform.position + transform.rotation * c;
		}

		internal Ray ViewportPointToRay(Vector3 inPosition)
		{
			Vector2 half = HalfExtents;
			float nx = (inPosition.x - 0.5f) * 2f * half.x, ny = (inPosition.y - 0.5f) * 2f * half.y;
			Quaternion rot = transform.rotation;
			if (orthographic) return new Ray(transform.position + rot * new Vector3(nx, ny, nearClipPlane), rot * Vector3.forward);
			Vector3 dir = new Vector3(nx, ny, 1f);
			return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
		}

		Vector3 ScreenToViewport(Vector3 p) => new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
		Vector3 ViewportToScreen(Vector3 p) => new Vector3(rect.x * Screen.width + p.x * pixelWidth, rect.y * Screen.height + p.y * pixelHeight, p.z);

		public Vector3 WorldToScreenPoint(Vector3 inPosition) => ViewportToScreen(WorldToViewportPoint(inPosition));
		public Ray ScreenPointToRay(Vector3 inPosition) => ViewportPointToRay(ScreenToViewport(inPosition));
		#endregion
	}
}
