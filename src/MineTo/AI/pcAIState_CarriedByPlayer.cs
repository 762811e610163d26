/*
 * Handles the character while it is carried. On entry it drops held objects, plays the floating
 * animation, turns off the nav agent, blocks panic, sets the panicked animator flag and swaps the
 * mesh to a custom local pose. While active it screams at randomized intervals. MsgPlayerDropped
 * restores the mesh and starts a freefall through pcHooman. OnExit re-enables the agent with no
 * path and turns panic handling back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.AI;

namespace MineTo.AI
{
	public class pcAIState_CarriedByPlayer : pcAIState_Base 
	{
		protected pcHooman _myHooman;
		protected NavMeshAgent _myNavMeshAgent;
		protected Animator _myAnimator;
		
		[Header("Settings")]
		public bool _DropHeldObjects = true;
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

		protected float _ScreamTimer;
		protected float _EnterTimer = 0.1f;

		public override void OnInitialize()
		{
			base.OnInitialize();
			
			_myHooman = GetComponent<pcHooman>();
			_myNavMeshAgent = GetComponent<NavMeshAgent>();
			_myAnimator = _myHooman._myAnimator;
			// The mesh is looked up by child name and may be null. Every mesh adjustment checks
			// _Mesh first.
			_Mesh = K.Unity.GetGameObjectChild(gameObject, "HumanMesh (Mixamo)");
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			if(_DropHeldObjects)
			{
				_myHooman.DropAllHeldObjects();
			}

			
			if(!string.IsNullOrEmpty(_FloatingAnimName) == true)
			{
				_myAnimator.CrossFade(_FloatingAnimName, _FloatAnimCrossFadeTime);
			}
			
			// The agent is stopped only if it is currently active, then disabled so it stops
			// steering the transform while carried.
			if(_myNavMeshAgent.isActiveAndEnabled == true)
			{
				_myNavMeshAgent.isStopped = true;
				_myNavMeshAgent.enabled = false;
			}
			
			_myHooman._CurrentStateAllowsPanic = false;

			// A zero timer makes the first OnUpdate scream immediately.
			_ScreamTimer = 0f;
			
			_myAnimator.SetBool("IsPanicked", true);

			_EnterTimer = 0.25f;

			// The mesh's current local pose is saved before it is overwritten.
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
				// Each interval is scaled by 0.8–1.2; with the default 5 s, the next scream comes
				// after 4 to 6 s.
				_ScreamTimer = _ScreamInterval * UnityEngine.Random.Range(0.8f,1.2f);
				
				_myHooman.PlayScreamSFX();
			}

			if(_EnterTimer > 0f)
			{
				_EnterTimer -= Time.deltaTime;
			}
		}

		public void MsgPlayerDropped()
		{
			// Ignored unless this state is current and enabled, so a stray message cannot start a
			// freefall from another state.
			if(_myStateMachine == null || _myStateMachine.CurrentState != this || isActiveAndEnabled == false)
				return;
		
			
			// Reset them mesh
			if(_AdjustMeshPos && _Mesh)
			{
				// The mesh is reset to identity rotation and zero local position, not to
				// _BaseMeshRot/_BaseMeshPos.
				_Mesh.transform.localRotation = Quaternion.identity;
				_Mesh.transform.localPosition = Vector3.zero;
			}

			_myHooman.StartFreefall(false);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			_myHooman._CurrentStateAllowsPanic = true;

			// The agent is re-enabled, stopped and cleared of its path, so the next state does not
			// resume an earlier destination.
			_myNavMeshAgent.enabled = true;
			_myNavMeshAgent.isStopped = true;
			_myNavMeshAgent.ResetPath();
			
			_myAnimator.SetBool("IsPanicked", false);
		}
	}
}
