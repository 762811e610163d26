/*
 * A wandering car run by a behaviour state machine in OnLevelUpdate, with all movement done
 * through pcCreatureWalker. It idles or wanders near its spawn and watches its vision cone. Once
 * the player has been seen long enough, it screams, shakes its alert marker and runs away until it
 * is out of range. It flinches on damage and stops for good when it dies. Outside code can send it
 * to a point. Touching the player, a suction zone or a broom hitbox turns it into flung physics
 * trash. At level start, a repeating invoke begins playing random car sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using K;
using PC;
using Rewired;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class pcLivingCar : pcLevelMonoBehavior
{
    protected pcCreatureWalker _myWalker;

    public enum EBehavior
    {
        Idle,
        WalkAround,
        SpottingPlayer,
        RunAway,
        DamagedFlinch,
        /// <summary>
        /// OnLevelUpdate returns early once IsDyingOrDead is set, so no branch handles Dying.
        /// </summary>
        Dying,

        WalkToPoint,
        RunToPoint,
    };

    public EBehavior _DefaultBehavior = EBehavior.Idle;

    /// <summary>
    /// A value of 0 or less turns this cull off. Otherwise, a car farther away than this does no
    /// behaviour work at all, so flinch and run-away timers freeze.
    /// </summary>
    public float _UpdateProximityToPlayer = 15.0f;

    //// Idle Behavior (Necessities)
    [Header("Idle Behavior")]
    public bool _ReturnToSpawnPos = true;
    public float _WalkAroundRadius = 5.0f;

    // Detect Player
    [Header("Detect Player")]
    public pcVisionConeDetectPlayer _myVisionCone;
    public bool _RunFromPlayer = true;
    public float _DetectionTimeToChase = 1.0f;

    // Player Croak L/R
    public bool _AlertedByPlayerCroak = true;
    public float _PlayerCroakAlertDistance = 10.0f;

    //// Run Away From Player (Optional)
    [Header("Run Away From Player")]
    public float _RunAwayRange = 8.0f;
    public bool _ChaseIsRun = true;

    [Header("SFX")]
    public AudioSource _myCarAudioSource;
    public AudioClip[] _CarSFX;
    public PC.CAudioClipList _CrashSFX;
    public PC.CAudioClipList _ScreamSFX;

    [Header("Keep Cars from strating too far out")]
    public bool _LimitMaxDistanceFromSpawn = true;
    public float _MaxDistanceFromSpawn = 20.0f;

    private Vector3 _RunToPoint = Vector3.zero;
    private Vector3 _WalkToPoint = Vector3.zero;

    private float _FlinchTimer;

    public float _SFXInterval = 5.0f;

    ////
    [Header("Flinch when Damaged?")]
    public bool _FlinchWhenDamaged = true;
    public float _FlinchDuration = 1.0f;

    [Header("Water Knockback")]
    private float _WaterKnockback = 1.0f;

    //// Trash RB
    [Header("Trash RB")]
    public Rigidbody _TrashRB;
    public Transform _CarMesh;

    [Header("Alert")]
    public Transform _ExclamationPointHolder;
    public ParticleSystem _ExclamationParticleSystem;

    private float _RunAwayPointInterval = 1.0f;
    private float _RunAwayPointClock = 0.0f;
    /// <summary>
    /// While running away, the target is recomputed every _RunAwayPointInterval seconds instead of
    /// every frame.
    /// </summary>
    private Vector3 _RunAwayPoint = Vector3.zero;

    private MeshRenderer[] _MeshVariants;

    /// <summary>
    /// This is only ever set, by MsgDamagableDied. Nothing shown clears it.
    /// </summary>
    public bool IsDyingOrDead { get; private set; }

    protected GameObject _PlayerGO;

    private Vector3 _SpawnPos;

    protected EBehavior _Behavior = EBehavior.Idle;

    private void Scream()
    {
        _ScreamSFX.Play3D(transform.position);
    }

    //// I hit the player.  Delete me.  Create Duplicate
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            CreateTrashDuplicate();
        }

        // Colliders on layer 11 count only when their attached rigidbody has a suction zone, or
        // when the collider itself has a broom hitbox.
        if (other.gameObject.layer == 11)
        {
            var rb = other.attachedRigidbody;
            if (rb && rb.GetComponent<pcVacuum_SuctionZone>())
            {
                // The true argument reverses the sideways push toward the player and halves it.
                CreateTrashDuplicate(true);
                return;
            }

            if (other.GetComponent<pcBroom_Hitbox>())
            {
                CreateTrashDuplicate();
                return;
            }

        }

    }

    private void CreateTrashDuplicate(bool suckIn = false)
    {
        _CrashSFX.Play3D(transform.position);

        // Example: a car 4 units east of the player gets forceDir (1,0,0). It receives an impulse
        // of 6 up, 2 east, and a torque of 30 about +x. When sucked in, it gets 3 up, 1 west and a
        // torque of 15 about -x. If the car and the player share the same x and z, Normalize gives
        // zero and only the upward push is left.
        Vector3 forceDir = transform.position - _PlayerGO.transform.position;
        forceDir.y = 0.0f;
        forceDir.Normalize();
        Vector3 upForce = Vector3.up * 6;

        if (suckIn)
        {
            forceDir = forceDir * -0.5f;
            upForce = upForce * 0.5f;
        }

        // The visible mesh moves under the trash body, and the trash body leaves this hierarchy.
        // Deactivating the car at the end would otherwise hide both.
        _CarMesh.parent = _TrashRB.transform;

        _TrashRB.transform.parent = null;
        _TrashRB.gameObject.SetActive(true);
        _TrashRB.AddForce(upForce, ForceMode.Impulse);
        _TrashRB.AddForce(forceDir * 2, ForceMode.Impulse);

        _TrashRB.AddTorque(forceDir * 30, ForceMode.Impulse);

        gameObject.SetActive(false);
    }

    protected void Awake()
    {
        _Behavior = _DefaultBehavior;

        _myWalker = GetComponent<pcCreatureWalker>();

        _SpawnPos = transform.position;

        // The player is looked up once by tag. Distance checks, push directions and flee
        // directions all measure from it.
        _PlayerGO = GameObject.FindGameObjectWithTag("Player");

        _MeshVariants = _CarMesh.GetComponentsInChildren<MeshRenderer>();
        // Only one child renderer stays active, chosen uniformly.
        int index = Random.Range(0, _MeshVariants.Length);

        for (int i = 0; i < _MeshVariants.Length; i++)
        {
            if (i == index)
            {
                _MeshVariants[i].gameObject.SetActive(true);
            }
            else
            {
                _MeshVariants[i].gameObject.SetActive(false);
            }
        }
    }

    public override void OnLevelStart()
    {

        // The first call comes after a random delay of 0 to _SFXInterval seconds, then repeats
        // every _SFXInterval seconds, so cars fall out of step. The CancelInvoke in
        // MsgDamagableDied stops it.
        InvokeRepeating("PlayCarSFX", Random.Range(0, _SFXInterval), _SFXInterval);
    }

    private void OnDestroy()
    {
    }

    protected void PlayCarSFX()
    {
        if (_myCarAudioSource && _CarSFX.Length > 0)
        {
            _myCarAudioSource.clip = Utils.ArrayRandomElement(_CarSFX);
            _myCarAudioSource.Play();
        }
    }

    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();

        if (IsDyingOrDead)
        {
            return;
        }

        // This distance serves both the proximity cull and the RunAway exit test.
        float distToPlayer = Math.DistanceXZ(transform.position, _PlayerGO.transform.position);

        // Dont update if were far away from the player
        if (_UpdateProximityToPlayer > 0.0f && distToPlayer > _UpdateProximityToPlayer)
        {
            return;
        }

        if (_LimitMaxDistanceFromSpawn)
        {
            Vector3 distToSpawn = transform.position - _SpawnPos;
            // The check compares squared values. For example, a 20 unit limit is checked as 400.
            // Only cars outside their default behaviour are reset; that includes RunToPoint and
            // WalkToPoint. A car already in its default behaviour keeps going.
            if (distToSpawn.sqrMagnitude > _MaxDistanceFromSpawn * _MaxDistanceFromSpawn)
            {
                if (_Behavior != _DefaultBehavior)
                {
                    _myWalker.Stop();
                    _Behavior = _DefaultBehavior;
                    return;
                }

            }
        }

        if (_Behavior == EBehavior.Idle)
        {
            if (_ReturnToSpawnPos)
            {
                // This is issued every frame, so an idle car keeps heading back to its spawn.
                _myWalker.WalkTo(_SpawnPos);
            }
            DetectPlayer();
        }

        else if (_Behavior == EBehavior.RunToPoint)
        {
            // The point behaviours issue their target every frame and never call DetectPlayer, so
            // a car sent to a point ignores the player.
            _myWalker.RunTo_SameY(_RunToPoint);
        }
        else if (_Behavior == EBehavior.WalkToPoint)
        {
            _myWalker.WalkTo_SameY(_WalkToPoint);
        }
        else if (_Behavior == EBehavior.WalkAround) // Walk Around
        {
            if (_myWalker.HasReachedDestination || !_myWalker.HasDestination)
            {
                Vector3 point;
                if (_ReturnToSpawnPos)
                {
                    // insideUnitSphere times the radius, with y flattened, gives a point within
                    // _WalkAroundRadius horizontally. A new point is picked only when the walker
                    // has arrived or has no destination.
                    point = _SpawnPos + Random.insideUnitSphere * _WalkAroundRadius;
                    point.y = _SpawnPos.y;
                }
                else
                {
                    point = transform.position + Random.insideUnitSphere * _WalkAroundRadius;
                    point.y = transform.position.y;
                }
                _myWalker.WalkTo(point);
            }
            DetectPlayer();
        }
        else if (_Behavior == EBehavior.SpottingPlayer) // hold for a couple seconds to start chasing
        {
            if (_myVisionCone)
            {
                // After a couple of seconds the player is within vision, the foe runs away
                if (_myVisionCone.DurationPlayerVisible > _DetectionTimeToChase)
                {
                    StartCoroutine(ExclamationPointShake());

                    _Behavior = EBehavior.RunAway;
                    // Setting the clock to zero makes the first RunAway frame pick a target at
                    // once.
                    _RunAwayPointClock = 0.0f;

                    Scream();
                }
                else if (!_myVisionCone.IsPlayerVisible) // no longer seeing player
                {
                    _Behavior = _DefaultBehavior;
                }

            }
            else
            {
                _Behavior = _DefaultBehavior;
            }
        }
        else if (_Behavior == EBehavior.RunAway)          // Run Away From Player
        {
            // Away from player
            if (distToPlayer > _RunAwayRange)
            {
                _myWalker.Stop();
                _Behavior = _DefaultBehavior;
                return;
            }
            else
            {
                if (_RunAwayPointClock <= 0.0f)
                {
                    // Example: player at the origin and car at (3,0,4). The unit direction
                    // (0.6,0,0.8) is scaled by 8 to (4.8,0,6.4), so the target is (7.8,y,10.4).
                    Vector3 vec = transform.position - _PlayerGO.transform.position;
                    vec.y = 0.0f;
                    vec.Normalize();
                    vec = vec * 8.0f;

                    _RunAwayPoint = transform.position + vec;
                    _RunAwayPointClock = _RunAwayPointInterval;
                }
                else
                {
                    _RunAwayPointClock -= Time.deltaTime;
                }

                if (_ChaseIsRun)
                {
                    _myWalker.RunTo(_RunAwayPoint);
                }
                else
                {
                    _myWalker.WalkTo(_RunAwayPoint);
                }
            }

        }
        else if (_Behavior == EBehavior.DamagedFlinch)
        {
            // The walker was stopped in MakeFlinch and nothing gets reissued here, so the car
            // stands still for _FlinchDuration and then goes back to its default behaviour.
            _FlinchTimer += Time.deltaTime;
            if (_FlinchTimer > _FlinchDuration)
            {
                _FlinchTimer = 0.0f;
                _Behavior = _DefaultBehavior;
            }
        }


    }

    /// <summary>
    /// For 2 seconds, the alert holder's local position is moved every 0.05 s to a random offset
    /// within ±0.08 on x and z. Unity stops this coroutine if the car is deactivated.
    /// </summary>
    IEnumerator ExclamationPointShake()
    {
        _ExclamationParticleSystem.Play();

        float clock = 0.0f;

        float currentShakePositionChangeTimer = 0.0f;
        float shakeInterval = 0.05f;
        float shakeAmount = 0.08f;

        while (clock < 2.0f)
        {
            clock += Time.deltaTime;

            currentShakePositionChangeTimer -= Time.deltaTime;
            if (currentShakePositionChangeTimer <= 0.0f)
            {
                currentShakePositionChangeTimer = shakeInterval;

                float randomOffsetX = Random.Range(-shakeAmount, shakeAmount);
                float randomOffsetZ = Random.Range(-shakeAmount, shakeAmount);
                _ExclamationPointHolder.localPosition = new Vector3(randomOffsetX, 0.0f, randomOffsetZ);
            }

            yield return null;
        }

    }

    private void DetectPlayer()
    {
        if (!_RunFromPlayer || (_PlayerGO == null))
        {
            return;
        }

        if (_myVisionCone && _myVisionCone.IsPlayerVisible)
        {
            // The walker is stopped here, and the visible-time check happens in the SpottingPlayer
            // branch.
            _Behavior = EBehavior.SpottingPlayer;
            _myWalker.Stop();
        }

    }

    public void MakeFlinch()
    {
        if (IsDyingOrDead)
        {
            return;
        }

        // Hits during a flinch are ignored, so repeated damage does not restart the flinch timer.
        if (_Behavior == EBehavior.DamagedFlinch)
        {
            return;
        }
        _Behavior = EBehavior.DamagedFlinch;
        _FlinchTimer = 0.0f;
        _myWalker.Stop();
    }

    public void MsgDamagableGotDamage(GameObject inAttacker = null)
    {
        if (IsDyingOrDead)
        {
            return;
        }

        if (_FlinchWhenDamaged)
        {
            MakeFlinch();
        }
    }

    public void MsgDamagableDied(GameObject inAttacker = null)
    {
        if (IsDyingOrDead)
        {
            return;
        }

        IsDyingOrDead = true;
        _Behavior = EBehavior.Dying;
        _myWalker.Stop();
        // CancelInvoke with no arguments stops every invoke on this component, including the
        // repeating PlayCarSFX.
        CancelInvoke();
    }

    private void DestroyMyselfBaby()
    {
        Destroy(gameObject);
    }

    //// WATER STUFF
    public void OnHitByCleaningBlob()
    {
        // Dont get ejected when we are going to goal.
        if (_Behavior == EBehavior.RunToPoint)
        {
            return;
        }

        // The push points away from the player on the horizontal plane, with strength
        // _WaterKnockback. Cars heading to a goal with RunToPoint skip it.
        Vector3 vec = transform.position - _PlayerGO.transform.position;
        vec.y = 0.0f;
        vec = vec.normalized;
        _myWalker.AddForce(vec * _WaterKnockback);
    }

    public bool IsGettingHitByForce()
    {
        return _myWalker.HasAddedForce;
    }

    public void ResetWalkerVelocity()
    {
        _myWalker.ResetForce();
        // This clears both the added force and the current destination, so the walker comes to a
        // full stop.
        _myWalker.Stop(false);
    }

    public void RunToPoint(Vector3 point)
    {
        // This only sets the state. The walker first gets the target on the next OnLevelUpdate
        // that gets past the proximity cull.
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
        _Behavior = EBehavior.Idle;
        _myWalker.Stop();
    }
}
