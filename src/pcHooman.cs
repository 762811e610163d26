/*
 * Turns physical events into AI state changes for a character. Collisions, explosion hits and
 * nearby panic choose between the freefall, panic and fist-shaking states on the pcAIStateMachine
 * of the same object. Components are cached in Awake, so the reaction methods expect the state
 * machine and its states to be present. State changes are announced with SendMessage, which
 * pcHooman_ObjectHolder and pcHooman_SpawnObjects handle. Panic spreads to others by distance, and
 * a static counter shared by all instances caps screams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MineTo.AI;
using UnityEngine.AI;
using K;

public class pcHooman : pcLevelMonoBehavior
{
	[Serializable]
	public enum EReactionType
	{
		NoReaction,
		ShakeFistAtPlayer,
		Panic,
	}

	[Header("Panic")]

	public bool _CanPanic = true;
	public float _SpreadPanicRadius = 5f;

	public EReactionType _PlayerBumpReaction = EReactionType.ShakeFistAtPlayer;
	public EReactionType _PlayerSwoopBumpReaction = EReactionType.Panic;

	public EReactionType _HitByObjectReaction = EReactionType.Panic;
	public float _HitByObjectReactionMinSpeed = 5f;

	/// <summary>
	/// StartPanic and ShakeFistAtPlayer both check this flag and do nothing while it is false.
	/// </summary>
	[HideInInspector]
	public bool _CurrentStateAllowsPanic = true;

	[Header("Freefall")]

	public bool _FreefallOnHitByPlayer = true;
	public float _FreefallOnHitByPlayerMinSpeed = 15f;
	public float _FreefallOnHitByPlayerImpactVelocity = 1f;

	public bool _FrefallOnCollision = true;
	public float _FreefallOnCollisionMinSpeed = 10f;

	[Header("Slipping")]

	public bool _CanSlip = true;
	public AudioClip _SlipAudioClip;
	public float _SlipAudioClipVolume = 0.5f;
	public pcAudioSourceController _myScreamAudioSource;

	[Header("Screams")]

	public List<AudioClip> _Screams = new List<AudioClip>();
	public float _ScreamsVolume = 1f;
	public float _ScreamsPitch = 1.5f;

	/// <summary>
	/// Limits how many screams play at once across all instances, counted in sCurrentScreamerCount.
	/// </summary>
	const int cMaxScreamers = 5;
	public static int sCurrentScreamerCount = 0;

	protected pcAIState_Panic _myPanicState;
	protected pcAIState_ShakeFistAtPlayer _myShakeFistState;

	pcAIStateMachine _myStateMachine;

	public bool IsPanicking
	{
		get
		{
			return _myStateMachine && _myStateMachine.CurrentState == _myPanicState;
		}
	}

	public pcAIState_Panic myPanicState
	{
		get { return _myPanicState; }
	}

	// animator
	public Animator _myAnimator { get; private set; }
	public Rigidbody myRigidBody { get; private set; }
	public Collider myCollider { get; private set; }
	public pcCreatureWalker myWalker { get; private set; }

	protected Rigidbody _myRB;

	private NavMeshAgent _myNavMeshAgent;

	// used to limit stack overflow
	static float _LastSpreadPanicTime;

	void Awake()
	{
		_myAnimator = GetComponentInChildren<Animator>();
		myRigidBody = GetComponent<Rigidbody>();
		myCollider = GetComponent<Collider>();

		myWalker = GetComponent<pcCreatureWalker>();
		_myNavMeshAgent = GetComponent<NavMeshAgent>();

		_myStateMachine = GetComponent<pcAIStateMachine>();

		_myPanicState = GetComponent<pcAIState_Panic>();
		_myShakeFistState = GetComponent<pcAIState_ShakeFistAtPlayer>();

		if ( _myScreamAudioSource )
		{
			_myScreamAudioSource.BaseVolume = _ScreamsVolume;
			// The pitch is applied only once, here. Later changes to _ScreamsPitch reach only the
			// 3D-sound path in PlayScreamSFX.
			_myScreamAudioSource.myAudioSource.pitch = _ScreamsPitch;
		}
	}

	public bool Died
	{
		get { return false; }
	}

	[ContextMenu("Make Sitting")]
	protected void EditorMakeSitting()
	{
	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();

		if ( _myAnimator )
		{
			// For example, moving at 3 with a current top speed of 6 feeds Speed 0.5.
			_myAnimator.SetFloat("Speed", (myWalker.CurrentSpeed)/myWalker.CurrentMaxSpeed);
			_myAnimator.SetBool("IsRunning", myWalker.IsRunning);
		}
	}

	public void DropAllHeldObjects()
	{
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		if ( !isActiveAndEnabled )
		{
			return;
		}

		// player swoop hit
		bool isWithJetUnicorn = ( collision.gameObject.CompareTag("Player") || collision.gameObject.CompareTag("pcCubeJR") );
		if ( _FrefallOnCollision || ( isWithJetUnicorn && _FreefallOnHitByPlayer ) )
		{
			if ( _FreefallOnHitByPlayer )
			{
				// Freefall needs a relative speed above the matching threshold; for example, a
				// player hit at 16 against the default 15 qualifies. The impulse scales
				// relativeVelocity by _FreefallOnHitByPlayerImpactVelocity, and the return skips
				// the bump reactions below.
				if ( collision.relativeVelocity.magnitude > ( isWithJetUnicorn ? _FreefallOnHitByPlayerMinSpeed : _FreefallOnCollisionMinSpeed ) )
				{
					StartFreefall();

					if ( _FreefallOnHitByPlayerImpactVelocity > 0f )
					{
						myRigidBody.AddForce(collision.relativeVelocity * _FreefallOnHitByPlayerImpactVelocity, ForceMode.Impulse);
					}
					return;
				}
			}
		}

		// player impacted (i.e. didn't swoop hit)
		if ( isWithJetUnicorn )
		{
			// A player contact that was too slow for freefall gets the bump reaction whatever its
			// speed.
			if ( _PlayerBumpReaction == EReactionType.Panic )
			{
				StartPanic(true);
			}
			else if ( _PlayerBumpReaction == EReactionType.ShakeFistAtPlayer )
			{
				ShakeFistAtPlayer();
			}
		}
		else // hit by another object?
		{
			// A hit by any other object needs a relative speed above _HitByObjectReactionMinSpeed,
			// which defaults to 5, before it triggers a reaction.
			if ( collision.relativeVelocity.magnitude > _HitByObjectReactionMinSpeed )
			{
				if ( _HitByObjectReaction == EReactionType.Panic )
				{
					StartPanic(true);
				}
				else if ( _HitByObjectReaction == EReactionType.ShakeFistAtPlayer )
				{
					ShakeFistAtPlayer();
				}
			}
		}
	}

	/// <summary>
	/// Panic is refused when it is disabled, already running, vetoed by the current state, blocked
	/// by the state machine, or during freefall. Neighbours are called with false, so panic spreads
	/// one hop only: characters within this one's _SpreadPanicRadius panic but do not pass it on.
	/// </summary>
	public void StartPanic(bool inSpreadPanic)
	{
		// can't panic?
		if ( !_CanPanic ||
			 IsPanicking ||
			 !_CurrentStateAllowsPanic ||
			 !_myStateMachine.CanBeInterrupted() ||
			 IsFreefalling() )
		{
			return;
		}

		_myStateMachine.ChangeState(_myPanicState);

		SendMessage("MsgHoomanStartedPanic", SendMessageOptions.DontRequireReceiver);

		// spread panic!
		if ( inSpreadPanic )
		{
			// Scans every object tagged pcHooman on each call, and skips objects that lack this
			// component.
			foreach( GameObject h in GameObject.FindGameObjectsWithTag("pcHooman") )
			{
				// can't panick?
				pcHooman hooman = h.GetComponent<pcHooman>();
				if ( hooman == null || hooman == this )
				{
					continue;
				}

				// is close enough?
				Vector3 dp = hooman.transform.position - transform.position;
				if ( dp.magnitude < _SpreadPanicRadius )
				{
					hooman.StartPanic(false);
				}
			}
		}
	}

	public void ShakeFistAtPlayer()
	{
		// can't be impacted?
		if ( IsPanicking ||
			!_CurrentStateAllowsPanic ||
			!_myStateMachine.CanBeInterrupted() ||
			 _myStateMachine.CurrentState == _myShakeFistState ||
			 IsFreefalling() )
		{
			return;
		}

		_myStateMachine.ChangeState(_myShakeFistState);

		SendMessage("MsgHoomanStartedShakeFistArPlayer", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns silently once five screams are active. Each accepted scream holds a slot for 2
	/// seconds through Invoke, whatever the clip length. If a scream source is already playing,
	/// nothing happens and no slot is taken.
	/// </summary>
	public void PlayScreamSFX()
	{
		// check if max screamers is breached
		if ( sCurrentScreamerCount >= cMaxScreamers )
		{
			return;
		}

		if ( _myScreamAudioSource )
		{
			if ( !_myScreamAudioSource.IsPlay )
			{
				sCurrentScreamerCount++;
				Invoke("DecreaseScreamerCount", 2f);

				_myScreamAudioSource.Clip = Utils.ArrayRandomElement(_Screams);
				_myScreamAudioSource.Play();
			}
		}
		else
		{
			sCurrentScreamerCount++;
			Invoke("DecreaseScreamerCount", 2f);

			Debug.Log("Playing Scream");
			pcSoundManager.PlaySfx3D(Utils.ArrayRandomElement(_Screams), transform.position, _ScreamsVolume, _ScreamsPitch);
		}
	}
	protected void DecreaseScreamerCount()
	{
		sCurrentScreamerCount--;
		// The clamp keeps the shared counter from going below zero.
		if ( sCurrentScreamerCount < 0 ) { sCurrentScreamerCount = 0; }
	}

	/// <summary>
	/// Freefall hands the body to physics: the rigidbody becomes non-kinematic, and the
	/// NavMeshAgent is stopped and disabled so it no longer positions the body. The message is sent
	/// before the state change, so listeners such as the object holder act first. A pcEventSystem
	/// broadcast with this character follows.
	/// </summary>
	public void StartFreefall(bool inIsPickedByPlayer = false)
	{
		if ( !isActiveAndEnabled )
		{
			return;
		}

		// can't switch to freefall?
		if ( IsFreefalling() )
		{
			return;
		}

		SendMessage("MsgHoomanStartedFreefall", SendMessageOptions.DontRequireReceiver);

		if (myRigidBody)
		{
			myRigidBody.isKinematic = false;
		}

		if (_myNavMeshAgent.isActiveAndEnabled)
		{
			_myNavMeshAgent.isStopped = true;
			_myNavMeshAgent.enabled = false;
		}

		pcAIState_Freefloating f = _myStateMachine.ChangeAndAddState<pcAIState_Freefloating>();

		if ( inIsPickedByPlayer )
		{
			f.SetHeldByPlayer(true);
		}

		// send the event
		pcEventSystem.Execute<IHoomanEnterFreeFall>(null, (i, d) => { i.OnHoomanEnterFreefall(this); });
	}

	public bool IsFreefalling()
	{
		// A freefall state that is still pending also counts, so a freefall that was requested but
		// not yet entered blocks another one.
		return _myStateMachine.IsStateOrPending<pcAIState_Freefloating>();
	}

	public void MsgExplosionHit(pcExplosionSystem.CExplosionInstance inExplosion)
	{
		// Only explosions whose _DistanceMul is above 0.5 cause freefall.
		if ( inExplosion._DistanceMul > 0.5f )
		{
			StartFreefall();
		}
	}

	/// <summary>
	/// Compares squared distances, so an inDistance of 4 becomes 16. Calls within 0.2 seconds of
	/// the previous one are dropped for all instances, and each target gets StartPanic(false) so
	/// the panic does not chain further.
	/// </summary>
	public static void SpreadPanic(Vector3 inPos, float inDistance)
	{
		// avoid stack overflo
		if ( Time.time - _LastSpreadPanicTime < 0.2f )
		{
			return;
		}
		_LastSpreadPanicTime = Time.time;

		inDistance *= inDistance;

		pcHooman[] hoomanAIs = GameObject.FindObjectsOfType<pcHooman>();
		for ( int i = 0; i < hoomanAIs.Length; i++ )
		{
			if ((hoomanAIs[i].transform.position - inPos).sqrMagnitude < inDistance)
			{
				hoomanAIs[i].StartPanic( false );
			}
		}
	}

	// events
	public void MsgAboutToBePlayerPickedUp( GameObject inPlayerGO )
	{
		// change state
		_myStateMachine.ChangeState<pcAIState_CarriedByPlayer>();
	}

}
