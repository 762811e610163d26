/*
 * Plays a randomly chosen animation from _AnimName at a random point in the clip. Depending on the
 * inspector flags, it stops or disables the nav agent, turns off rigidbody collisions, or makes
 * the collider a trigger. OnExit cross-fades to Idle and reverses whichever of those flags were
 * set. When this is the machine's start state, or the default with no start state, the animation
 * already changes in OnInitialize and the first OnEnter skips it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_IdleCustomAnim : pcAIState_Base
	{
		protected pcHooman _myHooman;
		protected Animator _myAnimator;
		protected NavMeshAgent _myNavMeshAgent;
		protected SkinnedMeshRenderer _mySkinnedMeshRenderer;
		
		public string[] _AnimName;
		public float _CrossFadeTime = 0.1f;
		public float _ExitCrossFadeTime;
		public bool _DisableNavMeshAgent;
		public bool _DisableCollision;
		public bool _SetColliderAsTrigger;

		protected bool _DidAnimationChangeOnInit;

		public override void OnInitialize()
		{
			base.OnInitialize();

			_myHooman = GetComponent<pcHooman>();
			_myAnimator = _myHooman ? _myHooman._myAnimator : GetComponent<Animator>();
			_myNavMeshAgent = GetComponent<NavMeshAgent>();

			// && binds tighter than ||: this state is the start state, or there is no start state
			// and it is the default. A default drawn at random in Start is chosen after
			// OnInitialize, so it does not count here.
			if (_myStateMachine._StartState == this || _myStateMachine._StartState == null && _myStateMachine._DefaultState == this)
			{
				_DidAnimationChangeOnInit = true;
				DoAnimationChange();
			}

			_mySkinnedMeshRenderer = _myHooman ? _myHooman.GetComponentInChildren<SkinnedMeshRenderer>() : GetComponentInChildren<SkinnedMeshRenderer>();
		}

		public override void OnReEnterAfterDisable()
		{
			if(_mySkinnedMeshRenderer)
			{
				_mySkinnedMeshRenderer.enabled = false;
				_mySkinnedMeshRenderer.enabled = true;
			}

			// After re-enabling, a fresh random animation is applied before the base repeats
			// OnEnter.
			DoAnimationChange();
			base.OnReEnterAfterDisable();
		}

		protected void DoAnimationChange()
		{
			string randAnim = K.Utils.ArrayRandomElement<string>(_AnimName);

			if(_myAnimator)
				_myAnimator.CrossFade(randAnim, _CrossFadeTime, 0, UnityEngine.Random.Range(0.0f, 1.0f));

			if(_myNavMeshAgent.enabled == true)
			{
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.ResetPath();
			}

			if(_DisableNavMeshAgent)
			{
				_myNavMeshAgent.enabled = false;
			}

			if(_DisableCollision)
			{
				_myHooman.myRigidBody.detectCollisions = false;
			}
			
			if(_SetColliderAsTrigger)
			{
				_myHooman.myCollider.isTrigger = true;
			}
		}
		
		public override void OnEnter()
		{
			base.OnEnter();

			// This is a one-shot skip: the animation was already applied in OnInitialize, so only
			// the first entry avoids repeating it.
			if(_DidAnimationChangeOnInit)
			{
				_DidAnimationChangeOnInit = false;
				return;
			}

			DoAnimationChange();
		}

		public override void OnExit()
		{
			// Cross-fades back to Idle over _ExitCrossFadeTime; with the default of 0, the switch
			// is immediate.
			if(_myAnimator)
				_myAnimator.CrossFade("Idle", _ExitCrossFadeTime);

			if(_DisableNavMeshAgent)
			{
				_myNavMeshAgent.enabled = true;
			}

			if(_DisableCollision)
			{
				_myHooman.myRigidBody.detectCollisions = true;
			}
			
			if(_SetColliderAsTrigger)
			{
				_myHooman.myCollider.isTrigger = false;
			}
			
			base.OnExit();
		}
	}
}
