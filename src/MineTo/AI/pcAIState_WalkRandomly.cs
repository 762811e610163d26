/*
 * Wanders a character to random points around its spawn position, its current position or
 * _TargetPos. Whenever the walker has arrived or has no destination, it gets a new point, and it
 * is stopped if the trip outlasts the estimate times _TimeoutFactor. Without a walker, the NavMesh
 * agent is driven directly. Characters far from the player skip movement.
 */
using UnityEngine;
using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_WalkRandomly : pcAIState_Base
	{
		[System.Serializable]
		public enum EMode
		{
			AroundSpawnPos,
			Anywhere,
			AroundTargetPos
		};

		public EMode _Mode = EMode.AroundSpawnPos;
		public float _Radius = 5.0f;
		public Vector3 _TargetPos = Vector3.zero;
		public bool _ShouldRun;

		protected Vector3 _SpawnPos;
		protected NavMeshAgent _myNavMeshAgent;
		protected pcCreatureWalker _myWalker;

		private float _TimeoutTimer = -1.0f;

		[UnityEngine.Header("Timeout after we exceed estimated time to destination")]
		public float _TimeoutFactor = 1.5f; // Timeout = Estimated time to destination * _TimeoutFactor

		[UnityEngine.Header("Optimization")]
		public bool _OnlyUpdateNearPlayer = true; // only update locomotion when near player so we don't waste time...
		public float _OnlyUpdateNearPlayerDistance = 25.0f;
		GameObject _PlayerGO;

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myNavMeshAgent = _myStateMachine.OwnerGO.GetComponent<NavMeshAgent>();
			_myWalker = _myStateMachine.OwnerGO.GetComponent<pcCreatureWalker>();
			_SpawnPos = _myStateMachine.OwnerGO.transform.position;

			// The distance is squared once here so it can be compared with sqrMagnitude, turning
			// 25 into 625. Running OnInitialize again would square it a second time.
			_OnlyUpdateNearPlayerDistance *= _OnlyUpdateNearPlayerDistance; // Sqr mag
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

			if(_OnlyUpdateNearPlayer)
			{
				if(!_PlayerGO)
				{
					_PlayerGO = GameObject.FindGameObjectWithTag("Player");
					// With no Player-tagged object, the distance check is switched off for good.
					if(!_PlayerGO)
						_OnlyUpdateNearPlayer = false;
				}
				
				if(_PlayerGO)
				{
					Vector3 dir = transform.position - _PlayerGO.transform.position;
					dir.y = 0.0f;
					float dist = dir.sqrMagnitude;
					
					if(dist > _OnlyUpdateNearPlayerDistance)
						return;
				}
			}
				
			if (_myNavMeshAgent.isActiveAndEnabled)
			{
				if (_myWalker)
				{
					// No destination? Get new one!
					if (_myWalker.HasReachedDestination || !_myWalker.HasDestination)
					{
						if(_ShouldRun)
						{
							_myWalker.RunTo(GetNewDestination());
							// For example, an estimate of 4 seconds with a factor of 1.5 gives a 6
							// second limit.
							_TimeoutTimer = _myWalker.GetEstimateTimeToDestination() * _TimeoutFactor;
						} else
						{
							_myWalker.WalkTo(GetNewDestination());
							_TimeoutTimer = _myWalker.GetEstimateTimeToDestination() * _TimeoutFactor;
						}
					}
					
					// Timeout (because first reached breaks the hasReachedDestination)
					if(_TimeoutTimer > 0.0f)
					{
						// The timer counts down only while positive. It stops the walker once and
						// then stays idle until a new destination resets it.
						_TimeoutTimer -= Time.deltaTime;
						if(_TimeoutTimer <= 0.0f)
							_myWalker.Stop(true);
					}
				} else
				{
					// NavMesh directly? Hopefully when walker is NOT given....
					if (_myNavMeshAgent.hasPath &&
					   _myNavMeshAgent.pathStatus != NavMeshPathStatus.PathInvalid)
					{
						// This triggers once I think. https://docs.unity3d.com/ScriptReference/AI.NavMeshAgent-remainingDistance.html remainingDistance
						if (_myNavMeshAgent.remainingDistance != Mathf.Infinity &&
					         _myNavMeshAgent.pathStatus == NavMeshPathStatus.PathComplete &&
					         _myNavMeshAgent.remainingDistance == 0.0f)
						{
							// Clearing the path on arrival makes hasPath false on the next update,
							// which requests a new point.
							_myNavMeshAgent.ResetPath();
						}
					}
					else
					{
						_myNavMeshAgent.SetDestination(GetNewDestination());
					}	
				}
			}
			
			// General stats
			Debug.DrawLine(transform.position + Vector3.up, _myNavMeshAgent.destination + Vector3.up, Color.white);
		}

		public override void OnExit()
		{
			base.OnExit();
		}

		protected Vector3 GetNewDestination()
		{
			Vector3 center = _SpawnPos;
			switch (_Mode)
			{
				case EMode.Anywhere:
					center = _myNavMeshAgent.transform.position;
					break;
				case EMode.AroundSpawnPos:
					center = _SpawnPos;
					break;
				case EMode.AroundTargetPos:
					center = _TargetPos;
					break;
			}

			// Each axis takes a random value in ±R/4 and is pushed outward by R/4 in its own sign,
			// so its size is R/4 to R/2. With R = 5 that is 1.25 to 2.5 units, and an exact zero
			// is pushed positive.
			Vector3 direction = new Vector3(Random.Range(-_Radius / 4.0f, _Radius / 4.0f), 0.0f, Random.Range(-_Radius / 4.0f, _Radius / 4.0f));
			
			direction.x += Mathf.Sign(direction.x) * _Radius / 4.0f;
			direction.z += Mathf.Sign(direction.z) * _Radius / 4.0f;

			return (center + direction);
		}
	}
}
