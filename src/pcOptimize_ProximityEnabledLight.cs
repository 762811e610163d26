/*
 * Turns this object's Light on within _Distance of the player-tagged object or main camera and off
 * beyond it, testing every _CheckEverNFrames updates. With the config flag off at Start the
 * component disables itself.
 */
using UnityEngine;

public class pcOptimize_ProximityEnabledLight : pcMonoBehaviour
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


	public const string						cConfigKey						= "opt.proximityenabledlights";
	public const bool cConfigDefault = false;

	private int								_CheckFrameTicker;
	private Light							_myLight;
	private Transform						_SourceGO;


	private void Start()
	{
		if (!pcConfig.Instance.GetBool(cConfigKey, cConfigDefault))
		{
			this.enabled = false;
			return;
		}

		_myLight			= GetComponent<Light>();

		if (_ProximitySource == EProximitySource.Player)
		{
			_SourceGO		= GameObject.FindGameObjectWithTag("Player").transform;
		}
		else
		{
			_SourceGO		= Camera.main.transform;
		}

		// Squared once so the test can use sqrMagnitude: 10 becomes 100, and a light 8 units away
		// (64) stays on.
		_Distance *= _Distance;

		// Integer Random.Range excludes the upper bound, so with 5 the ticker starts at 0 to 3,
		// spreading checks across frames.
		_CheckFrameTicker = Random.Range(0, _CheckEverNFrames - 1);
	}
	
	public override void pcUpdate()
	{
		_CheckFrameTicker++;
		if (_CheckFrameTicker >= _CheckEverNFrames)
		{
			_CheckFrameTicker = 0;

			float lSqDist					= (transform.position - _SourceGO.position).sqrMagnitude;

			_myLight.enabled				= (lSqDist <= _Distance);
		}
	}
}
