/*
 * Stops the character's NavMesh agent and crossfades every Animator under _RootAnimatorObject to
 * "Death". On exit it crossfades them back to the state the first Animator was in before entry.
 */
using UnityEngine;
using UnityEngine.AI;

namespace MineTo.AI
{
	// Cease all movement and play the "Death" anim instead
	public class pcAIState_Sleep : pcAIState_Base
	{
		public bool _Asleep;
		protected NavMeshAgent _myNavMeshAgent;
		protected pcCreatureWalker _myWalker;

		public GameObject _RootAnimatorObject;

		Animator[] _myAnimators;

		float _AnimationCrossfadeTime = 0.5f;

		AnimatorStateInfo _MyAnimatorStateInfo;

		AnimatorStateInfo _mySleepStateInfo;

		public override void OnInitialize()
		{
			base.OnInitialize();

			_myNavMeshAgent = _myStateMachine.OwnerGO.GetComponent<NavMeshAgent>();
			_myWalker = _myStateMachine.OwnerGO.GetComponent<pcCreatureWalker>();
			_myAnimators = _RootAnimatorObject.GetComponentsInChildren<Animator>();
			

		}
		public override void OnEnter()
		{
			base.OnEnter();
			
			_myNavMeshAgent.isStopped = true;

			// Skipping the save while already in Death keeps a repeated entry from storing Death
			// as the state to return to. The root must hold at least one Animator, because index 0
			// is read.
			if (_myAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Death") == false)
			{
				_MyAnimatorStateInfo = _myAnimators[0].GetCurrentAnimatorStateInfo(0);
			}

			for(int i = 0; i < _myAnimators.Length; i++)
			{
				_myAnimators[i].CrossFadeInFixedTime("Death", _AnimationCrossfadeTime);
				_mySleepStateInfo = _myAnimators[0].GetCurrentAnimatorStateInfo(0);
			}
		}

		public override void OnExit()
		{
			base.OnExit();

			for (int i = 0; i < _myAnimators.Length; i++)
			{
				_myAnimators[i].CrossFadeInFixedTime(_MyAnimatorStateInfo.shortNameHash, _AnimationCrossfadeTime);
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
		}
	}
}
