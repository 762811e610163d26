/*
 * Drives a character through a timed panic. On entry it sets up the animator and either the
 * NavMesh agent or the Rigidbody, drops held objects and plays effects. Each update it flees from
 * the player while close, otherwise it runs to random nearby points, and it screams at random
 * intervals. ERunMode picks agent paths or Rigidbody velocity, and the Rigidbody settings changed
 * on entry are saved for OnExit to restore. When the timer runs out, the state machine goes back
 * to its default state.
 */
using UnityEngine;
using UnityEngine.AI;
using TMPro;

namespace MineTo.AI
{
	// On entering this state, get out of Harm's way!
	public class pcAIState_Panic : pcAIState_Base
	{
		[Header("Settings")]
		public float _PanicDuration = 10.0f;
		public ERunMode _RunMode = ERunMode.NavMesh;
		[UnityEngine.HideInInspector]
		public EPrecision _NavMeshPrecision = EPrecision.Low; // How frequently do we recalculate the path? High is constantly while Low is about ~1 second
		public float _FreakoutRadius = 5.0f;
		public bool _RigidBodyMoveFreezePositionY = false;
		protected Vector3 _FreakoutDest = Vector3.zero;

		[UnityEngine.HideInInspector]
		public bool _FreakoutShouldRunFromCloud = true;
		[Header("Run from Cloud")]
		public float _RunFromCloudIfCloudWithinDistance = 30.0f;

		[Header("Screams")]
		public float _ScreamInterval = 1.0f;

		[UnityEngine.Header("Panic VFX")]
		public bool _PlayPanicVFX = true;
		public ParticleSystem _PanicVFX;

		[Header("Animation")]
		public bool _AnimSetRunPanicOnEnter = true;
		public float _AnimCrossFadeTime = 0.03f;

		public bool _DropHoomanHeldObjectsToo = true; // If true, then when entering this state, Mr Husky will drop any held objects that he is carrying. Oof!

		// Debug
		[Header("Debug")]
		public bool _DebugLog = false;

		// Private:
		protected pcHooman _myHooman;
		protected NavMeshAgent _myNavMeshAgent;
		protected pcCreatureWalker _myWalker;
		protected Rigidbody _myRigidbody;
		protected Animator _myAnimator;
		protected SkinnedMeshRenderer _mySkinnedMeshRenderer;

		protected Vector3 _SpawnPos;

		protected float _PanicTimer; // How much longer do we panic?
		protected float _ScreamTimer; // Play scream noise
		protected float _NewPathTimeout; // Recalculate path

		protected GameObject _PlayerGO;
		protected RigidbodyConstraints _OrgConstraints;
		protected float _OrgDrag = 1.0f; // Doesn't take into account Planet Gravity drag changes =(
		protected float _OrgAngularDrag = 1.0f;

		protected bool _IsDelayingUpdate = false;
		/// <summary>
		/// Shared by every panic instance, this holds the frame in which one instance last left its
		/// entry delay, so at most one is released per frame. For example, A and B enter together:
		/// in frame 10 A releases and stores 10, B sees 10 and waits, and B releases in frame 11.
		/// </summary>
		protected static int sDelayUpdateFrame = 0; // Static variable to let all the doooods panic one by one each frame


		// go!
		public override void OnInitialize()
		{
			base.OnInitialize();

			_myHooman = GetComponent<pcHooman>();
			_myNavMeshAgent = GetComponent<NavMeshAgent>();
			_myRigidbody = _myHooman.myRigidBody;
			_myAnimator = _myHooman._myAnimator;
			_mySkinnedMeshRenderer = _myHooman.GetComponentInChildren<SkinnedMeshRenderer>();
			_myWalker = GetComponent<pcCreatureWalker>();

			_SpawnPos = _myHooman.transform.position;
		}

		public override void OnReEnterAfterDisable()
		{
			// Remedy mesh off glide bug
			if(_mySkinnedMeshRenderer)
			{
				_mySkinnedMeshRenderer.enabled = false;
				_mySkinnedMeshRenderer.enabled = true;
			}
		
			base.OnReEnterAfterDisable();
		}

