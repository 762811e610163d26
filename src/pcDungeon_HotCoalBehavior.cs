/*
 * Runs a hot coal that resets gravity, scale, layer and timers each time it is enabled. Every
 * frame, its emission colour pulses between two HDR colours along an eased ping-pong. After six
 * seconds it moves to layer 14 and shrinks to nothing over half a second. It then zeroes its
 * velocities, clears its active flag and deactivates itself.
 */
using UnityEngine;

public class pcDungeon_HotCoalBehavior : MonoBehaviour
{
	[ColorUsage(true, true)]
	public Color _MinEmissive;

	[ColorUsage(true, true)]
	public Color _MaxEmissive;

	private float _FadeTime = 1f;

	private float _Clock;

	private float _Lifetime = 6f;

	private float _LifetimeClock;

	public AnimationCurve _EaseCurve;

	public MeshRenderer _MeshRenderer;

	private bool _Shrinking;

	private float _ShrinkClock;

	private Rigidbody _myRigidbody;

	private int _DefaultLayer;

	private bool _Active;

	public pcDungeon_TorchBehavior _myTorch;

	public bool IsActive
	{
		get
		{
			return _Active;
		}
		set
		{
			_Active = value;
		}
	}

	private void Awake()
	{
		_myRigidbody = base.GetComponent<Rigidbody>();
		_DefaultLayer = gameObject.layer;
	}

	private void OnDisable()
	{
		_Active = false;
	}

	private void Update()
	{
		FadeColor();
		TrackLifetime();
	}

	private void TrackLifetime()
	{
		_LifetimeClock += Time.deltaTime;
		if (_LifetimeClock > _Lifetime)
		{
			ShrinkAndGoAway();
		}
		if (_Shrinking)
		{
			UpdateShrink();
		}
	}

	private void OnEnable()
	{
		_myRigidbody.useGravity = true;
		_LifetimeClock = 0f;
		_ShrinkClock = 0f;
		_Shrinking = false;
		gameObject.layer = _DefaultLayer;
		transform.localScale = Vector3.one;
		_Active = true;
	}

	private void FadeColor()
	{
		// PingPong over one unit with _FadeTime 1 gives a two-second cycle: 0 at t=0, 1 at t=1,
		// and back to 0 at t=2.
		_Clock = Mathf.PingPong(Time.time * _FadeTime, 1f);
		Color color = Color.Lerp(_MinEmissive, _MaxEmissive, _EaseCurve.Evaluate(_Clock));
		_MeshRenderer.material.SetColor("_EmissionColor", color);
	}

	public void ShrinkAndGoAway()
	{
		if (_Shrinking)
		{
			return;
		}
		_Shrinking = true;
		gameObject.layer = 14;
	}

	private void UpdateShrink()
	{
		// Doubling deltaTime makes the shrink last 0.5 s. ShrinkAndGoAway can also be called from
		// outside before the lifetime ends, and its guard ignores repeat calls.
		_ShrinkClock += Time.deltaTime * 2f;
		Vector3 localScale = Vector3.Lerp(Vector3.one, Vector3.zero, _ShrinkClock);
		transform.localScale = localScale;
		if (_ShrinkClock >= 1f)
		{
			_myRigidbody.velocity = Vector3.zero;
			_myRigidbody.angularVelocity = Vector3.zero;
			_Active = false;
			gameObject.SetActive(false);
		}
	}
}
