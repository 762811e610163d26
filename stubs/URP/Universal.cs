// Stand-in for com.unity.render-pipelines.universal (UnityEngine.Rendering.Universal): depth of field, camera data, decals.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
	public sealed class DepthOfField : VolumeComponent
	{
		public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
		public ClampedFloatParameter focalLength = new ClampedFloatParameter(50f, 1f, 300f);
	}

	public enum CameraRenderType { Base, Overlay }

	/// <summary>The pipeline's settings of a camera: a base camera draws its stack of overlay cameras over itself.</summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Camera))]
	public sealed class UniversalAdditionalCameraData : MonoBehaviour
	{
		[SerializeField] CameraRenderType m_CameraType = CameraRenderType.Base;
		[SerializeField] List<Camera> m_Cameras = new List<Camera>();

		public CameraRenderType renderType { get => m_CameraType; set => m_CameraType = value; }
		/// <summary>Only a base camera has a stack; an overlay camera gives null, with a warning, as in Unity.</summary>
		public List<Camera> cameraStack
		{
			get
			{
				if (m_CameraType == CameraRenderType.Base) return m_Cameras;
				Debug.LogWarning($"{name}: This camera is of Overlay type, and it cannot have a camera stack.");
				return null;
			}
		}
	}

	/// <summary>Nothing is projected: the decal keeps its fade factor, between 0 and 1.</summary>
	public sealed class DecalProjector : MonoBehaviour
	{
		[SerializeField] float m_FadeFactor = 1f;
		public float fadeFactor { get => m_FadeFactor; set => m_FadeFactor = Mathf.Clamp01(value); }
	}
}
