// Stand-in for Cinemachine 2.x: virtual cameras with a priority and a lens, and the brain that puts the main camera on the live one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	[Serializable]
	public struct LensSettings
	{
		public float FieldOfView;
	}

	/// <summary>A shot the brain can take: the camera goes to this transform with this lens while it is the enabled one of highest priority.</summary>
	public class CinemachineVirtualCamera : MonoBehaviour
	{
		[SerializeField] int m_Priority = 10;
		public LensSettings m_Lens = new LensSettings { FieldOfView = 40f };

		internal static readonly List<CinemachineVirtualCamera> sActive = new List<CinemachineVirtualCamera>();
		static long sEnableSeq;
		internal long _EnabledSeq;

		public int Priority { get => m_Priority; set => m_Priority = value; }

		void OnEnable()
		{
			_EnabledSeq = ++sEnableSeq;
			sActive.Add(this);
		}

		void OnDisable() => sActive.Remove(this);
	}

	/// <summary>On the main camera: each LateUpdate it takes the live virtual camera's position, rotation and field of view. No blending.</summary>
	public class CinemachineBrain : MonoBehaviour
	{
		Camera _Camera;

		/// <summary>The enabled virtual camera of highest priority; of equal ones, the most recently enabled.</summary>
		static CinemachineVirtualCamera PickLive()
		{
			CinemachineVirtualCamera best = null;
			foreach (CinemachineVirtualCamera v in CinemachineVirtualCamera.sActive)
				if (best == null || v.Priority > best.Priority || v.Priority == best.Priority && v._EnabledSeq > best._EnabledSeq) best = v;
			return best;
		}

		void LateUpdate()
		{
			CinemachineVirtualCamera live = PickLive();
			if (live == null) return;
			transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
			if (_Camera == null) _Camera = GetComponent<Camera>();
			if (_Camera != null) _Camera.fieldOfView = live.m_Lens.FieldOfView;
		}
	}
}
