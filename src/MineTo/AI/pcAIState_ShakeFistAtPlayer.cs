/*
 * Makes a character stop, play a fist-shaking animation with optional grumble sound and particles,
 * and turn toward the player for _Duration seconds before returning to the default state.
 * Collision detection and trigger mode can be changed on entry, and OnExit reverts them and
 * crossfades back to "Idle".
 */
using UnityEngine;
using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_ShakeFistAtPlayer : pcAIState_Base
	{
		// Private:
		protected pcHooman _myHooman;
		protected Animator _myAnimator;
		protected pcCreatureWalker _myWalker;
		
		// Public:
		public float _Duration = 2.0f;
		public string _AnimName = "ShakeFist";
		public float _CrossFadeTime = 0.1f;
		public bool _FacePlayer = true;
		private float _Timer;

		public float _ExitCrossFadeTime;

		private GameObject _PlayerGO; // Cache result from AHHHH!

		[UnityEngine.Header("Juice")]
		public bool _PlayGrumbleSFX = true;
		public PC.CAudioClipList _GrumbleSFX;
		public bool _PlayGrumbleVFX = true;
		public ParticleSystem _GrumbleVFX;
		
		[UnityEngine.Header("Extra settings")]
		// Extra settings
		public bool _DisableCollision; // Prior to shaking our fists, make sure no one exploded on us any farther
		public bool _SetColliderAsTrigger;

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myHooman = GetComponent<pcHooman>();
			_myAnimator = _myHooman._myAnimator;
			_myWalker = GetComponent<pcCreatureWalker>();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			_Timer = 0.0f;
			_myAnimator.CrossFade(_AnimName, _CrossFadeTime);
			
			_myWalker.Stop(true);
			
			_PlayerGO = GameObject.FindGameObjectWithTag("Player");
			
			if(_PlayGrumbleSFX)
				_GrumbleSFX.Play3D(transform.position);
			
			if(_PlayGrumbleVFX && _GrumbleVFX)
				_GrumbleVFX.Play();
				
			if(_DisableCollision)
				_myHooman.myRigidBody.detectCollisions = false;
			
			if(_SetColliderAsTrigger)
				_myHooman.myCollider.isTrigger = true;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// Increment timer and check for exit conditions
			_Timer += Time.deltaTime;
			if (_Timer >= _Duration)
			{
				// The state change does not return, so the facing step below still runs in this
				// update.
				_myStateMachine.ChangeStateToDefault();
			}
			
			if (_FacePlayer)
			{
				_myWalker.RotateTowardsIncremental_SameY(_PlayerGO.transform.position, Time.deltaTime);
			}
		}

		public override void OnExit()
		{
			_myAnimator.CrossFade("Idle", _ExitCrossFadeTime);
		
			// These changes are only reverted when their options are still set. Turning an option
			// off while the state is active leaves the change made in OnEnter in place.
			if(_DisableCollision)
				_myHooman.myRigidBody.detectCollisions = true;
					
			if(_SetColliderAsTrigger)
				_myHooman.myCollider.isTrigger = false;
				
			base.OnExit();
		}
	} // pcAIState_ShakeFistAtPlayer
} // MineTo.AI
