using UnityEngine;

/// <summary>
/// Dirty creature that wanders around its spawn point, runs from the player while dirty, and barks
/// on a timer with a scared or regular clip.
/// </summary>
public class pcMoppyCow : pcLevelMonoBehavior
{
	//PUBLIC:
	[Header ( "Movement" )]
	public bool		_ShouldWander						= true;
	public float	_WanderRange						= 15.0f;
					//when moving to an area far away
	public float	_MoveTimeout						= 8.0f;

	[Header ( "Fear" )]
	public bool		_CanFear							= false;
	public float	_FearPlayerDistance					= 4.0f;
	public float	_FearPlayerUsingToolDistance		= 15.0f;
	public float	_RunAwayDistanceIncrement			= 3.0f;

	[Header ( "Barks" )]
	public PC.CAudioClipList	_RegularBark				= null;
	public ParticleSystem		_RegularBarkVFX				= null;
	public PC.CAudioClipList	_ScaredBark					= null;
	public ParticleSystem		_ScaredBarkVFX				= null;
	public bool					_StopBarksAfterCleaned		= true;
	public float				_RegularBarkInterval		= 8.0f;
	public float				_ScaredBarkInterval			= 3.0f;

	//PRIVATE:
	//timing for barks
	private float			_NextBarkTimer				= 0.0f;

	//player things
	private GameObject				_PlayerGO						= null;
	private pcPlayer_ToolManager	_PlayerToolManager				= null;

	//original spawnpos
	private Vector3				_SpawnPos						= Vector3.zero;

	//my walking component
	private pcCreatureWalker	_myCreatureWalker				= null;
	private Animator			_myAnimator						= null;

	//my cleaning moppable objects
	private pcMoppable[]		_myMoppables					= null;

	//PROPERTIES:
	public bool IsScared { get; private set; }

	// Use this for initialization
	void Start ( )
	{
		//set first bark time
		_NextBarkTimer				= _RegularBarkInterval * Random.Range ( 0.8f, 1.2f );

		//store player references
		_PlayerGO					= GameObject.FindGameObjectWithTag ( "Player" );
		// The tagged player object must exist when this starts, or this and every later player
		// access throws.
		_PlayerToolManager			= _PlayerGO.GetComponentInChildren<pcPlayer_ToolManager> ();

		//square distances for fear checks
		_FearPlayerDistance			*= _FearPlayerDistance;
		_FearPlayerUsingToolDistance *= _FearPlayerUsingToolDistance;

		//store spawn pos
		_SpawnPos					= transform.position;

		//cache my stuff
		_myCreatureWalker			= GetComponent<pcCreatureWalker>();
		_myAnimator					= GetComponentInChildren<Animator>();
		_myMoppables				= GetComponentsInChildren<pcMoppable>();
	}

	//-------------------------------------------------------------------------
	bool AreAllMoppableClean()
	{
		for ( int i = 0; i < _myMoppables.Length; i++ )
		{
			// Destroyed or missing entries are skipped, so they count as clean.
			if ( _myMoppables[i] && _myMoppables[i].IsCleaned == false )
				return false;
		}

		// With no moppables at all this returns true, so the creature counts as cleaned from the
		// start.
		return true;
	}

