using UnityEngine;

/// <summary>
/// Hops around its spawn point using physics impulses and barks only while its grime object is
/// active.
/// </summary>
public class pcFrogGrime : pcLevelMonoBehavior
{
	//PUBLIC:
	public float	_HopInterval		= 2.0f;
	public float	_HopUpSpeed			= 2.0f;
	public float	_HopForwardSpeed	= 1.0f;
	public float	_WanderRange		= 10.0f;

	[Header ( "Sounds" )]
	public PC.CAudioClipList	_BarkSFX	= null;
	public ParticleSystem		_BarkVFX	= null;

	//PRIVATE:
	private Rigidbody	_myRB				= null;
	private float		_NextHopTimer		= 2.0f;
	private Vector3		_SpawnPos			= Vector3.zero;

	private pcGrime		_myGrime			= null;

	// Use this for initialization
	void Start ( )
	{
		_myRB			= GetComponent<Rigidbody>();

		//jump once at
		_NextHopTimer	= _HopInterval * Random.Range ( 0.8f, 1.2f );
		_SpawnPos		= transform.position;

		//check if grime
		_myGrime		= GetComponentInChildren<pcGrime>();
	}
	
	// Update is called once per frame
	public override void OnLevelUpdate ( )
	{
		base.OnLevelUpdate ();

		//checks if have to be grimy
		bool bIsGrimeAlive			= _myGrime ? _myGrime.gameObject.activeSelf == true : false;

		_NextHopTimer				-= Time.deltaTime;

		if ( _NextHopTimer <= 0.0f )
		{
			_NextHopTimer			= _HopInterval * Random.Range ( 0.8f, 1.2f );

			//determine jump direction
			Vector3 towardSpawn		= _SpawnPos - transform.position;
			// Flattened so height does not count toward the range check or the hop direction.
			towardSpawn.y			= 0.0f;

			//if too far away from spawn, head back
			Vector3 jumpForward;
			if ( towardSpawn.sqrMagnitude > _WanderRange * _WanderRange )
			{
				jumpForward			= towardSpawn.normalized;
			}
			//wander
			else
			{
				jumpForward			= Vector3.right * Random.Range ( -1.0f, 1.0f ) + Vector3.forward * Random.Range ( -1.0f, 1.0f );
				// Normalizing a near-zero random vector can give zero, and the facing set below
				// then has no direction.
				jumpForward.Normalize ();
			}

			//face right way
			transform.forward		= jumpForward;
			float randScale			= Random.Range ( 0.8f, 1.2f );
			// VelocityChange ignores mass; at a scale of 1.2 the hop is 2.4 up and 1.2 forward.
			_myRB.AddForce ( randScale * (Vector3.up * _HopUpSpeed + transform.forward * _HopForwardSpeed), ForceMode.VelocityChange );

			//sound
			if ( bIsGrimeAlive == true )
			{
				if ( _BarkSFX != null )
				{
					_BarkSFX.Play3D ( transform.position );
				}
				if ( _BarkVFX )
				{
					_BarkVFX.Play();
				}
			}
		}
	}
}
