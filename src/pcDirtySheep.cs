using UnityEngine;

/// <summary>
/// Same wander, fear and bark logic as the cow, but cleanliness comes from a sprayable and the
/// sprayer system.
/// </summary>
public class pcDirtySheep : pcLevelMonoBehavior
{
	//PUBLIC:
	[Header ( "Movement" )]
	public float	_WanderRange						= 15.0f;

	//when moving to an area far away
	public float	_MoveTimeout						= 8.0f;

	[Header ( "Fear" )]
	public float	_FearPlayerDistance					= 4.0f;
	public float	_FearPlayerSprayingDistance			= 15.0f;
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
	private pcPlayer_Tool_Sprayer	_Sprayer						= null;
	private pcPlayer_ToolManager	_PlayerToolManager				= null;

	//original spawnpos
	private Vector3				_SpawnPos						= Vector3.zero;

	//my walking component
	private pcCreatureWalker	_myCreatureWalker				= null;
	private Animator			_myAnimator						= null;

	//my cleaning object
	private pcSprayable			_mySprayable					= null;

	//PROPERTIES:
	public bool IsScared { get; private set; }

	// Use this for initialization
	void Start ( )
	{
		//set first bark time
		_NextBarkTimer				= _RegularBarkInterval * Random.Range ( 0.8f, 1.2f );

		//store player references
		_PlayerGO					= GameObject.FindGameObjectWithTag ( "Player" );
		_Sprayer					= _PlayerGO.GetComponentInChildren<pcPlayer_Tool_Sprayer> ();
		_PlayerToolManager			= _PlayerGO.GetComponentInChildren<pcPlayer_ToolManager> ();

		//square distances for fear checks
		_FearPlayerDistance			*= _FearPlayerDistance;
		// Squared once here for sqrMagnitude comparisons; running Start again would square them
		// twice.
		_FearPlayerSprayingDistance *= _FearPlayerSprayingDistance;

		//store spawn pos
		_SpawnPos					= transform.position;

		//cache my stuff
		_myCreatureWalker			= GetComponent<pcCreatureWalker>();
		_myAnimator					= GetComponentInChildren<Animator>();
		_mySprayable				= GetComponent<pcSprayable> ();
	}

	// Update is called once per frame
	public override void OnLevelUpdate ( )
	{
		base.OnLevelUpdate();

		//check for clean prefs
		bool isCleaned				= (_mySprayable && _mySprayable.IsCleaned) || (pcSprayerSystem.Instance && pcSprayerSystem.Instance.IsCleanedFully);

		//check my fear state
		bool bShouldBeScared		= false;
		bool isPlayerSpraying		= _PlayerToolManager && _PlayerToolManager.ActiveTool && _PlayerToolManager.ActiveTool.IsBeingUsed;
		float playerSqDistance		= ( _PlayerGO.transform.position - transform.position).sqrMagnitude;

		//if no longer dirty
		if ( isCleaned )
		{
			bShouldBeScared			= false;
		}
		else
		{
			// This version has no fear toggle, so an uncleaned sheep always reacts to the player.
			if ( (isPlayerSpraying && playerSqDistance < _FearPlayerSprayingDistance) ||
				(isPlayerSpraying == false && playerSqDistance < _FearPlayerDistance) )
			{
				bShouldBeScared		= true;
			}

			//check for start scared
			if ( IsScared == false && bShouldBeScared )
			{
				// Checked against the previous frame's IsScared, so it fires only on the change.
				OnBecameScared ();
			}

			//if ending scared
			if ( IsScared && bShouldBeScared == false )
			{
				OnEndedScared();
			}
		}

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
					//choose a random pos
					Vector3 moveDest	= _SpawnPos + Vector3.right * Random.Range ( -1.0f, 1.0f ) * _WanderRange +
						Vector3.forward * Random.Range ( -1.0f, 1.0f ) * _WanderRange;

					_myCreatureWalker.WalkTo ( moveDest );
					_MoveTimeout		= _myCreatureWalker.GetEstimateTimeToDestination () * 1.1f;	//10% buffer to prevent stalling
				}
				else
				{
					//if too far away
					if ( (transform.position - _SpawnPos).sqrMagnitude > _WanderRange * _WanderRange )
					{
						//return to wander area
						_myCreatureWalker.RunTo ( _SpawnPos );
					}
					//still within area
					else
					{
						//try to move away from player
						Vector3 awayDir		= ( transform.position - _PlayerGO.transform.position );

						//cancel out height?
						awayDir.y			= 0.0f;
						// A zero direction stays zero after Normalize, leaving only the sideways
						// offset.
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
				// The clip lists must be assigned, since they are used without a null check.
				_ScaredBark.Play3D ( transform.position );
				if ( _ScaredBarkVFX )
					_ScaredBarkVFX.Play ();
			}
			//only bark if allowed
			else if ( isCleaned == false || _StopBarksAfterCleaned == false )
			{
				_RegularBark.Play3D ( transform.position );
				if ( _RegularBarkVFX )
					_RegularBarkVFX.Play ();
			}

			//set new timer
			_NextBarkTimer				= (IsScared ? _ScaredBarkInterval : _RegularBarkInterval) * Random.Range ( 0.8f, 1.2f );
		}

		//if using, set animator info
		if ( _myAnimator )
		{
			// Assumes a walker exists whenever an animator is found.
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

		// Brings the next bark forward to half a second after fear starts.
		_NextBarkTimer				= 0.5f;
	}

	//-------------------------------------------------------------------------
	void OnEndedScared ()
	{
		
	}
}
