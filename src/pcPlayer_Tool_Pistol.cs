/*
 * Hitscan pistol. Releasing "Action" while no cooldown is running fires a ray straight out of the
 * camera, sends `MsgHitByBullet` to whatever it hits, pushes non-kinematic rigidbodies along the
 * view direction, and moves one shared hit effect to the impact point.
 */
using UnityEngine;
using Rewired;

public class pcPlayer_Tool_Pistol : pcPlayer_Tool_Base
{
	public float _ShootInterval = 0.2f;
	private float _NextShootTimer;

	public float _MaxDistance = 1000f;

	[HeaderAttribute( "On hit" )]
	public float _ImpactForce = 10f;
	public ForceMode _ImpactForceMode = ForceMode.Impulse;

	[HeaderAttribute( "Juice" )]
	public PC.CAudioClipList _ShootSFX;
	public ParticleSystem _HitVFX;

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();

		// While the timer is positive, releases are ignored rather than queued. An interval of 0.2
		// s blocks about 12 frames at 60 fps.
		if( _NextShootTimer > 0f )
		{
			_NextShootTimer -= Time.deltaTime;
		}
		else if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Action") )
		{
            Shoot();
            _NextShootTimer = _ShootInterval;
		}
	}

	private void Shoot()
	{
		_ShootSFX.Play();

		RaycastHit hitInfo;
		if( Physics.Raycast( new Ray( Camera.main.transform.position, Camera.main.transform.forward ), out hitInfo, _MaxDistance ) )
		{
			// Without a rigidbody the message goes to the hit collider's object, so static surfaces
			// still report a hit without a missing-reference error.
			GameObject hitObject = hitInfo.rigidbody ? hitInfo.rigidbody.gameObject : hitInfo.collider.gameObject;

			Debug.Log( "Pistol bullet hit: " + hitObject.gameObject.name );
			hitObject.SendMessage( "MsgHitByBullet", SendMessageOptions.DontRequireReceiver );

			// Kinematic bodies still get the message but receive no force.
			if( hitInfo.rigidbody != null && !hitInfo.rigidbody.isKinematic )
				hitInfo.rigidbody.AddForce(_ImpactForce * Camera.main.transform.forward, _ImpactForceMode);

			if( _HitVFX )
			{
				// One particle system is reused and moved to each new hit point.
				_HitVFX.transform.position = hitInfo.point;
				_HitVFX.Play();
			}
		}
	}
}
