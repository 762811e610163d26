/*
 * Holds the character still: OnEnter stops and disables the nav agent and makes sure the animator
 * is running. If _DisableAnimator is set, the animator is switched off two seconds later for as
 * long as this state stays current, and OnExit turns it back on along with the agent. Characters
 * without pcHooman fall back to an Animator and SkinnedMeshRenderer found in children.
 */
using UnityEngine;
using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_Idle : pcAIState_Base 
	{
		protected pcHooman _myHooman;
		protected NavMeshAgent _myNavMeshAgent;
		protected Animator _myAnimator;
		protected SkinnedMeshRenderer _mySkinnedMeshRenderer;

		[Header("Performance optimization")]
		public bool _DisableAnimator;
		protected bool _HasDisabledAnimator;

		public override void OnInitialize()
		{
			base.OnInitialize();

			_myHooman = GetComponent<pcHooman>();
			_myNavMeshAgent = GetComponent<NavMeshAgent>();

			if(_myHooman)
			{
				_myAnimator = _myHooman._myAnimator;
			}
			else
			{
				//pcGridBug or other AI
				_myAnimator = GetComponentInChildren<Animator>(); 
			}

			_mySkinnedMeshRenderer = _myHooman ? _myHooman.GetComponentInChildren<SkinnedMeshRenderer>() : GetComponentInChildren<SkinnedMeshRenderer>();
		}

		public override void OnReEnterAfterDisable()
		{
			//Started state to force setup, now Enter properly
			//Fixes popping issue where it interpolates from last Axe target instead
			if (_mySkinnedMeshRenderer)
			{
				_mySkinnedMeshRenderer.enabled = false;
				_mySkinnedMeshRenderer.enabled = true;
			}

			base.OnReEnterAfterDisable();
		}

		public override void OnEnter()
		{
			base.OnEnter();
	
			// The path is reset only while the agent is enabled. The agent is then disabled in
			// every case.
			if(_myNavMeshAgent.enabled == true)
			{
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.ResetPath();
			}
			
			_myNavMeshAgent.enabled = false;

			if (_myAnimator.enabled == false)
			{
				_myAnimator.enabled = true;
			}
			_HasDisabledAnimator = false;

			if (_DisableAnimator)
			{
				// The Invoke is not cancelled on exit, so DoDisableAnimator itself checks that
				// this state is still current.
				Invoke("DoDisableAnimator", 2.0f);
			}
		}

		protected void DoDisableAnimator()
		{
			if (_myStateMachine.CurrentState == this)
			{
				_myAnimator.enabled = false;
				_HasDisabledAnimator = true;
			}
		}

		public override void OnExit()
		{
			_myNavMeshAgent.enabled = true;

			// The animator is turned back on only if this state turned it off, leaving other
			// disabled animators alone.
			if(_HasDisabledAnimator)
			{
				_myAnimator.enabled = true;
				_HasDisabledAnimator = false;
			}
			
			base.OnExit();
		}
	}
}
