/*
 * Plays this object's ParticleSystem while the player-tagged object or main camera is within
 * _Distance and stops it beyond, testing every _CheckEverNFrames updates from a random offset.
 * With the config flag off at Start the component disables itself and never tests.
 */
using UnityEngine;

public class pcOptimize_ProximityPlayingParticles : pcMonoBehaviour
{
	[System.Serializable]
	public enum EProximitySource
	{
		Player,
		Camera,
	}

	public float							_Distance						= 10.0f;
	public int								_CheckEverNFrames				= 5;
	public EProximitySource					_ProximitySource;


	public const string						cConfigKey						= "opt.proximityplayingparticles";
	public const bool cConfigDefault = false;

	private int								_CheckFrameTicker;
	private ParticleSystem					_myPS;
	private Transform						_SourceGO;


	private void Start()
	{
		if (!pcConfig.Instance.GetBool(cConfigKey, cConfigDefault))
		{
			this.enabled = false;
			return;
		}

		_myPS			= GetComponent<ParticleSystem>();

		if(_ProximitySource == EProximitySource.Player)
		{
			_SourceGO	= GameObject.FindGameObjectWithTag("Player").transform;
		}
		else
		{
			_SourceGO	= Camera.main.transform;
		}

		// Squared so the test can use sqrMagnitude; 10 becomes 100.
		_Distance *= _Distance;

		_CheckFrameTicker = Random.Range(0, _CheckEverNFrames - 1);
	}

	public override void pcUpdate()
	{
		_CheckFrameTicker++;
		if (_CheckFrameTicker >= _CheckEverNFrames)
		{
			_CheckFrameTicker = 0;

			bool											lPlay				= false;

			float lSqDist					= (transform.position - _SourceGO.position).sqrMagnitude;
			if (lSqDist <= _Distance)
			{
				lPlay = true;
			}
			
			// Play and Stop are called only on a change of state, so a running system is not
			// restarted at each check.
			if (!_myPS.isPlaying && lPlay)
			{
				_myPS.Play();
			}
			else if (_myPS.isPlaying && !lPlay)
			{
				_myPS.Stop();
			}
		}
	}
}
