/*
 * Runs one active behaviour at a time out of the pcAIState_Base components on the same GameObject.
 * Start turns off and initializes each state found there, optionally draws the default from
 * _RandomDefaultStates, and queues the start or default state. Every ChangeState call only records
 * a pending state. The next Update then exits and disables the old state, enables and enters the
 * new one, and skips OnUpdate for that frame. Outside transitions, Update calls the current
 * state's OnUpdate, or calls OnReEnterAfterDisable once after this component has been disabled and
 * re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIStateMachine : MonoBehaviour 
	{
		public pcAIState_Base _DefaultState;
		public pcAIState_Base _StartState;
		public bool _PickRandomDefaultState = false;

		public bool _DebugLog;

		public GameObject OwnerGO
		{
			get;
			private set;
		}

		protected pcAIState_Base _CurrentState;
		public pcAIState_Base CurrentState
		{
			get
			{
				return _CurrentState;
			}
		}

		protected pcAIState_Base[] _States;
		protected pcAIState_Base _PendingState;
		public List<pcAIState_Base> _RandomDefaultStates = new List<pcAIState_Base>();

		// When changing state and toggling it off and on, try reentering!
		protected bool _NeedsToCallEnterAgain;

		
		/// <summary>
		/// GetComponent also matches subclasses of T. A newly added state is disabled and
		/// initialized here, because Start only prepares the states that exist when it runs.
		/// </summary>
		public T GetOrAddState<T>() where T : pcAIState_Base
		{
			T _State = GetComponent<T>();
			
			if(_State == null)
			{
				_State = gameObject.AddComponent<T>();
				_State.enabled = false;
				_State.OnInitialize();
			}

			return _State;
		}
		
		public virtual void SetDefaultState<T>() where T : pcAIState_Base
		{
			if(_DebugLog)
				Debug.Log("Setting Default state to " + typeof(T));

			// If no component of type T is attached, the default becomes null.
			_DefaultState = GetComponent<T>();
		}
		


		//--- Unity callbacks
		public void Start()
		{
			// Cache owner 
			OwnerGO = gameObject;
			
			if(_DebugLog)
				Debug.Log("AI Brain Called OnGameStart");
			
			// Get all states and turn them off + init
			_States = 
				GetComponents<pcAIState_Base>();
			
			// Each state is disabled so it gets no Unity callbacks of its own until the machine
			// enables it. OnInitialize caches the machine reference that the other hooks read.
			for(int i = 0; i < _States.Length; i++)
			{
				_States[i].enabled = false;
				_States[i].OnInitialize();
			}

			// Choose default at random or use explicit one
			if(_PickRandomDefaultState && _RandomDefaultStates.Count > 0)
			{
				// The integer Random.Range excludes its maximum, so a Count of 3 yields index 0, 1
				// or 2.
				_DefaultState = 
					_RandomDefaultStates[Random.Range(0, _RandomDefaultStates.Count)];
			}
			
			// Set initial state
			if(_DefaultState)
			{	
				// We have a default state now

				// Check for start state
				if(_StartState != null)
				{
					// Start state to debug test something
					ChangeState(_StartState);
				}
				else
				{
					// No start state - just use default state
					ChangeState(_DefaultState);
				}
			}
		}
		public void Update()
		{
			if(_PendingState)
			{
				// Transitions clear the re-enter flag unless the target is
				// pcAIState_IdleCustomAnim. For that state, OnReEnterAfterDisable can still run on
				// the frame after OnEnter.
				if(!(_PendingState is pcAIState_IdleCustomAnim))
					_NeedsToCallEnterAgain = false;

				if(_CurrentState)
				{
					// Call on exit
					_CurrentState.OnExit();
					_CurrentState.enabled = false;
					
					if(_DebugLog)
						Debug.Log("Transition State from "
								  + _CurrentState.GetType().ToString() + " to "
								  + _PendingState.GetType().ToString());
				}
				else
				{
					if(_DebugLog)
						Debug.Log("Transition State from NULL to "
								  + _PendingState.GetType().ToString());
				}
				
					
				// Pending is cleared before OnEnter, so a state that queues another change from
				// OnEnter has it applied next frame instead of lost.
				_CurrentState = _PendingState;
				_PendingState = null;
				
				// Set enabled
				_CurrentState.enabled = true;
				
				// Call on enter
				_CurrentState.OnEnter();
				
				// The transition uses up the frame, so the new state's first OnUpdate comes one
				// frame after its OnEnter.
				return;
			}
			
			if(_CurrentState)
			{
				// This flag is set by OnDisable. The first Update after re-enabling substitutes
				// OnReEnterAfterDisable for OnUpdate.
				if(_NeedsToCallEnterAgain)
				{
					_NeedsToCallEnterAgain = false;
					_CurrentState.OnReEnterAfterDisable();
				}
				else
				{
					_CurrentState.OnUpdate ();
				}
			}
		}
		public void OnDisable()
		{
			_NeedsToCallEnterAgain = true;
		}
		
		
		//--- Public functions
		public virtual void ChangeState<T>()
			where T : pcAIState_Base
		{
			ChangeState(GetOrAddState<T>());
		}
		
		/// <summary>
		/// Returns the state so the caller can configure it before it is entered on the next
		/// Update.
		/// </summary>
		public virtual T ChangeAndAddState<T>()
			where T : pcAIState_Base
		{
			T retState = GetOrAddState<T>();
			
			ChangeState(retState);
			
			return retState;
		}
		
		public virtual void ChangeState(pcAIState_Base inState)
		{
			if(_DebugLog)
			{
				if(inState == null)
					Debug.Log("ChangeState - Setting Pending state to NULL");
				else
					Debug.Log("ChangeState - Setting Pending state to " + inState.GetType());
			}

			// Only the current state is compared, not the pending one. Requesting the current
			// state while another is pending leaves that pending change in place.
			if(_CurrentState == inState)
				return;

			// Null maps to the default, so ChangeState(null) behaves like ChangeStateToDefault
			// unless the default is already current.
			_PendingState = (inState == null) ? _DefaultState : inState;
		}

		public virtual void ChangeStateToDefault()
		{
			if(_DebugLog)
			{
				Debug.Log ("ChangeState - Setting Pending state to DEFAUL");
			}

			// Unlike ChangeState, this skips the same-as-current check. If the default is already
			// running, the next Update exits and re-enters it.
			_PendingState = _DefaultState;
		}
		
		public virtual bool CanBeInterrupted()
		{
			if(_CurrentState == null)
				return true;
			
			return _CurrentState.CanBeInterrupted();
		}
		
		public bool IsState<T>()
			where T : pcAIState_Base
		{
			if(_CurrentState == null)
				return false;
			
			// Exact type match: a subclass of T returns false here, although GetOrAddState<T>
			// would accept it.
			return _CurrentState.GetType() == typeof(T);
		}
		
		public bool IsStateOrPending<T>()
			where T : pcAIState_Base
		{
			// A state counts as soon as it is requested, before Update applies it.
			if(_CurrentState != null && _CurrentState.GetType() == typeof(T))
				return true;
			if(_PendingState != null && _PendingState.GetType() == typeof(T))
				return true;
			
			return false;			
		}
	}
}
