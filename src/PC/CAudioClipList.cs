using System;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// An inspector list of clips; each play picks one at random. An empty list plays nothing.
	/// </summary>
	[Serializable]
	public class CAudioClipList
	{
		public AudioClip[] _Clips = new AudioClip[0];
		public float _Volume = 1f;
		public float _Pitch = 1f;

		public void Play()
		{
			AudioClip lClip = PickClip();
			if (lClip != null)
				pcSoundManager.PlaySFX(lClip, _Volume, _Pitch);
		}

		public void Play3D(Vector3 inPosition)
		{
			AudioClip lClip = PickClip();
			if (lClip != null)
				pcSoundManager.PlaySfx3D(lClip, inPosition, _Volume, _Pitch);
		}

		private AudioClip PickClip()
		{
			if (_Clips == null || _Clips.Length == 0)
				return null;
			return _Clips[UnityEngine.Random.Range(0, _Clips.Length)];
		}
	}
}
