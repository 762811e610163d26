/*
 * Hands tool that picks up, carries and throws physics objects. Releasing "Use Tool" alternates
 * between two actions: with nothing held it raycasts from the camera through the aim cursor and
 * tries to pick up the rigidbody hit; while holding something it throws it. While an object is
 * held, `OnToolUpdate` moves it toward `_CarryCenter` every frame, either by snapping its position
 * or by steering its velocity. `CarriedRB` is the one piece of state that links pickup, carry and
 * drop.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class pcPlayer_Tool_Hands : pcPlayer_Tool_Base
{
	[HeaderAttribute( "Pickup" )]
	public Transform _PickupCenter;
    public float _PickupRadius = 0.5f;
	public LayerMask _PickupLayerMask;
    public float _MaxPickupMass = 10f;

	[HeaderAttribute( "Carry" )]
	public Transform _CarryCenter;

	[Serializable]
	public enum ECarryMode
	{
		None,
		SetPosition,
		SetVelocity
	}
	public ECarryMode _CarryMode = ECarryMode.SetVelocity;

	[HeaderAttribute( "Carry SetVelocity Mode" )]
	public float _CarryVelocity = 5f;
	public bool _CarryVelocityDampening = true;
	public float _CarryVelocityDampeningRange = 0.25f;

	private float _NextThrowTimer;

	public Rigidbody CarriedRB { get; private set; }

	[HeaderAttribute( "Throw/Drop" )]
	public float _ThrowForwardSpeed = 3f;
	public float _ThrowUpSpeed = 1f;
	public float _ThrowDelay = 0.1f;

    [HeaderAttribute("Aim Cursor")]
    public Transform _AimCursor;

	[HeaderAttribute( "Juice" )]
	public PC.CAudioClipList _PickupSFX;
	public PC.CAudioClipList _ThrowSFX;

	/// <summary>
	/// Falls back to this object's transform, so later reads of the two centers never meet null.
	/// </summary>
	void Awake()
	{
		if( _PickupCenter == null )
			_PickupCenter = this.transform;

		if( _CarryCenter == null )
			_CarryCenter = this.transform;
	}

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();

		// An object deactivated elsewhere is forgotten before input is read, so the next release
		// tries a new pickup instead of throwing a disabled object.
		if( CarriedRB )
		{
			// Carried object deactivated - null it out
			if( !CarriedRB.gameObject.activeInHierarchy || !CarriedRB.gameObject.activeSelf )
			{
				CarriedRB = null;
			}
		}

        // Use Tool button released
		if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool") )
		{
			// The raycast may return null; `TryPickupObject` rejects that, so nothing happens.
			if( CarriedRB )
			{
				DropObject();
			}
			else
			{
                TryPickupObject( FindPickupableObjectRaycast() );
			}
		}

		if( CarriedRB )
		{
			if( _CarryMode == ECarryMode.SetPosition )
			{
				// Snaps every update. The body was made kinematic at pickup, so physics does not
				// move it between snaps.
				CarriedRB.transform.position = _CarryCenter.position;
			}
			else if( _CarryMode == ECarryMode.SetVelocity )
			{
				// Steers toward the carry center at full speed, slowing linearly inside the
				// dampening range. With `_CarryVelocity` 5, a range of 0.25 and a distance of 0.1,
				// speed is 5 * 0.4 = 2. Gravity was turned off at pickup, so this velocity alone
				// holds the object.
				Vector3 toPos = _CarryCenter.transform.position - CarriedRB.transform.position;

				float speed = _CarryVelocity;
				if( _CarryVelocityDampening )
				{
					float dist = toPos.magnitude;
					if( dist < _CarryVelocityDampeningRange )
					{
						speed *= Mathf.Clamp01( dist / _CarryVelocityDampeningRange );
					}
				}


				// At zero distance the normalized vector is zero, so the object comes to rest
				// exactly at the center.
				CarriedRB.velocity = toPos.normalized * speed;
			}
		}
	}

	/// <summary>
	/// A static buffer shared by all instances; the overlap query fills at most its 256 slots.
	/// </summary>
	private static Collider[] sColliders = new Collider[256];

    /// <summary>
    /// Collects rigidbodies within `_PickupRadius` of `_PickupCenter`, skipping bodies without a
    /// rigidbody, bodies already listed (one body can own several colliders) and bodies tagged
    /// Player. It returns the one closest to this transform by squared distance, or null if none
    /// qualify.
    /// </summary>
    private Rigidbody FindPickupableObject()
	{
		// Find all gameObjects hit
		List<Rigidbody> pickups = new List<Rigidbody>();
		{
			int count = Physics.OverlapSphereNonAlloc( _PickupCenter.position, _PickupRadius, sColliders, _PickupLayerMask );
			for( int i=0; i<count && i<sColliders.Length; ++i )
			{
                var rb = sColliders[i].attachedRigidbody;

				// Don't add rigidbodies we've already added
                if ( rb == null || pickups.Contains( rb ) || rb.CompareTag("Player") )
					continue;

				pickups.Add( rb );
			}
		}

		// Find the most suitable gameObject to pick up
		// Currently this picks the closest one
		Rigidbody closestRB = null;
		float closestDist = -1f;
		for( int i=0; i<pickups.Count; ++i )
		{
			float dist = (transform.position - pickups[i].transform.position).sqrMagnitude;
            if ( closestRB == null || dist < closestDist )
			{
				closestRB = pickups[i];
				closestDist = dist;
			}
		}

        return closestRB;
	}

    private Rigidbody FindPickupableObjectRaycast()
    {
        var camPos = Camera.main.transform.position;
        
        // The ray runs from the camera through the aim cursor, so the player picks whatever lies
        // under the cursor, up to 1000 units away and ignoring triggers.
        var camToHand = _AimCursor.position - camPos;
        
        Rigidbody closestRB = null;

        RaycastHit hit;
        if ( Physics.Raycast( camPos, camToHand, out hit, 1000f, _PickupLayerMask, QueryTriggerInteraction.Ignore ) )
        {
            // Null when the collider that was hit has no rigidbody.
            closestRB = hit.rigidbody;

            if(closestRB != null )Debug.Log( "hit rb" + closestRB.gameObject.name );
        }
        else
        {
            Debug.Log( "hit nothing" );
        }

        return closestRB;
    }


	public bool TryPickupObject( Rigidbody inRigidbody )
	{
        // Only one object can be carried at a time.
        if ( CarriedRB != null )
            return false;

		if ( inRigidbody && !inRigidbody.isKinematic ) // Selected gameObject had a rigidbody?
		{
			// A negative `_MaxPickupMass` removes the mass limit. With a limit of 10, a mass of 12
			// is rejected.
			if( _MaxPickupMass < 0 || inRigidbody.mass <= _MaxPickupMass ) // Check if the rigidbody is within carry weight range
			{
				CarriedRB = inRigidbody;

				Debug.Log("Player Picking Up: " + CarriedRB.name);

				// Position mode needs a kinematic body for the snapping; velocity mode only turns
				// gravity off.
				if( _CarryMode == ECarryMode.SetPosition )
				{
					CarriedRB.isKinematic = true;
				}
				else if( _CarryMode == ECarryMode.SetVelocity )
				{
					CarriedRB.useGravity = false;
				}

				// The two messages are sent in this order; objects without a receiver ignore them.
				CarriedRB.gameObject.SendMessage("MsgAboutToBePlayerPickedUp", gameObject, SendMessageOptions.DontRequireReceiver);
				CarriedRB.gameObject.SendMessage("MsgPlayerPickedUp", gameObject, SendMessageOptions.DontRequireReceiver);

				// Set gameObject layer so it doesn't get hit with the cleaning blobs, and doesn't push the player around
				foreach( Collider col in CarriedRB.gameObject.GetComponentsInChildren<Collider>() )
				{
					// Every child collider's object is moved to the layer, not only the root
					// object.
					col.gameObject.layer = 6;
				}
				
				_PickupSFX.Play();

                return true;
			}
		}

        return false;
	}


	private void DropObject()
	{
		// Throws along the camera's forward plus this transform's up, with a random spin. With the
		// defaults that is 3 * forward + 1 * up. Afterwards both kinematic and gravity are reset,
		// whichever carry mode was used.
		CarriedRB.angularVelocity = UnityEngine.Random.insideUnitSphere;
		CarriedRB.velocity = GetLookForward() * _ThrowForwardSpeed + this.transform.up * _ThrowUpSpeed;
		_ThrowSFX.Play();

		// Restore gameObject layer
		foreach( Collider col in CarriedRB.gameObject.GetComponentsInChildren<Collider>() )
		{
			col.gameObject.layer = 0;
		}

		CarriedRB.isKinematic = false;
		CarriedRB.useGravity = true;

		CarriedRB.gameObject.SendMessage("MsgPlayerDropped", SendMessageOptions.DontRequireReceiver);
		// Cleared last because every step above still uses it.
		CarriedRB = null;
	}
}
