// Stand-in for UnityEngine.Playables and UnityEngine.Timeline (director module): a director that runs an asset's time line; nothing is evaluated.
namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing }
	public enum DirectorWrapMode { Hold, Loop, None }

	public abstract class PlayableAsset : ScriptableObject
	{
		public virtual double duration => 0d;
	}

	/// <summary>
	/// While playing, time advances by Time.deltaTime each Update; at the asset's duration it holds (still playing),
	/// loops, or stops, per extrapolationMode. With no asset nothing plays. playOnAwake plays on enable; disabling stops.
	/// </summary>
	public class PlayableDirector : Behaviour
	{
		[SerializeField] PlayableAsset m_PlayableAsset;
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;

		PlayState _State = PlayState.Paused;
		bool _HasGraph;
		double _Time;

		public PlayableAsset playableAsset { get => m_PlayableAsset; set => m_PlayableAsset = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
		public DirectorWrapMode extrapolationMode { get => m_WrapMode; set => m_WrapMode = value; }
		public PlayState state => _State;
		internal double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0d;

		/// <summary>Starts from 0 after a stop, or continues from the current time after a pause.</summary>
		public void Play()
		{
			if (m_PlayableAsset == null) return;
			if (!_HasGraph) { _HasGraph = true; _Time = 0d; }
			_State = PlayState.Playing;
		}
		public void Pause() { if (_HasGraph) _State = PlayState.Paused; }
		public void Resume() { if (_HasGraph) _State = PlayState.Playing; }
		public void Stop()
		{
			_HasGraph = false;
			_State = PlayState.Paused;
			_Time = 0d;
		}

		void Update()
		{
			if (_State != PlayState.Playing) return;
			_Time += Time.deltaTime;
			double d = duration;
			if (_Time < d) return;
			switch (m_WrapMode)
			{
				case DirectorWrapMode.Hold: _Time = d; break;
				case DirectorWrapMode.Loop: _Time = d > 0d ? _Time % d : 0d; break;
				default: Stop(); break;
			}
		}

		void OnEnable() { if (m_PlayOnAwake) Play(); }
		void OnDisable() => Stop();
	}
}

namespace UnityEngine.Timeline
{
	/// <summary>A timeline of fixed length; it holds no tracks here.</summary>
	public class TimelineAsset : Playables.PlayableAsset
	{
		[SerializeField] double m_FixedDuration;
		public double fixedDuration { get => m_FixedDuration; set => m_FixedDuration = value; }
		public override double duration => m_FixedDuration;
	}
}
