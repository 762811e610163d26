// Stand-in for UnityEngine (particle system module): ParticleSystem with its main module, ParticleSystemRenderer.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Nothing is drawn, but the system runs a plain simulation: while emitting it spawns particles at its emission
	/// rate (up to its maximum), each living startLifetime seconds. A non-looping system stops emitting after its
	/// duration; the system is playing until it has stopped emitting and its last particle died. It plays on
	/// activation when playOnAwake is set. Unlike Unity's (a Component) it is a Behaviour, so the engine runs its Update.
	/// </summary>
	public sealed class ParticleSystem : Behaviour
	{
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] bool m_Looping = true;
		[SerializeField] float m_Duration = 5f;
		[SerializeField] float m_StartLifetime = 5f;
		[SerializeField] float m_RateOverTime = 10f;
		[SerializeField] int m_MaxParticles = 1000;
		bool _Playing, _Emitting;
		float _Time, _ToEmit;
		readonly List<float> _Ages = new List<float>();

		#region Main module
		public MainModule main => new MainModule(this);

		/// <summary>A view on the system's settings: setting a property on a copy changes the system, as in Unity.</summary>
		public struct MainModule
		{
			readonly ParticleSystem _System;
			internal MainModule(ParticleSystem inSystem) { _System = inSystem; }
			public bool playOnAwake { get => _System.m_PlayOnAwake; set => _System.m_PlayOnAwake = value; }
			public bool loop { get => _System.m_Looping; set => _System.m_Looping = value; }
			public float duration { get => _System.m_Duration; set => _System.m_Duration = value; }
			public float startLifetime { get => _System.m_StartLifetime; set => _System.m_StartLifetime = value; }
		}
		#endregion

		#region Playback
		public bool isPlaying => _Playing;
		public bool isEmitting => _Playing && _Emitting;
		public bool isStopped => !_Playing;

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			if (!_Playing || !_Emitting) { _Time = 0f; _ToEmit = 0f; }
			_Playing = _Emitting = true;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
		}

		/// <summary>Stops emitting; the particles alive live out their lifetime.</summary>
		public void Stop() => Stop(true);
		public void Stop(bool withChildren)
		{
			_Emitting = false;
			if (_Ages.Count == 0) _Playing = false;
			if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
		}

		IEnumerable<ParticleSystem> Children()
		{
			foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this) yield return c;
		}
		#endregion

		#region Simulation
		void OnEnable() { if (m_PlayOnAwake) Play(false); }

		void Update()
		{
			if (!_Playing) return;
			float dt = Time.deltaTime;
			for (int i = _Ages.Count - 1; i >= 0; i--)
			{
				_Ages[i] += dt;
				if (_Ages[i] >= m_StartLifetime) _Ages.RemoveAt(i);
			}
			if (_Emitting)
			{
				float step = dt;
				if (!m_Looping && _Time + step >= m_Duration) { step = Mathf.Max(0f, m_Duration - _Time); _Emitting = false; }
				_Time += step;
				if (m_Looping && m_Duration > 0f) _Time %= m_Duration;
				_ToEmit += m_RateOverTime * step;
				while (_ToEmit >= 1f) { _ToEmit -= 1f; if (_Ages.Count < m_MaxParticles) _Ages.Add(0f); }
			}
			if (!_Emitting && _Ages.Count == 0) _Playing = false;
		}
		#endregion
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