	// Update is called once per frame
	public override void OnLevelUpdate ( )
	{
		base.OnLevelUpdate();

		//check if object is cleaned
		bool isCleaned				= (pcMopSystem.Instance && pcMopSystem.Instance.IsCleanedFully) || AreAllMoppableClean();

		//check my fear state
		bool bShouldBeScared		= false;
		bool isPlayerUsingTool		= _PlayerToolManager && _PlayerToolManager.ActiveTool && _PlayerToolManager.ActiveTool.IsBeingUsed;
		float playerSqDistance		= (_PlayerGO.transform.position - transform.position).sqrMagnitude;

		//if no longer dirty
		if ( isCleaned )
		{
			bShouldBeScared			= false;
		}
		else if ( _CanFear )
		{
			// Tool use widens the fear radius, e.g. 15 squared is 225 against 16 when idle.
			if ( (isPlayerUsingTool && playerSqDistance < _FearPlayerUsingToolDistance) ||
				(isPlayerUsingTool == false && playerSqDistance < _FearPlayerDistance) )
			{
				bShouldBeScared		= true;
			}

			//check for start scared
			if ( IsScared == false && bShouldBeScared )
			{
				// Fires only on the frame fear begins, since IsScared still holds last frame's
				// value here.
				OnBecameScared ();
			}

			//if ending scared
			if ( IsScared && bShouldBeScared == false )
			{
				OnEndedScared();
			}
		}

		// When cleaned or unable to fear this always lands on false, so the scared paths above are
		// skipped.
		IsScared					= bShouldBeScared;

		//if can move
		if ( _myCreatureWalker )
		{
			//if reached dest
			if ( _myCreatureWalker.HasReachedDestination || _myCreatureWalker.HasDestination == false )
			{
				//if not scared, chill and wander
				if ( IsScared == false )
				{
					//if should not wander, just stop
					if ( _ShouldWander && _WanderRange > 0.0f )
					{
						//choose a random pos
						Vector3 moveDest	= _SpawnPos + Vector3.right * Random.Range ( -1.0f, 1.0f ) * _WanderRange +
							Vector3.forward * Random.Range ( -1.0f, 1.0f ) * _WanderRange;

						_myCreatureWalker.WalkTo ( moveDest );
						// Overwrites the inspector value each new walk; the timeout stops a walk
						// that takes more than 10% past its estimate.
						_MoveTimeout		= _myCreatureWalker.GetEstimateTimeToDestination () * 1.1f;	//10% buffer to prevent stalling
					}
				}
				else
				{
					//if too far away
					if ( (transform.position - _SpawnPos).sqrMagnitude > _WanderRange * _WanderRange )
					{
						//return to wander area
						_myCreatureWalker.RunTo ( _SpawnPos );
						_MoveTimeout		= _myCreatureWalker.GetEstimateTimeToDestination () * 1.1f;	//10% buffer to prevent stalling
					}
					//still within area
					else
					{
						//try to move away from player
						Vector3 awayDir		= (transform.position - _PlayerGO.transform.position);

						//cancel out height?
						awayDir.y			= 0.0f;
						// Normalizing a zero vector gives zero, so a player right overhead adds
						// only the sideways offset.
						awayDir.Normalize ();

						//create a new destination slightly away from the player
						_myCreatureWalker.RunTo ( transform.position + awayDir * _RunAwayDistanceIncrement + 
							_PlayerGO.transform.right * Random.Range ( -1.0f, 1.0f ) * _RunAwayDistanceIncrement );	//move to the side a bit
						_MoveTimeout		= _myCreatureWalker.GetEstimateTimeToDestination () * 1.1f;	//10% buffer to prevent stalling
					}
				}
			}
			//is moving towards destination
			else
			{
				//decrement timer for longer walks
				_MoveTimeout				-= Time.deltaTime;

				//if timed out, stop
				if ( _MoveTimeout <= 0.0f )
				{
					// Stopping clears the destination, so the next frame picks a new target.
					_myCreatureWalker.Stop ( true );
				}
			}
		}

		//bark timer
		_NextBarkTimer				-= Time.deltaTime;
		if ( _NextBarkTimer <= 0.0f )
		{
			//bark based on fear
			if ( IsScared )
			{
				// Both clip lists are used without a null check, so they must be assigned.
				_ScaredBark.Play3D ( transform.position );
				if ( _ScaredBarkVFX )
				{
					_ScaredBarkVFX.Play ();
				}
			}

			//only bark if allowed
			else if ( isCleaned == false || _StopBarksAfterCleaned == false )
			{
				_RegularBark.Play3D ( transform.position );
				if ( _RegularBarkVFX )
				{
					_RegularBarkVFX.Play ();
				}
			}

			//set new timer
			_NextBarkTimer				= (IsScared ? _ScaredBarkInterval : _RegularBarkInterval) * Random.Range ( 0.8f, 1.2f );
		}

		//if using, set animator info
		if ( _myAnimator )
		{
			// Expects a walker whenever an animator exists.
			_myAnimator.SetFloat ( "Speed", _myCreatureWalker.CurrentSpeedNormalized );
			_myAnimator.SetBool ( "Running", IsScared );
		}
	}

	//-------------------------------------------------------------------------
	void OnBecameScared ()
	{
		if ( _myCreatureWalker )
		{
			_myCreatureWalker.Stop ( true );
		}

		// A short delay so the scared bark plays almost as soon as fear starts.
		_NextBarkTimer				= 0.5f;
	}

	//-------------------------------------------------------------------------
	void OnEndedScared ()
	{
		
	}
}
