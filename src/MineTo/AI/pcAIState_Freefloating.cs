/*
 * Lets physics move the character after it is launched, then stands it back up. OnEnter makes the
 * rigidbody dynamic unless the character is held, disables the nav agent, blocks panic and swaps
 * the mesh pose. After a 0.25 s entry delay, OnUpdate waits for the body to come to rest within
 * reach of the navmesh and just above ground. It then freezes the body and moves the transform
 * upright onto the ground point. Finally it requests the panic or default state. Tornado messages
 * toggle the held flag, and OnExit restores kinematics, the agent and panic, and broadcasts
 * MsgHoomanExitingFreefall.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_Freefloating : pcAIState_Base 
	{
		protected pcHooman _myHooman;
		protected NavMeshAgent _myNavMeshAgent;
		protected Animator _myAnimator;

		[Header("Settings")]
		public string _FloatingAnimName = "Freefloating";
		public float _FloatAnimCrossFadeTime = 0.1f;
		public float _FreeFloatStoppedEpsilon = 0.1f;
		public float _StandUpSpeed = 5f;
		public float _StandUpAngularSpeed = 180.0f;
		public float _StandUpMaxDistanceToNavMesh = 2f;
		public float _StandUpDistanceToGround = 0.1f;
		
		[Header("Scream!")]
		public float _ScreamInterval = 5.0f;

		[Header("Mesh Adjust")]
		public bool _AdjustMeshPos = true;
		public Vector3 _CustomMeshRot = new Vector3(90f, 0f, -90f);
		public Vector3 _CustomMeshPos = new Vector3(-1.1f, 1.26f, -0.25f);
		protected Quaternion _BaseMeshRot = Quaternion.identity;
		protected Vector3 _BaseMeshPos = Vector3.zero;
		public GameObject _Mesh;

		[Header("Exit")]
		public bool _PanicOnExit = false;

		[Serializable]
		public enum EState
		{
			Floating,
			StandingUp
		}

		/// <summary>
		/// Floating waits on physics; StandingUp moves the transform by hand toward
		/// _StandUpPos/_StandUpRot.
		/// </summary>
		protected EState _State;
		/// <summary>
		/// While true, OnUpdate skips the rest check entirely, and OnEnter leaves the rigidbody's
		/// kinematic setting unchanged.
		/// </summary>
		protected bool _IsHeldByPlayer = false;
		protected Vector3 _StandUpPos;
		protected Quaternion _StandUpRot;
		protected float _ScreamTimer;
		protected float _EnterTimer = 0.1f;

		/// <summary>
		/// Reused by IsOnGround to avoid allocating; hits beyond 32 are dropped.
		/// </summary>
		protected RaycastHit[] _GroundPositionRaycastBuffer = new RaycastHit[32];

		public void SetHeldByPlayer(bool inIsIt)
		{
			_IsHeldByPlayer = inIsIt;
		}

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myHooman = GetComponent<pcHooman>();
			_myNavMeshAgent = GetComponent<NavMeshAgent>();
			_myAnimator = _myHooman._myAnimator;
			_Mesh = K.Unity.GetGameObjectChild(gameObject, "HumanMesh (Mixamo)");

			// Falls back to the first child when the named mesh is absent.
			if(_Mesh == null)
				_Mesh = gameObject.transform.GetChild(0).gameObject;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			_State = EState.Floating;
			
			if(string.IsNullOrEmpty(_FloatingAnimName) == false)
			{
				_myAnimator.CrossFade(_FloatingAnimName, _FloatAnimCrossFadeTime);
			}
			
			if(_myHooman.myRigidBody && !_IsHeldByPlayer)
			{
				_myHooman.myRigidBody.isKinematic = false;
			}
			
			if(_myNavMeshAgent.isActiveAndEnabled == true)
			{
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.enabled = false;
			}
			
			_myHooman._CurrentStateAllowsPanic = false;

			_ScreamTimer = 0f;
			
			_myAnimator.SetBool("IsPanicked", true);

			// The rest check in OnUpdate waits until this reaches zero, so a body that has not yet
			// picked up speed is not taken as stopped.
			_EnterTimer = 0.25f;

			if(_AdjustMeshPos && _Mesh)
			{
				_BaseMeshRot = _Mesh.transform.localRotation;
				_BaseMeshPos = _Mesh.transform.localPosition;
				_Mesh.transform.localRotation = Quaternion.Euler(_CustomMeshRot);
				_Mesh.transform.localPosition = _CustomMeshPos;
			}
		}

        public override void OnUpdate()
		{
			base.OnUpdate();

			_ScreamTimer -= Time.deltaTime;
			
			if(_ScreamTimer < 0f)
			{
				_ScreamTimer = _ScreamInterval * UnityEngine.Random.Range(0.8f,1.2f);
				
				_myHooman.PlayScreamSFX();
			}

			if(_EnterTimer > 0f)
			{
				_EnterTimer -= Time.deltaTime;
			}
			else
			{
				if(_IsHeldByPlayer)
					return;

				if(_State == EState.Floating)
				{
					if(_myHooman.myRigidBody)
					{
						// Both linear and angular speed must be at or below the epsilon, 0.1 by
						// default.
						if(_myHooman.myRigidBody.velocity.magnitude <= _FreeFloatStoppedEpsilon && _myHooman.myRigidBody.angularVelocity.magnitude <= _FreeFloatStoppedEpsilon)
						{
							// It has stopped moving!

							// Are we close to navmesh?
							NavMeshHit navMeshHit;

							// Without navmesh within _StandUpMaxDistanceToNavMesh, the character
							// stays Floating and the check repeats next frame.
							if(NavMesh.SamplePosition(_myHooman.transform.position, out navMeshHit, _StandUpMaxDistanceToNavMesh, NavMesh.AllAreas) == false)
								return;

							// Are we close enough to the ground?
							if(IsOnGround() == false)
								return;

							// K, stop moving!
							_myHooman.myRigidBody.velocity.Set(0f, 0f, 0f);
							// Kinematic, so physics stops moving the body while StandingUp drives
							// the transform.
							_myHooman.myRigidBody.isKinematic = true;

							_State = EState.StandingUp;
							// The target is identity, meaning upright and facing world forward.
							_StandUpRot = Quaternion.identity;


							_myAnimator.CrossFade("Idle", _FloatAnimCrossFadeTime);

							// Reset them mesh
							if(_AdjustMeshPos)
							{
								_Mesh.transform.localRotation = _BaseMeshRot;
								_Mesh.transform.localPosition = _BaseMeshPos;
							}

							
						}
					}
				}
				else if(_State == EState.StandingUp)
				{
					// With the defaults, at 60 fps this turns 3° and moves about 0.083 units per
					// frame, so a 90° tilt takes 0.5 s.
					_myHooman.transform.rotation = Quaternion.RotateTowards(_myHooman.transform.rotation, _StandUpRot, _StandUpAngularSpeed * Time.deltaTime);
					_myHooman.transform.position = Vector3.MoveTowards(_myHooman.transform.position, _StandUpPos, _StandUpSpeed * Time.deltaTime);
					// decide if it's done
					if(_myHooman.transform.rotation == _StandUpRot && _myHooman.transform.position == _StandUpPos)
					{
						// Hooray! Fall back to panic state

						if(_PanicOnExit)
						{
							// If myPanicState is null, ChangeState substitutes the default state.
							_myStateMachine.ChangeState(_myHooman.myPanicState);
						}
						else
						{
							_myStateMachine.ChangeStateToDefault();
						}
					}
				}

			}
		}

		public void MsgCloudTornadoEntered()
		{
			// The tornado takes over: the character is marked held, returned to Floating, and made
			// dynamic so it can be pushed around.
			if(_myStateMachine.CurrentState != this || isActiveAndEnabled == false)
				return;
			
			_IsHeldByPlayer = true;
			_State = EState.Floating;

			if(_myHooman.myRigidBody)
			{
				_myHooman.myRigidBody.isKinematic = false;
			}
			
			if (!string.IsNullOrEmpty(_FloatingAnimName))
			{
				_myAnimator.CrossFade(_FloatingAnimName, 0.1f);
			}
		}

		public void MsgCloudTornadoExited()
		{
			if (_myStateMachine == null || _myStateMachine.CurrentState != this || isActiveAndEnabled == false)
			{
				return;
			}

			// Releasing resumes the Floating rest check.
			_IsHeldByPlayer = false;
			_State = EState.Floating;
		}

		public void MsgCloudTornadoDropped()
		{
			if(_myStateMachine == null || _myStateMachine.CurrentState != this || isActiveAndEnabled == false)
				return;
		
			_IsHeldByPlayer = false;
			_State = EState.Floating;
		}

		public override void OnExit()
		{
			base.OnExit();
			
			if(_myHooman.myRigidBody)
			{
				_myHooman.myRigidBody.isKinematic = true;
			}
			
			_myHooman._CurrentStateAllowsPanic = true;

			_myNavMeshAgent.enabled = true;
			_myNavMeshAgent.isStopped = true;
			_myNavMeshAgent.ResetPath();
			
			_myAnimator.SetBool("IsPanicked", false);

			// DontRequireReceiver avoids an error when no component handles the message.
			_myHooman.SendMessage("MsgHoomanExitingFreefall", SendMessageOptions.DontRequireReceiver);
		}

		protected bool IsOnGround()
		{
			// The ray is only _StandUpDistanceToGround long. Triggers and the character's own
			// collider are skipped. The first remaining hit in buffer order, which Unity does not
			// sort by distance, becomes the stand-up point.
			int hits = Physics.RaycastNonAlloc(new Ray(transform.position, Vector3.down),
					_GroundPositionRaycastBuffer, _StandUpDistanceToGround);

			for (int i = 0; i < hits; i++)
			{
				RaycastHit hitInfo = _GroundPositionRaycastBuffer[i];

				if(hitInfo.collider.isTrigger)
					continue;

				if(hitInfo.collider.gameObject == _myHooman.gameObject)
					continue;

				if(Mathf.Abs(hitInfo.point.y - transform.position.y) > _StandUpDistanceToGround)
					continue;

				_StandUpPos = hitInfo.point;
				return true;
			}

			return false;
		}
	}
	
}
