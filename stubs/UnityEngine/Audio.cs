// Stand-in for UnityEngine (audio module): clips, sources that keep their playback position, the listener. Nothing is heard: there is no sound device.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public sealed class AudioClip : Object
	{
		[SerializeField] int m_Samples, m_Channels, m_Frequency;

		public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f;

		/// <summary>How a host makes a clip asset: its length is lengthSamples / frequency seconds.</summary>
		public static AudioClip Create(string inName, int inLengthSamples, int inChannels, int inFrequency, bool inStream)
			=> new AudioClip { name = inName, m_Samples = inLengthSamples, m_Channels = inChannels, m_Frequency = inFrequency };
	}

	#region AudioSource
	/// <summary>
	/// Playback is a position in the clip that advances in unscaled time at the pitch; without loop the source stops when
	/// it passes the clip's length. playOnAwake plays on every enable, and disabling stops, as in Unity.
	/// </summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] float m_Pitch = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_SpatialBlend;
		[SerializeField] float m_MinDistance = 1f;
		[SerializeField] float m_MaxDistance = 500f;
		[SerializeField] AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;

		bool _Playing, _Paused;
		float _Time;

		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set => m_Pitch = value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
		public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
		public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
		public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
		public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }

		/// <summary>Assigning another clip stops what was playing.</summary>
		public AudioClip clip
		{
			get => m_Clip;
			set
			{
				if (value != m_Clip) { _Playing = _Paused = false; _Time = 0f; }
				m_Clip = value;
			}
		}

		/// <summary>Playback position in seconds.</summary>
		public float time { get => _Time; set => _Time = value; }
		public bool isPlaying => _Playing && !_Paused;

		/// <summary>Starts the clip from the beginning (restarting it if playing); without a clip nothing plays.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (m_Clip == null) return;
			_Playing = true;
			_Paused = false;
			_Time = 0f;
		}
		public void Stop() { _Playing = _Paused = false; _Time = 0f; }
		public void Pause() { if (_Playing) _Paused = true; }
		public void UnPause() => _Paused = false;

		void Update()
		{
			if (!isPlaying) return;
			float len = m_Clip.length;
			_Time += Time.unscaledDeltaTime * m_Pitch;
			if (_Time < len) return;
			if (m_Loop && len > 0f) _Time %= len;
			else Stop();
		}

		void OnEnable() { if (m_PlayOnAwake) Play(); }
		void OnDisable() => Stop();
	}
	#endregion

	public class AudioListener : Behaviour
	{
		static float sVolume = 1f;
		/// <summary>The master volume of everything heard.</summary>
		public static float volume { get => sVolume; set => sVolume = value; }
		internal static void ResetState() { sVolume = 1f; }
	}
}

namespace UnityEngine.Audio
{
	// src only imports this namespace (no mixer is used); the anchor makes the namespace exist without adding a name to lookups.
	internal static class NamespaceAnchor { }
}
