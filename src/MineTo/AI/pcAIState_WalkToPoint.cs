/*
 * Moves a character toward the _Destination transform, through the walker when there is one.
 * Otherwise it sets the NavMesh agent's destination every update.
 */
using UnityEngine;
using UnityEngine.AI;

namespace MineTo.AI
{
	// Optimization: Only walk to point every ~1 sec or so instead of constantly!
	public class pcAIState_WalkToPoint : pcAIState_Base
	{
		public Transform _Destination;
		public bool _ShouldRun;
		public float _UpdateFrequency;
		private float _UpdateClock;
		private bool _ForceUpdate;
		
		protected NavMeshAgent _myNavMeshAgent;
		protected pcCreatureWalker _myWalker;

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myNavMeshAgent = _myStateMachine.OwnerGO.GetComponent<NavMeshAgent>();
			_myWalker = _myStateMachine.OwnerGO.GetComponent<pcCreatureWalker>();
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			if (_myNavMeshAgent.isActiveAndEnabled)
			{
				// If stopped earlier by this state, when entering this state, resume moving.
				_myNavMeshAgent.isStopped = false;
				_myNavMeshAgent.ResetPath();
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// No one can walk to nothing...
			if (!_Destination || !_myNavMeshAgent.isActiveAndEnabled)
				return;
				
			if(_myWalker)
			{
				// With a positive _UpdateFrequency, the walker is re-sent each time the clock
				// passes it, about once a second for 1.0, so a moving target is followed. At zero
				// or below, only arrival or a missing destination triggers a new order.
				if(_UpdateFrequency > 0.0f)
				{
					_UpdateClock += Time.deltaTime;
					if(_UpdateClock > _UpdateFrequency)
					{
						_ForceUpdate = true;
						_UpdateClock = 0.0f;
					} else
					{
						_ForceUpdate = false;
					}
				}
			
				if(_myWalker.HasReachedDestination || !_myWalker.HasDestination || _ForceUpdate)
				{
					if(_ShouldRun)
						_myWalker.RunTo(_Destination.position);
					else
						_myWalker.WalkTo(_Destination.position);
				}
			} else
			{
				_myNavMeshAgent.SetDestination(_Destination.position);
			}
		}
	}
}
