/*
 * Sends the walker through the _NavPoints transforms in order, walking or running, and hands it
 * the next point whenever it has no destination and is not paused.
 */
using UnityEngine;

namespace MineTo.AI
{
	public class pcAIState_WalkAlongRoute : pcAIState_Base
	{
		public Transform[] _NavPoints;
		public bool _Loop = false;
		public bool _ShouldRun;
		public bool _Paused;

		public int TargetIndex
		{
			get { return _TargetIndex; }
		}

		protected pcCreatureWalker _myWalker;
		protected pcHooman _myHooman;

		protected float _OriginalWalkSpeed = 2.0f;
		protected bool _HasReachedDestination = false;
		protected int _TargetIndex = -1;

		public int _DebugTargetIndex; // Debug

		private float _UpdateCooldown = 2.0f;
		private float _UpdateCooldownClock = 0.0f;

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myWalker = _myStateMachine.OwnerGO.GetComponent<pcCreatureWalker>();
			_myHooman = _myStateMachine.OwnerGO.GetComponent<pcHooman>();
			_OriginalWalkSpeed = _myWalker._WalkSpeed;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			_myWalker.Stop(true);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
		
			if(_myWalker && !_Paused && !_myWalker.HasDestination)
			{
				if(_ShouldRun)
					_myWalker.RunTo(GetNewDestination());
				else
					_myWalker.WalkTo(GetNewDestination());
			}
			
			_DebugTargetIndex = _TargetIndex;
		}
		

		/// <summary>
		/// The next GetNewDestination moves to newIndex + 1, so passing -1 restarts the route at
		/// its first point.
		/// </summary>
		public void SetTargetIndex(int newIndex)
		{
			_HasReachedDestination = false;
			_TargetIndex = newIndex;
		}

		/// <summary>
		/// Advances _TargetIndex and returns that point. With 3 points the index goes -1, 0, 1, 2,
		/// then wraps to 0 when looping, or stays on 2 and marks the route finished. An empty route
		/// returns the current position.
		/// </summary>
		protected Vector3 GetNewDestination()
		{
			if (_NavPoints.Length == 0)
				return transform.position;
			
			if (_TargetIndex >= _NavPoints.Length - 1)
			{
				if (_Loop)
				{
					_TargetIndex = 0;
				}
				else
				{
					_HasReachedDestination = true;
				}
			} else
			{
				_TargetIndex++;
			}

			return _NavPoints[_TargetIndex].position;
		}

		public bool HasDestinationBeenReached()
		{
			return _HasReachedDestination;
		}

		// Run (true) or normal walk (false)
		public void ForceGetNewDestination(bool _Run)
		{
		   if(_Run)
				_myWalker.RunTo(GetNewDestination());
			else
				_myWalker.WalkTo(GetNewDestination());
		}
	}
}