		public override void OnEnter()
		{
			base.OnEnter();
		
			// A _PanicDuration of zero or less is never counted down, so OnUpdate then never ends
			// the panic itself.
			_PanicTimer = _PanicDuration;
			_ScreamTimer = 0.0f;

			_IsDelayingUpdate = true;
			// A zero timeout forces a fresh path, and the first released update screams at once.
			_NewPathTimeout = 0.0f;
			
			if(!_myAnimator.enabled)
				_myAnimator.enabled = true;
			
			_myAnimator.SetBool("IsPanicked", true);
			if(_AnimSetRunPanicOnEnter)
				_myAnimator.CrossFade("Run_Panic", _AnimCrossFadeTime);
			
			_PlayerGO = GameObject.FindGameObjectWithTag("Player");
		
			// Modify target velocity
			if (_RunMode == ERunMode.NavMesh)
			{
				_myNavMeshAgent.enabled = true;
				// Stopping the agent here makes OnUpdate issue a path as soon as the entry delay
				// ends, at the run speeds set below.
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.speed = _myWalker._RunSpeed;
				_myNavMeshAgent.angularSpeed = _myWalker._RunAngularSpeed;
			} else if(_RunMode == ERunMode.RigidBodyMove)
			{
				// In this mode the character moves by physics velocity, so the agent is turned
				// off. The constraints and drag in place before are saved for OnExit.
				_myNavMeshAgent.enabled = false;
				// Vector3.zero marks that no random target is set yet for the Rigidbody branch in
				// OnUpdate.
				_FreakoutDest = Vector3.zero;
				_myHooman._myAnimator.SetFloat("fSpeed", 1.0f);
				
				_myRigidbody.isKinematic = false;
				_OrgConstraints = _myRigidbody.constraints;
				_myRigidbody.constraints = 
					RigidbodyConstraints.FreezeRotationX |
					RigidbodyConstraints.FreezeRotationY |
					RigidbodyConstraints.FreezeRotationZ;
					
				if(_RigidBodyMoveFreezePositionY)
					_myRigidbody.constraints |= RigidbodyConstraints.FreezePositionY;
					
				_OrgAngularDrag = _myRigidbody.angularDrag;
				_OrgDrag = _myRigidbody.drag;
				// Halving the drag, for example from 1.0 to 0.5, makes the velocity set each
				// update decay less between updates.
				_myRigidbody.angularDrag *= 0.5f;
				_myRigidbody.drag *= 0.5f;
			}
				
			if(_DropHoomanHeldObjectsToo)
				_myHooman.DropAllHeldObjects();

			if(_PlayPanicVFX && _PanicVFX)
				_PanicVFX.Play();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if(_DebugLog)
				Debug.Log(K.Unity.GetHierarchicalName(gameObject) + " panic State OnUpdate");
			
			if (_IsDelayingUpdate)
			{
				if(_DebugLog)
					Debug.Log(K.Unity.GetHierarchicalName(gameObject) + " OnUpdate: Delaying Update till " + Time.frameCount.ToString() + " vs " + sDelayUpdateFrame.ToString());
				
				// Reinstate after a frame
				if(Time.frameCount != sDelayUpdateFrame)
				{
				if(_DebugLog)
					Debug.Log(K.Unity.GetHierarchicalName(gameObject) + " OnUpdate: Delaying Update RELEASED!");
					
					sDelayUpdateFrame = Time.frameCount;
					_IsDelayingUpdate = false;
				} else
				{
					return;
				}
			}
		
			// Oh noez what have we down?!?
			if(_PanicDuration > 0.0f)
			{ 
				_PanicTimer -= Time.deltaTime;
				if (_PanicTimer < 0.0f)
				{
					// We've been adequately panicked and we resume life as normal
					_myStateMachine.ChangeStateToDefault();
					return;
				}
			}

			// Random or alternative freakout? Choose
			_NewPathTimeout -= Time.deltaTime;
			// The player stands in for the cloud. The flattened vector points from the player to
			// this character, so its direction is the way to flee and its length is the horizontal
			// distance.
			Vector3 cloudDir = transform.position - _PlayerGO.transform.position; // To make it simple, let's say that the Cloud is the player for now...
			cloudDir.y = 0.0f;
			float cloudDistance = cloudDir.magnitude;
			bool isRunningFromCloud = false;
				
			if (_FreakoutShouldRunFromCloud)
			{
				// A negative threshold means flee at any distance. With 30, a player 25 units away
				// triggers fleeing, while one 35 away leads to random running.
				if(_RunFromCloudIfCloudWithinDistance < 0.0f || cloudDistance < _RunFromCloudIfCloudWithinDistance)
				{
					isRunningFromCloud = true;

					if(_DebugLog)
						Debug.Log("> Running from Cloud in mode " + _RunMode.ToString() + " and timer " + _NewPathTimeout);
						
					cloudDir.Normalize();
					
					// A new path is issued when the timer runs out, the agent is stopped (as it is
					// on entry), or the path is stale, missing, or within 0.75 units of its end.
					// This matters because flee targets lie only 1 or 2 units ahead.
					if(_RunMode == ERunMode.NavMesh && (_NewPathTimeout <= 0.0f || 
						_myNavMeshAgent.isStopped || 
						_myNavMeshAgent.isPathStale || 
						!_myNavMeshAgent.hasPath ||
						(_myNavMeshAgent.remainingDistance < 0.75f)
						))
					{
						_myNavMeshAgent.isStopped = false;
						
						// Low aims 2 units ahead and refreshes every second. High aims 1 unit
						// ahead and refreshes every 0.2 seconds.
						if(_NavMeshPrecision == EPrecision.Low)
						{
							_NewPathTimeout = 1.0f;
							_myNavMeshAgent.SetDestination(transform.position + cloudDir * 2.0f);

							if(_DebugLog)
								Debug.Log("> Moving AWAY FROM CLOUD to " + (transform.position + cloudDir * 2.0f) + " with low precision.");
						} else
						{
							_NewPathTimeout = 0.2f;
							_myNavMeshAgent.SetDestination(transform.position + cloudDir * 1.0f);

							if(_DebugLog)
								Debug.Log("> Moving AWAY FROM CLOUD to " + (transform.position + cloudDir * 2.0f) + " with high precision.");
						}
						
						if(_DebugLog)
							Debug.Log("> New path recalc!");
					}
					// Horizontal velocity points straight away from the player at run speed, and
					// the vertical velocity is kept for gravity.
					if(_RunMode == ERunMode.RigidBodyMove)
						_myRigidbody.velocity = new Vector3(cloudDir.x * _myWalker._RunSpeed, _myRigidbody.velocity.y, cloudDir.z * _myWalker._RunSpeed);
				}
			}
			
			if (!isRunningFromCloud)
			{
				// Else, Run in random direction
				if(_DebugLog)
					Debug.Log("> Running randomly in mode " + _RunMode.ToString());
				if(_RunMode == ERunMode.NavMesh)
				{
					if (_myNavMeshAgent.isStopped || 
						 _myNavMeshAgent.isPathStale || 
						 !_myNavMeshAgent.hasPath || 
						 _NewPathTimeout <= 0.0f)
					{
						_NewPathTimeout = 4.0f;
						_myNavMeshAgent.isStopped = false;

						Vector3 newDest = transform.position;
						// Each axis gets an offset of half to the full _FreakoutRadius with a
						// random sign. For example, a radius of 5 gives 2.5 to 5 units either way
						// on x and z.
						newDest.x += Random.Range(_FreakoutRadius / 2, _FreakoutRadius) * ((Random.value < 0.5f) ? 1 : -1);
						newDest.z += Random.Range(_FreakoutRadius / 2, _FreakoutRadius) * ((Random.value < 0.5f) ? 1 : -1);
						_myNavMeshAgent.SetDestination(newDest);
							
						if(_DebugLog)
							Debug.Log("> Moving RANDOMLY to " + newDest + " with precision " + _NavMeshPrecision.ToString());
					}
				} else
				{
					// RigidBodyMove
					Vector3 dir = (_FreakoutDest) - transform.position;
					// A new target is picked when none is set, when 4 seconds have passed, or when
					// the character is within about 0.32 units of it (squared distance 0.1).
					if(_FreakoutDest == Vector3.zero || _NewPathTimeout <= 0.0f || dir.sqrMagnitude <= 0.1f)
					{
						_NewPathTimeout = 4.0f;
						
						_FreakoutDest = transform.position;
						_FreakoutDest.x += Random.Range(_FreakoutRadius / 2, _FreakoutRadius) * ((Random.value < 0.5f) ? 1 : -1);
						_FreakoutDest.z += Random.Range(_FreakoutRadius / 2, _FreakoutRadius) * ((Random.value < 0.5f) ? 1 : -1);
						dir = (_FreakoutDest) - transform.position;
					}
					dir.Normalize();
					_myRigidbody.velocity = new Vector3(dir.x * _myWalker._RunSpeed, _myRigidbody.velocity.y, dir.z * _myWalker._RunSpeed);
				}
			}
			
			// Scream timer
			_ScreamTimer -= Time.deltaTime;
			if(_ScreamTimer < 0.0f)
			{
				// The next scream comes after 80 to 120 percent of _ScreamInterval, so an interval
				// of 1.0 gives 0.8 to 1.2 seconds.
				_ScreamTimer = _ScreamInterval * Random.Range(0.8f, 1.2f);
				_myHooman.PlayScreamSFX();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			
			// The agent is re-enabled first so that the stop and ResetPath below apply to it.
			if (_RunMode == ERunMode.RigidBodyMove)
			{
				_myNavMeshAgent.enabled = true;
				_myHooman._myAnimator.SetFloat("fSpeed", 0.0f);
				
				_myRigidbody.isKinematic = true;
				_myRigidbody.constraints = _OrgConstraints;
				_myRigidbody.angularDrag = _OrgAngularDrag;
				_myRigidbody.drag = _OrgDrag;
			}
					
			if(_myNavMeshAgent.isActiveAndEnabled)
			{
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.ResetPath();
			}
			// Both modes return to walking speeds, undoing the run speeds set on entry.
			_myNavMeshAgent.speed = _myWalker._WalkSpeed;
			_myNavMeshAgent.angularSpeed = _myWalker._WalkAngularSpeed;
			
			_myAnimator.SetBool("IsPanicked", false);
		}

		[System.Serializable]
		public enum EPrecision
		{
		    Low,
		    High,
		};

		[System.Serializable]
		public enum ERunMode
		{
		    NavMesh,
		    RigidBodyMove,
		};
	} // pcAIState_Panic
} // MineTo.AI
