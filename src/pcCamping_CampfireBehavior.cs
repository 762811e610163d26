/*
 * Puts a campfire out after it has been hit by enough water blobs. Each hit lowers a counter,
 * which starts at the sprayable's blob threshold. When the counter reaches zero, a coroutine plays
 * the extinguish sound and effect, stops the flame particles, optionally disables a collider and
 * fades the light to zero over one second.
 */
using System.Collections;
using PC;
using UnityEngine;

public class pcCamping_CampfireBehavior : pcSprayable
{
	public Light _Light;

	public ParticleSystem[] _ParticleSystems;

	public CAudioClipList _ExtinguishSFX;

	public ParticleSystem _ExtinguishVFX;

	public Collider _ExtinguishDisableCollider;

	private bool _HitByWater;

	private Vector3 _BasePos;

	private int _Health = 1;

	private float _CurrentShakeTimer;

	private float _CurrentShakePositionChangeTimer;

	private float _LightIntensity = 1f;

	private void Start()
	{
		_LightIntensity = _Light.intensity;
		_BasePos = transform.position;
		_Health = _BlobsNeededToClean;
	}

	public override void OnHitByCleaningBlob(pcPlayer_Tool_Sprayer_Blob inBlob)
	{
		base.OnHitByCleaningBlob(inBlob);
		_Health--;
		// _HitByWater is set as soon as the coroutine starts, so hits after the counter passes
		// zero never start a second fade.
		if (!_HitByWater && _Health <= 0)
		{
			base.StartCoroutine(this.PutOutFireRoutine());
		}
	}

	private IEnumerator PutOutFireRoutine()
	{
		_HitByWater = true;
		float clock = 0f;
		_ExtinguishSFX.Play3D(transform.position);
		_ExtinguishVFX.Play();
		for (int i = 0; i < _ParticleSystems.Length; i++)
		{
			_ParticleSystems[i].Stop();
		}
		if (_ExtinguishDisableCollider)
		{
			_ExtinguishDisableCollider.enabled = false;
		}
		while (clock < 1f)
		{
			clock += Time.deltaTime;
			_Light.intensity = Mathf.Lerp(_LightIntensity, 0f, clock);
			yield return null;
		}
		yield break;
	}
}
