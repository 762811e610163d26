/*
 * Drives the broom's trigger volume, which sits 1.6 units in front of the player, collects the
 * grime and light rigidbodies it overlaps, and hits or pushes them while the broom is swept. The
 * broom tool calls ToolUpdate each frame to turn input into the broom's IsBeingUsed state, which
 * switches the collider and mesh pose. FixedUpdate turns the hitbox's own movement into a smoothed
 * sweep direction and a 0 to 1 intensity. These gate grime busting, pushing and the brush effects.
 * Ending use or disabling clears every collected list.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class pcBroom_Hitbox : MonoBehaviour
{
	private pcPlayer _Player;

	public pcPlayer_Tool_Broom _myBroom;

	private List<pcGrime> _Grimes = new List<pcGrime>();

	public Transform _BroomVisuals;

	private List<Rigidbody> _Rigidbodies = new List<Rigidbody>();

	public Transform _TransformToFollow;

	private Rigidbody _myRigidbody;

	private Collider _myCollider;

	private Vector3 _VelocityDirection;

	private float _VelocityMagnitude;

	private Player _RewiredPlayer;

	private float _MaxHeightRangeValid = -1.5f;

	/// <summary>
	/// Bodies heavier than this mass are ignored entirely.
	/// </summary>
	private float _MaxRigidbodyWeightAllowed = 40f;

	private bool _A = true;

	private float _VFXClockCooldown = 0.3f;

	public PC.CAudioClipList _BrushSFXA;

	public PC.CAudioClipList _BrushSFXB;

	public ParticleSystem _BroomVFX;

	private float _VFXClock;

	/// <summary>
	/// Grime more than this far above the player's height is not hit.
	/// </summary>
	private float _BustGrimeHeightLimit = 1f;

	private float _BustAmountPerTick = 0.3f;

	private float _BustFrequency = 0.2f;

	private float _BustClock;

	private float _BroomFrequency = 0.02f;

	private float _BroomClock;

	[Header("Juice")]
	private Vector2 _BustSFXPitchRange = new Vector2(0.6f, 1f);

	private float _BustSFXClock;

	private float _BustSFXFrequency = 0.2f;

	public PC.CAudioClipList _GrimeBustSFX;

	public Transform _Mesh;

	public Vector3 _DefaultPosition;

	public Vector3 _UsePosition;

	public Vector3 _UsePosition2;

	/// <summary>
	/// Detaches from its parent so it can move in world space through its rigidbody, and starts
	/// hidden and inactive until the tool draws it.
	/// </summary>
	private void Awake()
	{
		_Player = UnityEngine.Object.FindObjectOfType<pcPlayer>();
		_myRigidbody = GetComponent<Rigidbody>();
		transform.position = _TransformToFollow.position;
		_myCollider = GetComponent<Collider>();
		_RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
		_myCollider.enabled = false;
		_Mesh.localPosition = _DefaultPosition;
		_BroomVisuals.gameObject.SetActive(value: false);
		transform.parent = null;
		gameObject.SetActive(value: false);
	}

	private void OnTriggerEnter(Collider other)
	{
		pcGrime grime = other.GetComponent<pcGrime>();
		if (grime && !_Grimes.Contains(grime))
		{
			_Grimes.Add(grime);
		}
		Rigidbody attachedRigidbody = other.attachedRigidbody;
		if (!(attachedRigidbody != null))
		{
			return;
		}
		// Player-tagged bodies and bodies over the mass limit are never collected for pushing.
		if (attachedRigidbody.gameObject.CompareTag("Player"))
		{
			return;
		}
		if (attachedRigidbody.mass > _MaxRigidbodyWeightAllowed)
		{
			return;
		}
		// Kinematic bodies are made dynamic so the velocity set later moves them; this is not
		// undone on exit.
		if (attachedRigidbody.isKinematic)
		{
			attachedRigidbody.isKinematic = false;
		}
		if (!_Rigidbodies.Contains(attachedRigidbody))
		{
			_Rigidbodies.Add(attachedRigidbody);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		pcGrime grime = other.GetComponent<pcGrime>();
		if (grime && _Grimes.Contains(grime))
		{
			_Grimes.Remove(grime);
		}
		Rigidbody attachedRigidbody = other.attachedRigidbody;
		if (attachedRigidbody != null && !attachedRigidbody.gameObject.CompareTag("Player") && _Rigidbodies.Contains(attachedRigidbody))
		{
			_Rigidbodies.Remove(attachedRigidbody);
		}
	}

	private void ApplyRigidbodyForces()
	{
		float maxHeightAbovePlayer = 0.5f;
		// Below a small sweep speed the direction is reset and nothing is pushed.
		if (_VelocityDirection.magnitude < 0.005)
		{
			_VelocityDirection = Vector3.zero;
			return;
		}
		for (int i = 0; i < _Rigidbodies.Count; i++)
		{
			// Only bodies no more than 0.5 above the player's height are pushed, and their
			// velocity is replaced, not added to, with 4 units per second along the sweep.
			if (!(_Rigidbodies[i].position.y - _Player.transform.position.y > maxHeightAbovePlayer))
			{
				_Rigidbodies[i].velocity = _VelocityDirection.normalized * 4f;
			}
		}
	}

	private void OnEnable()
	{
		// Snaps to the target spot so the first FixedUpdate does not read a jump as a large
		// velocity.
		_myRigidbody.transform.position = _Player.transform.position + _Player.transform.forward * 1.6f;
		// Starting the clock at the cooldown lets the first moving tick trigger the brush effect.
		_VFXClock = _VFXClockCooldown;
		_BroomVisuals.gameObject.SetActive(value: true);
	}

	private void OnDisable()
	{
		if (_BroomVisuals)
		{
			_BroomVisuals.gameObject.SetActive(value: false);
		}
		Shutdown();
	}

	private void Shutdown()
	{
		_Mesh.localPosition = _DefaultPosition;
		_myCollider.enabled = false;
		_Rigidbodies.Clear();
		ClearGrimes();
	}

	private void ClearGrimes()
	{
		_Grimes.Clear();
	}

	private void FixedUpdate()
	{
		Vector3 targetPos = _Player.transform.position + _Player.transform.forward * 1.6f;
		// Speed of the target point over this step, horizontal only.
		Vector3 velocity = (targetPos - transform.position) / Time.deltaTime;
		velocity.y = 0f;
		if (_myBroom.IsBeingUsed)
		{
			// Frame-rate independent smoothing: with a 0.02 step the factor 1 - 0.0005^0.02 closes
			// about 0.14 of the gap per step.
			_VelocityDirection = Vector3.Lerp(_VelocityDirection, velocity, 1f - Mathf.Pow(0.0005f, Time.deltaTime));
			// Intensity rises with speed. At 5 units per second and a 0.02 step it gains 0.2,
			// minus the later decay of 0.02, so it nears 1 within about six steps.
			_VelocityMagnitude += velocity.magnitude * Time.deltaTime * 2f;
			_VelocityMagnitude = Mathf.Clamp01(_VelocityMagnitude);
		}
		else
		{
			_VelocityDirection = Vector3.zero;
			_VelocityMagnitude = 0f;
		}
		_BustClock -= Time.fixedDeltaTime;
		_BustSFXClock -= Time.fixedDeltaTime;
		// The VFX clock only advances while intensity is present, so brush effects pause when the
		// broom stands still.
		if (!(_VelocityMagnitude < 0.0004f))
		{
			_BroomClock -= Time.fixedDeltaTime;
			_VFXClock += Time.fixedDeltaTime;
			// Every 0.2 seconds, each tracked grime within height range takes 0.3 times the broom
			// size value, along with the sweep direction.
			if (_VelocityMagnitude >= 0.001f && _BustClock <= 0f)
			{
				_BustClock = _BustFrequency;
				for (int i = 0; i < _Grimes.Count; i++)
				{
					bool wasGrimeAlive = _Grimes[i].IsGrimeAlive;
					if (!(_Grimes[i].transform.position.y - _Player.transform.position.y > _BustGrimeHeightLimit))
					{
						_Grimes[i].OnHitByGrimeBuster(_BustAmountPerTick * _myBroom._Size.GetValue(), _VelocityDirection);
						// The bust sound plays when a hit changes the grime's alive state, at most
						// once per 0.2 seconds, with a random pitch between 0.6 and 1.
						if (_Grimes[i].IsGrimeAlive != wasGrimeAlive && _BustSFXClock <= 0f)
						{
							_BustSFXClock = _BustSFXFrequency;
							_GrimeBustSFX._Pitch = UnityEngine.Random.Range(_BustSFXPitchRange.x, _BustSFXPitchRange.y);
							_GrimeBustSFX.Play();
						}
					}
				}
			}
		}
		ApplyRigidbodyForces();
		_VelocityMagnitude = Mathf.MoveTowards(_VelocityMagnitude, 0f, Time.deltaTime);
		_myRigidbody.MovePosition(targetPos);
		_myRigidbody.MoveRotation(_Player.transform.rotation);
	}

	/// <summary>
	/// In toggle mode a release flips use; otherwise a press starts it and a release stops it. Only
	/// a change of state switches the collider and mesh pose, and stopping runs Shutdown to drop
	/// tracked objects.
	/// </summary>
	public void ToolUpdate()
	{
		bool wasBeingUsed = _myBroom.IsBeingUsed;
		if (_myBroom.UseShouldBeToggle)
		{
			if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool"))
			{
				_myBroom.SetIsBeingUsed(!_myBroom.IsBeingUsed);
			}
		}
		else
		{
			if (_RewiredPlayer.GetButtonDown("Use Tool"))
			{
				_myBroom.SetIsBeingUsed(inIsIt: true);
			}
			if (_RewiredPlayer.GetButtonUp("Use Tool"))
			{
				_myBroom.SetIsBeingUsed(inIsIt: false);
			}
		}
		if (wasBeingUsed != _myBroom.IsBeingUsed)
		{
			if (_myBroom.IsBeingUsed)
			{
				_Mesh.localPosition = _UsePosition;
				_myCollider.enabled = true;
			}
			else
			{
				Shutdown();
			}
		}
		// Each time the clock passes the cooldown, the mesh alternates between two use poses and
		// the two brush sounds alternate with it.
		if (_myBroom.IsBeingUsed && _VFXClock > _VFXClockCooldown)
		{
			_VFXClock = 0f;
			_BroomVFX.Play();
			if (_A)
			{
				_BrushSFXA.Play();
				_Mesh.localPosition = _UsePosition2;
				_A = false;
			}
			else
			{
				_Mesh.localPosition = _UsePosition;
				_BrushSFXB.Play();
				_A = true;
			}
		}
	}
}
