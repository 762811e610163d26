/*
 * Runs a zombie state machine driven by the level update. The zombie idles or wanders near its
 * spawn point and switches to spotting when its vision cone sees the player. It chases once the
 * player has been seen long enough, then attacks when close, dealing one delayed hit per attack by
 * sending the player a message. Damage and death arrive as messages that force a flinch or a
 * one-way dying state. Outside callers can send it to a point or back to idle.
 */
using PC;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcZombie : pcLevelMonoBehavior
{
	public enum EBehavior
	{
		Idle = 0,
		WalkAround = 1,
		SpottingPlayer = 2,
		ChasePlayer = 3,
		AttackPlayer = 4,
		DamagedFlinch = 5,
		Dying = 6,
		WalkToPoint = 7,
		RunToPoint = 8
	}

	protected Animator _myAnimator;

	protected pcCreatureWalker _myWalker;

	[Header("Idle Behavior")]
	public bool _ReturnToSpawnPos = true;

	public float _WalkAroundRadius = 5f;

	public EBehavior _DefaultBehavior;

	public bool _ChasePlayer = true;

	public float _DetectionTimeToChase = 1f;

	public bool _AlertedByPlayerCroak = true;

	public float _PlayerCroakAlertDistance = 10f;

	[Header("Detect Player")]
	public pcVisionConeDetectPlayer _myVisionCone;

	[Header("Chase Player")]
	public float _ChaseRange = 8f;

	public bool _ChaseIsRun = true;

	[Header("Keep zombies from strating too far out")]
	public bool _LimitMaxDistanceFromSpawn = true;

	public float _MaxDistanceFromSpawn = 20f;

	[Header("Attack")]
	public float _AttackRange = 2f;

	public float _AttackDuration = 2f;

	public CAudioClipList _AttackSFX;

	private float _AttackTimer;

	[Header("Damage Player")]
	public float _DamageDelay = 0.75f;

	public float _DamageRange = 1.5f;

	public float _DamageImpactForce = 10f;

	private bool _HasDealthDamageThisAttack;

	public CAudioClipList _DamageHitSFX;

	public ParticleSystem _DamageHitVFX;

	private Vector3 _RunToPoint = Vector3.zero;

	private Vector3 _WalkToPoint = Vector3.zero;

	[Header("Anims")]
	public float _AnimCrossfadeTime = 0.1f;

	[Header("Groans")]
	public AudioSource _myGroanAudioSource;

	public AudioClip[] _GroanSFX;

	public float _GroanInterval = 5f;

	[Header("Flinch when Damaged?")]
	public bool _FlinchWhenDamaged = true;

	public float _FlinchDuration = 1f;

	private float _FlinchTimer;

	[Header("Water Knockback")]
	private float _WaterKnockback = 1f;

	protected GameObject _PlayerGO;

	private Vector3 _SpawnPos;

	protected EBehavior _Behavior;

	public bool IsDyingOrDead
	{
		get;
		private set;
	}

	protected void Awake()
	{
		_Behavior = _DefaultBehavior;
		_myAnimator = K.Unity.GetThisOrChildComponentRecursive<Animator>(gameObject, null);
		_myWalker = base.GetComponent<pcCreatureWalker>();
		_SpawnPos = transform.position;
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
	}

	public override void OnLevelStart()
	{
		// A random first delay keeps zombies that start together from groaning in unison.
		InvokeRepeating("PlayGroanSFX", Random.Range(0f, _GroanInterval), _GroanInterval);
	}

	private void OnDestroy()
	{
	}

	protected void PlayGroanSFX()
	{
		if (_myGroanAudioSource && _GroanSFX.Length > 0)
		{
			_myGroanAudioSource.clip = K.Utils.ArrayRandomElement<AudioClip>(_GroanSFX);
			_myGroanAudioSource.Play();
		}
	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();
		if (IsDyingOrDead)
		{
			return;
		}
		// The leash compares squared distances; with a limit of 20, the threshold is 400. It never
		// fires during the default behaviour, so that behaviour's own movement is not cut off.
		if (_LimitMaxDistanceFromSpawn && (transform.position - _SpawnPos).sqrMagnitude > _MaxDistanceFromSpawn * _MaxDistanceFromSpawn && _Behavior != _DefaultBehavior)
		{
			_myWalker.Stop(true);
			_Behavior = _DefaultBehavior;
			return;
		}
		// Distance is measured from the vision cone when there is one, otherwise from the body.
		// With no player object it falls back to 99999, so a chasing zombie gives up.
		Vector3 toPlayer = (_PlayerGO ? (_PlayerGO.transform.position - (_myVisionCone ? _myVisionCone.transform.position : transform.position)) : Vector3.zero);
		float distToPlayer = (_PlayerGO ? toPlayer.magnitude : 99999f);
		if (_Behavior == EBehavior.Idle)
		{
			if (_ReturnToSpawnPos)
			{
				// The walk to spawn is re-issued every frame while idle, so the zombie keeps
				// heading home.
				_myWalker.WalkTo(_SpawnPos);
			}
			DetectPlayer();
		}
		else if (_Behavior == EBehavior.RunToPoint)
		{
			_myWalker.RunTo_SameY(_RunToPoint);
		}
		else if (_Behavior == EBehavior.WalkToPoint)
		{
			_myWalker.WalkTo_SameY(_WalkToPoint);
		}
		else if (_Behavior == EBehavior.WalkAround)
		{
			// A new wander target is picked only when the previous one is reached or none exists.
			// The random y is overwritten so the target stays at ground height.
			if (_myWalker.HasReachedDestination || !_myWalker.HasDestination)
			{
				Vector3 wanderTarget;
				if (_ReturnToSpawnPos)
				{
					wanderTarget = _SpawnPos + Random.insideUnitSphere * _WalkAroundRadius;
					wanderTarget.y = _SpawnPos.y;
				}
				else
				{
					wanderTarget = transform.position + Random.insideUnitSphere * _WalkAroundRadius;
					wanderTarget.y = transform.position.y;
				}
				_myWalker.WalkTo(wanderTarget);
			}
			DetectPlayer();
		}
		else if (_Behavior == EBehavior.SpottingPlayer)
		{
			if (_myVisionCone)
			{
				// Spotting lasts until the cone has seen the player for longer than
				// _DetectionTimeToChase (for example, over 1 s), and ends as soon as sight is
				// lost. Without a cone, the zombie returns to its default behaviour at once.
				if (_myVisionCone.DurationPlayerVisible > _DetectionTimeToChase)
				{
					_Behavior = EBehavior.ChasePlayer;
				}
				else if (!_myVisionCone.IsPlayerVisible)
				{
					_Behavior = _DefaultBehavior;
				}
			}
			else
			{
				_Behavior = _DefaultBehavior;
			}
		}
		else if (_Behavior == EBehavior.ChasePlayer)
		{
			// The chase range is checked before the attack range. With the defaults, a player 9
			// units away ends the chase and one 1.5 units away triggers an attack.
			if (distToPlayer > _ChaseRange)
			{
				_myWalker.Stop(true);
				_Behavior = _DefaultBehavior;
			}
			else if (distToPlayer < _AttackRange)
			{
				_myWalker.Stop(true);
				_Behavior = EBehavior.AttackPlayer;
				_myAnimator.SetTrigger("AttackPlayer");
				// Resetting the timer and the damage flag here limits each attack to at most one
				// hit.
				_AttackTimer = 0f;
				_HasDealthDamageThisAttack = false;
				if (_AttackSFX != null)
				{
					_AttackSFX.Play3D(transform.position);
				}
			}
			else if (_ChaseIsRun)
			{
				_myWalker.RunTo_SameY(_PlayerGO.transform.position);
			}
			else
			{
				_myWalker.WalkTo_SameY(_PlayerGO.transform.position);
			}
		}
		else if (_Behavior == EBehavior.AttackPlayer)
		{
			_AttackTimer += Time.deltaTime;
			// Attack timeline with the defaults: the zombie turns toward the player until 0.75 s
			// and makes one damage check at 0.75 s within 1.5 units. It keeps turning until 2 s,
			// then chases if the player is still visible or reverts.
			if (_AttackTimer >= _AttackDuration)
			{
				if (_myVisionCone && _myVisionCone.IsPlayerVisible)
				{
					_Behavior = EBehavior.ChasePlayer;
				}
				else
				{
					_Behavior = _DefaultBehavior;
				}
			}
			else if (!_HasDealthDamageThisAttack && _AttackTimer >= _DamageDelay)
			{
				_HasDealthDamageThisAttack = true;
				if (distToPlayer < _DamageRange)
				{
					if (_DamageHitSFX != null)
					{
						_DamageHitSFX.Play3D(transform.position);
					}
					if (_DamageHitVFX != null)
					{
						_DamageHitVFX.transform.position = _PlayerGO.transform.position;
						_DamageHitVFX.Play();
					}
					// Damage is delivered by message, so a player without a handler is not
					// affected.
					_PlayerGO.SendMessage("MsgPlayerHitByZombie", SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				_myWalker.RotateTowardsIncremental_SameY(_PlayerGO.transform.position, Time.deltaTime);
			}
		}
		else if (_Behavior == EBehavior.DamagedFlinch)
		{
			// A flinch holds the zombie for _FlinchDuration, then returns it to its default
			// behaviour rather than to its earlier state.
			_FlinchTimer += Time.deltaTime;
			if (_FlinchTimer > _FlinchDuration)
			{
				_FlinchTimer = 0f;
				_Behavior = _DefaultBehavior;
			}
		}
		if (_myAnimator)
		{
			_myAnimator.SetBool("IsRunning", _myWalker.IsRunning);
			_myAnimator.SetFloat("Speed", _myWalker.CurrentSpeed / _myWalker.CurrentMaxSpeed);
		}
	}

	private void DetectPlayer()
	{
		if (!_ChasePlayer || _PlayerGO == null)
		{
			return;
		}
		if (_myVisionCone && _myVisionCone.IsPlayerVisible)
		{
			_Behavior = EBehavior.SpottingPlayer;
			_myWalker.Stop(true);
		}
	}

	public void MakeFlinch()
	{
		if (IsDyingOrDead)
		{
			return;
		}
		// Repeat damage during a flinch does not restart the flinch timer.
		if (_Behavior == EBehavior.DamagedFlinch)
		{
			return;
		}
		_Behavior = EBehavior.DamagedFlinch;
		_FlinchTimer = 0f;
		_myWalker.Stop(true);
		this.PlayGroanSFX();
		_myAnimator.SetTrigger("GotDamaged");
	}

	public void MsgDamagableGotDamage(GameObject inAttacker = null)
	{
		if (IsDyingOrDead)
		{
			return;
		}
		if (_FlinchWhenDamaged)
		{
			this.MakeFlinch();
		}
	}

	public void MsgDamagableDied(GameObject inAttacker = null)
	{
		if (IsDyingOrDead)
		{
			return;
		}
		// Set first so that later damage, flinch and update calls are ignored. CancelInvoke stops
		// the repeating groans, and IZombieDying listeners are then notified.
		IsDyingOrDead = true;
		_Behavior = EBehavior.Dying;
		_myWalker.Stop(true);
		this.PlayGroanSFX();
		_myAnimator.SetTrigger("Dying");
		base.CancelInvoke();
		pcEventSystem.Execute<IZombieDying>(delegate(IZombieDying i, BaseEventData d)
		{
			i.OnZombieDying(this);
		});
	}

	private void DestroyMyselfBaby()
	{
		Object.Destroy(gameObject);
	}

	public void OnHitByCleaningBlob()
	{
		// No knockback while running to a point. Otherwise the zombie plays the hit animation and
		// is pushed horizontally away from the player with strength _WaterKnockback (1).
		if (_Behavior == EBehavior.RunToPoint)
		{
			return;
		}
		_myAnimator.CrossFadeInFixedTime("GotDamaged", 0.25f);
		Vector3 knockbackDir = transform.position - _PlayerGO.transform.position;
		knockbackDir.y = 0f;
		knockbackDir = knockbackDir.normalized;
		_myWalker.AddForce(knockbackDir * _WaterKnockback);
	}

	public bool IsGettingHitByForce()
	{
		return _myWalker.HasAddedForce;
	}

	public void ResetWalkerVelocity()
	{
		_myWalker.ResetForce();
		_myWalker.Stop(false);
	}

	/// <summary>
	/// Unlike WalkToPoint, this only stores the target; OnLevelUpdate drives the walker from the
	/// next tick onward.
	/// </summary>
	public void RunToPoint(Vector3 point)
	{
		_Behavior = EBehavior.RunToPoint;
		_RunToPoint = point;
	}

	public void WalkToPoint(Vector3 point)
	{
		_Behavior = EBehavior.WalkToPoint;
		_WalkToPoint = point;
		_myWalker.WalkTo_SameY(point);
	}

	public void MakeIdle()
	{
		_myAnimator.SetBool("IsRunning", false);
		_myAnimator.SetFloat("Speed", 0f);
		_Behavior = EBehavior.Idle;
		_myWalker.Stop(true);
	}
}
