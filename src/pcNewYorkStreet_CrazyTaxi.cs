/*
 * Drives a car between two points at random intervals and plays its engine and horn sounds.
 * OnLevelUpdate advances the interval clock only while no run is in progress. Once the clock
 * passes the current random interval, FixedUpdate starts a run: it shows one car variant, rearms
 * the hit box, starts the engine and horn sounds, and then each physics step moves the car by
 * interpolation over _TravelTime. Ending a run hides the car and draws a new interval.
 */
using PC.CleaningUp;
using System.Collections;
using UnityEngine;

public class pcNewYorkStreet_CrazyTaxi : pcLevelMonoBehavior
{
	public float _TravelTime = 5.0f;
	public Rigidbody _Car;
	public pcNewYorkStreet_CrazyTaxiHitBox _CarHitBox;

	public Transform[] _CarVariants;

	public Vector2 _ZoomIntervalRange = new Vector2(7.0f, 20.0f);
	/// <summary>
	/// Drawn from _ZoomIntervalRange in Start and again after every run.
	/// </summary>
	private float _ZoomInterval = 10.0f;

	private pcPlayer _Player;
	public Transform _StartPosition;
	public Transform _EndPosition;

	private float _TravelClock;
	private bool _Zooming;
	private float _ZoomIntervalClock;
	private float _FadeOutTime = 1.0f;

	public PC.CAudioClipList _BeepNoiseSFX;
	public pcAudioSourceController _EngineAudioSource;

	private bool _Fading = false;

	private void Start()
	{
		_Player = FindObjectOfType<pcPlayer>();
		// Cached so ZoomThrough can start the engine fade early enough for it to end as the car
		// arrives.
		_FadeOutTime = _EngineAudioSource._FadeOutDuration;
		_Car.gameObject.SetActive(false);
		_ZoomInterval = Random.Range(_ZoomIntervalRange.x, _ZoomIntervalRange.y);
		
		for (var i = 0; i < _CarVariants.Length; i++)
		{
			_CarVariants[i].gameObject.SetActive(false);
		}
	}



	private void FixedUpdate()
	{
		if (_ZoomIntervalClock > _ZoomInterval)
		{
			StartZoomThrough();
		}

		if (_Zooming)
		{
			ZoomThrough();
		}

	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();
		if (!_Zooming)
		{
			_ZoomIntervalClock += Time.deltaTime;
		}
	}

	private void ZoomThrough()
	{
		_TravelClock += Time.deltaTime;

		// Example: with _TravelTime 5 and a 1 s fade, the fade starts once the clock passes 4 s;
		// _Fading limits it to one call per run.
		if (_TravelTime - _TravelClock < _FadeOutTime && !_Fading)
		{
			Debug.Log("fade out ");
			_Fading = true;
			_EngineAudioSource.FadeOut();
		}

		var alpha = _TravelClock / _TravelTime;
		// alpha can pass 1 on the last step, but Vector3.Lerp clamps it, so the car stops exactly
		// at the end point.
		var position = Vector3.Lerp(_StartPosition.position, _EndPosition.position, _TravelClock / _TravelTime);
		_Car.MovePosition(position);


		if (alpha >= 1.0f)
		{
			EndZoomThrough();
		}
	}

	private void EndZoomThrough()
	{
		_Zooming = false;
		_TravelClock = 0.0f;
		_ZoomInterval = Random.Range(_ZoomIntervalRange.x, _ZoomIntervalRange.y);
		_Car.gameObject.SetActive(false);
	}

	private void StartZoomThrough()
	{
		// The int overload of Random.Range excludes the upper bound, so every index from 0 to
		// Length-1 can be picked.
		var variantIndex = Random.Range(0, _CarVariants.Length);

		for (var i = 0; i < _CarVariants.Length; i++)
		{
			if (i == variantIndex)
			{
				_CarVariants[i].gameObject.SetActive(true);
			}
			else
			{
				_CarVariants[i].gameObject.SetActive(false);
			}
		}

		_Fading = false;

		_EngineAudioSource.PlayAndFadeInFromZero();
		StartCoroutine(PlayBeepNoise());

		_CarHitBox.ResetHit();
		// Resetting the interval clock here means the check in FixedUpdate starts only one run.
		_ZoomIntervalClock = 0.0f;
		_TravelClock = 0.0f;
		_Zooming = true;
		_Car.gameObject.SetActive(true);
	}


	private IEnumerator PlayBeepNoise()
	{
		// The horn is placed 2 units from the player on the level direction toward the start
		// point, and plays twice with one shared random pitch and a short random gap.
		var direction = _StartPosition.position - _Player.transform.position;
		direction.y = 0;
		direction = direction.normalized;

		var playPosition = _Player.transform.position + direction * 2f;

		var delay = Random.Range(0.1f, 0.3f);
		var pitch = Random.Range(0.9f, 1.1f);
		_BeepNoiseSFX._Pitch = pitch;
		_BeepNoiseSFX.Play3D(playPosition);

		yield return new WaitForSeconds(delay);

		_BeepNoiseSFX.Play3D(playPosition);
	}
}
