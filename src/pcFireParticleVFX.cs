/*
 * Drives one fire effect: a particle system plus an optional child light. AttachTo sizes and
 * places it on a burning pcFlammable and parents it there. Each pcUpdate stops the particles once
 * the flammable stops burning and ramps the light toward its original intensity or down to zero.
 * Disabling it hides both parts and leaves the light dark for the next use.
 */
using UnityEngine;

public class pcFireParticleVFX : pcMonoBehaviour
{
	protected ParticleSystem _myFireVFX = null;
	protected Light _myFireLight = null;
	/// <summary>
	/// The light's authored intensity, recorded in Awake; it is both the ramp target and the ramp
	/// speed per second.
	/// </summary>
	protected float _myFireLightIntensity = 1.0f;

	private pcFlammable _myFlammable = null;
	private Vector3 _BaseScale = Vector3.one;

	public bool IsInflamed
	{
		get
		{
			return _myFlammable && _myFlammable.IsInflamed;
		}
	}

	//----------------------------------------------------------
	private void Awake()
	{
		_BaseScale = this.transform.localScale;
		_myFireVFX = this.GetComponent<ParticleSystem>();

		// if we've got a light, grab it and disable
		_myFireLight = this.GetComponentInChildren<Light>();
		if ( _myFireLight )
		{
			_myFireLightIntensity = _myFireLight.intensity;
			// The light starts dark and pcUpdate brings it up while burning.
			_myFireLight.intensity = 0.0f;

			if ( !_myFireLight.enabled )
			{
				// A light whose component is switched off is dropped, so it is never ramped or
				// toggled.
				_myFireLight = null;
			}
		}
	}

	//----------------------------------------------------------
	public void AttachTo( pcFlammable inFlammable )
	{
		_myFlammable = inFlammable;

		// get fire scale
		float lNew = pcFireSystem.Instance._FireParticlesScale * inFlammable._FireParticleScaleMul;

		// try to get a collider bounds
		Collider lCollider = inFlammable.GetComponent<Collider>();
		if ( lCollider )
		{
			// use the largest length to determine scale mul
			float lLen = lCollider.bounds.extents.x;
			// Uses the larger of the horizontal extents x and z; height is ignored.
			if ( lCollider.bounds.extents.z > lLen )
			{
				lLen = lCollider.bounds.extents.z;
			}

			if ( inFlammable._CustomFireParticleScale )
			{
				lLen = inFlammable._CustomFireParticleScaleVal;
			}

			// apply scale
			transform.localScale = new Vector3( _BaseScale.x * lLen, _BaseScale.y * lLen, _BaseScale.z * lLen ) * lNew;

			// set position
			if ( inFlammable._DebugLog )
			{
				Debug.Log( "Fire [" + inFlammable.gameObject.name + "] Got collider: " + lCollider.GetType() );
				Debug.Log( "> Multiplying fire size by " + lLen + " with extents: " + lCollider.bounds.extents );
			}

			transform.position = lCollider.bounds.center;
		}
		else
		{
			transform.localScale = _BaseScale * lNew;
			transform.position = inFlammable.transform.position;
		}

		// if there's a designated center gameobject, set it's position
		if ( inFlammable._FireParticleCenter )
		{
			// A designated centre transform overrides the collider or transform position chosen
			// above.
			transform.position = inFlammable._FireParticleCenter.position;
		}

		// set parent to flammable's transform
		transform.SetParent( inFlammable.transform );

		if ( _myFireVFX )
		{
			_myFireVFX.gameObject.SetActive( true );
			_myFireVFX.Play( true );
		}

		if ( _myFireLight )
		{
			_myFireLight.gameObject.SetActive( true );
		}
	}

	//----------------------------------------------------------
	public override void pcUpdate()
	{
		if ( _myFlammable && !_myFlammable.IsInflamed )
		{
			_myFireVFX.Stop();
		}

		// update the fire light
		if ( _myFireLight )
		{
			// Example: intensity 2 ramps from 0 to 2 in one second; with no flammable attached
			// IsInflamed is false, so the light fades out.
			_myFireLight.intensity += ( ( IsInflamed ) ? 1 : -1 ) * Time.deltaTime * _myFireLightIntensity;
			_myFireLight.intensity = Mathf.Clamp( _myFireLight.intensity, 0.0f, _myFireLightIntensity );
		}
	}

	//----------------------------------------------------------
	public override void OnDisable()
	{
		base.OnDisable();

		if ( _myFireVFX )
		{
			_myFireVFX.gameObject.SetActive( false );
		}

		if ( _myFireLight )
		{
			_myFireLight.gameObject.SetActive( false );
			// Reset to zero so the next AttachTo ramps up from dark.
			_myFireLight.intensity = 0.0f;
		}
	}
}
