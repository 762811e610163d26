/*
 * Cleaning projectile spawned by the sprayer. Each frame it can cast a short ray downward and pop
 * on any uncleaned sprayable below it. On trigger contact it notifies sprayables, cats, zombies or
 * other objects, then pops. It returns to its pool, or is destroyed if it has none, once it pops
 * or its lifetime runs out.
 */
using UnityEngine;

public class pcPlayer_Tool_Sprayer_Blob : MonoBehaviour
{
    public float _LifeTime = 5f;
	private float _DeathTimer;
	private PC.CGameObjectStaticPool _myPool;

	public GameObject _myPopVFX;
	public PC.CAudioClipList _PopSFX;

	[HeaderAttribute( "Extra check for sprayables below us (for better QoL)" )]
	public bool _CheckBelow = true;
	public float _CheckBelowRange = 0.3f;
	public LayerMask _CheckBelowMask;

	public void MsgObjectPoolInitialized( PC.CGameObjectStaticPool inPool ) 
	{
		// Without this pool reference, `DestroyOrReturnToPool` destroys the blob instead of
		// returning it.
		_myPool = inPool;
	}

	void OnEnable()
	{
		// Reset on every enable because pooled blobs are reused.
		_DeathTimer = 0f;
	
		// `PopBlob` detaches the pop effect, so it is hidden again here each time the blob is
		// reused.
		_myPopVFX.gameObject.SetActive( false );
	}

	void OnDisable()
	{
	}

	public void Update()
	{
		if( _CheckBelow )
		{
			RaycastHit hit;
			if( Physics.Raycast( new Ray( transform.position, Vector3.down ), out hit, _CheckBelowRange, _CheckBelowMask, QueryTriggerInteraction.Ignore ) )
			{
				pcSprayable sprayable = hit.collider.gameObject.GetComponent<pcSprayable>();
				// Searches parent objects only when the hit collider's own object lacks the
				// component.
				if( sprayable == null && hit.collider.transform.parent != null )
				{
					sprayable = hit.collider.gameObject.GetComponentInParent<pcSprayable>();
				} 
				
				// Sprayables that are already cleaned are ignored and the blob keeps flying.
				if( sprayable && !sprayable.IsCleaned )
				{
					sprayable.OnHitByCleaningBlob(this);
					PopBlob();
				}
			}
		}

		// The blob is removed `_LifeTime` seconds after being enabled, 5 s by default.
		_DeathTimer += Time.deltaTime;
		if(_DeathTimer >= _LifeTime)
		{
			DestroyOrReturnToPool();
		}
	}

	public void OnTriggerEnter( Collider other )
	{
		// Resolves to the rigidbody's object, so every collider of a compound body is handled as
		// that one object.
		GameObject colObject = other.attachedRigidbody ? other.attachedRigidbody.gameObject : other.gameObject;

		// Blobs pass through other triggers and the player without popping.
		if( other.isTrigger || colObject.CompareTag("Player") )
			return;
		
		pcSprayable sprayable = colObject.GetComponent<pcSprayable>();
		if( sprayable != null )
		{
			sprayable.OnHitByCleaningBlob(this);
		}
		else
		{
			// Objects that are not sprayable get a generic message with this blob as the argument.
			colObject.SendMessage( "MsgHitBySprayBlob", this, SendMessageOptions.DontRequireReceiver );
		}

		pcCat_Behavior cat = colObject.GetComponent<pcCat_Behavior>();
		if( cat != null )
		{
			cat.OnHitByCleaningBlob();
		}

		pcZombie zombie = colObject.GetComponent<pcZombie>();
		if( zombie )
		{
			zombie.OnHitByCleaningBlob();
		}

		// Any other contact that passes the check above pops the blob.
		PopBlob();
    }

	private void PopBlob()
	{
		if( _myPopVFX )
		{
			// Unparented so the effect stays visible after the blob itself is deactivated.
			_myPopVFX.transform.SetParent(null);
			_myPopVFX.transform.position = transform.position;
			_myPopVFX.gameObject.SetActive( true );
		}
		
		_PopSFX.Play3D(transform.position);

		DestroyOrReturnToPool();
	}

	public void DestroyOrReturnToPool()
	{
		if( _myPool )
		{
			_myPool.ReturnToPoolAndDeactivate( this.gameObject );
		}
		else
		{
			Object.Destroy( this.gameObject );
		}
	}
}
