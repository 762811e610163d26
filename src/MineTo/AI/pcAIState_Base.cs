/*
 * Base type for states run by pcAIStateMachine: OnInitialize once, then OnEnter/OnExit around each
 * transition, OnUpdate each frame, and OnReEnterAfterDisable after the machine is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.AI;
using ECM2;

namespace MineTo.AI
{
	public class pcAIState_Base : MonoBehaviour 
	{
		protected pcAIStateMachine _myStateMachine;
		
		public bool _CanBeInterrupted = true;

		public bool CanBeInterrupted()
		{
			return _CanBeInterrupted;
		}

		public virtual void OnInitialize()
		{
			// Requires the machine on the same GameObject. The other hooks read _DebugLog through
			// this reference, so they depend on OnInitialize having run first.
			_myStateMachine = GetComponent<pcAIStateMachine>();

			if(_myStateMachine._DebugLog)
				Debug.Log("OnInitilize() ");
		}
		
		public virtual void OnReEnterAfterDisable()
		{
			// By default, re-entering just repeats OnEnter.
			OnEnter();
		}
		
		public virtual void OnEnter()
		{
			if(_myStateMachine._DebugLog)
				Debug.Log("OnEnter() ");
		}
		
		public virtual void OnUpdate()
		{
		}
		
		public virtual void OnExit()
		{
			if(_myStateMachine._DebugLog)
				Debug.Log("OnExit() ");
		}
	}
}
