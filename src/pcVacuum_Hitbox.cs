/*
 * Swallows rigidbodies that touch the vacuum's trigger colliders, keeping them deactivated in a
 * list, and throws them back out while the secondary action is held, optionally aimed at a nearby
 * collection bin. Update copies the vacuum's primary and secondary use flags into _Active and
 * _ActiveSecondary: the first switches the colliders, and the second starts ejecting or resets the
 * eject state. FixedUpdate keeps the body on the followed transform. Each swallow or eject moves
 * the bag's scale up or down by _SizeChange, and SuckInEffect animates that change over 0.4
 * seconds. PenaltyEject releases up to 100 stored bodies behind the player in one call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using Rewired;
using Cinemachine;
using System.Linq;
using PC;

public class pcVacuum_Hitbox : MonoBehaviour
{
    public pcPlayer_Tool_Vacuum _myVacuum = null;

    public EZObjectPools.EZObjectPool _GatheredClusterPool = null;

    private pcPlayer _Player = null;

    public Transform _TransformToFollow = null;

    public Transform _AimCursor = null;

    private Rigidbody _myRigidbody = null;

    private Collider[] _myColliders = null;

    private Vector3 _VelocityDirection = Vector3.zero;

    private Player _RewiredPlayer = null;

    private pcVacuum_SuctionZone _mySuctionZone = null;

    /// <summary>
    /// OnTriggerEnter refuses new bodies once the list reaches this value. The suction zone also
    /// weakens its pull as the count nears it.
    /// </summary>
    public float MaxNumberOfSuckedUpRbs
    {
        get { return _myVacuum._Capacity.GetValue(); }
    }

    private pcGrime_GatheredCluster _GatheredCluster = null;

    /// <summary>
    /// The countdown drops by the frame time in Update, and the swallow sound plays only at or
    /// below zero, so it plays at most once per 0.05 seconds.
    /// </summary>
    private float _SuckupSFXCooldown = 0.05f;
    private float _SuckupSFXCooldownClock = 0f;

    public CAudioClipList _SuckUpSFX = null;

    /// <summary>
    /// _FullPoofClock counts up each running frame, and the full-bag sound and particles fire only
    /// after it passes 0.3 seconds. This limits the feedback while bodies keep touching a full bag.
    /// </summary>
    private float _FullPoofCooldown = 0.3f;
    private float _FullPoofClock = 0f;
    public CAudioClipList _EjectSFX = null;
    public CAudioClipList _FullSFX = null;

    public ParticleSystem _FullPoofVFX = null;

    public float _PenaltyEjectRandomVelocity = 3;

    /// <summary>
    /// SuckInEffect adds the two curves and scales the second by current capacity over level-0
    /// capacity.
    /// </summary>
    public AnimationCurve _SuckInCurve = null;
    public AnimationCurve _SuckInCurve2 = null;
    [Header("Eject Auot-Aim to Collection Bin")]
    public bool _EjectAutoAimOn = true;
    public float _EjectAutoAimMaxAngle = 45;
    public float _EjectAutoAimMaxDistance = 10;
    /// <summary>
    /// A bin within this distance is accepted at any angle.
    /// </summary>
    public float _EjectAutoAimMaxDistanceForAnyAngle = 1.5f;
    /// <summary>
    /// _SuckInClock rises from 0 to 1 at 2.5 per second, and the bag animates while it is below 1.
    /// Starting at 1 means nothing animates until the first swallow or eject.
    /// </summary>
    private float _SuckInClock = 1;

    /// <summary>
    /// _PreviousSize and _CurrentSize are the ends of the bag animation, and _TargetSize collects
    /// the growth from swallows.
    /// </summary>
    private Vector3 _PreviousSize = Vector3.one;
    private Vector3 _CurrentSize = Vector3.one;

    private Vector3 _TargetSize = Vector3.one;


    public float _MaximumWeightLimit = 10.0f;

    /// <summary>
    /// Bodies are always removed from the end, so the last one swallowed is the first ejected.
    /// </summary>
    private List<Rigidbody> _SuckedUpRbs = new List<Rigidbody>();

    public int _SuckedUpRbCount
    {
        get { return _SuckedUpRbs.Count; }
    }

    public Transform _VacuumBag = null;
    public Transform _EjectPoint = null;


    /// <summary>
    /// The cooldown starts at 0.2 and each ejected body takes twice the frame time off it. Once it
    /// is at or below zero, Eject releases several bodies per frame. Ending the hold puts it back
    /// to _MaxEjectCooldown.
    /// </summary>
    private float _EjectCooldown = 0.2f;
    private float _MaxEjectCooldown = 0.2f;

    /// <summary>
    /// Update lowers _EjectClock by the frame time, and Eject runs only at or below zero. Each
    /// ejection sets the clock to the current cooldown, so the gaps shrink as the cooldown drains.
    /// </summary>
    private float _EjectClock = 0f;
    private float _EjectSFXTime = 0.0f;

    private float _MinEjectSFXTime = 0.07f;

    /// <summary>
    /// The bin is found once per hold and kept until the hold ends or the hitbox is disabled.
    /// </summary>
    private PC.CleaningUp.pcCollectionBin _EjectAutoAimBin = null;


    /// <summary>
    /// Update recalculates _SizeChange every frame from the base value.
    /// </summary>
    private float _SizeChangeBaseValue = 0.005f;
    private float _SizeChange = 0.005f;

    private float _MaxSize = 5f;

    // ===

    #region Unity

    void Start()
    {
        // _Player and _mySuctionZone are the first instances found in the scene. The colliders
        // start off, so nothing is swallowed until Update sees the vacuum in use.
        _Player = FindObjectOfType<pcPlayer>();
        transform.position = _TransformToFollow.position;
        _myRigidbody = GetComponent<Rigidbody>();
        _myColliders = GetComponents<Collider>();
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        _mySuctionZone = FindObjectOfType<pcVacuum_SuctionZone>();
        ToggleColliders(false);
    }

    private bool _Active = false;
    private bool _ActiveSecondary = false;
    private void OnDisable()
    {
        // Clearing both flags makes Update detect the vacuum's state again after re-enabling and
        // turn the colliders back on if needed.
        _Active = false;
        _ActiveSecondary = false;
        ToggleColliders(false);

        _EjectCooldown = _MaxEjectCooldown;
        _EjectAutoAimBin = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only objects with a Rigidbody are swallowed. The player, anything heavier than
        // _MaximumWeightLimit, and objects whose lower-cased name starts with pcplayerpet_ are
        // skipped.
        Rigidbody otherRb = other.attachedRigidbody;
        if (otherRb != null)
        {
            if (otherRb.gameObject.CompareTag("Player"))
                return;
            if (otherRb.mass > _MaximumWeightLimit)
                return;
            if (otherRb.gameObject.name.ToLower().StartsWith("pcplayerpet_"))
                return;

            // A full bag only plays the throttled full sound and particles and leaves the body
            // where it is.
            if (_SuckedUpRbs.Count >= MaxNumberOfSuckedUpRbs)
            {
                if (_FullPoofClock > _FullPoofCooldown)
                {
                    _FullSFX._Pitch = Random.Range(0.95f, 1.05f);
                    _FullSFX.Play();
                    _FullPoofVFX.Play();
                    _FullPoofClock = 0;
                }
                return;
            }

            // The vacuum is told first. The body is then stored, stopped and hidden, and stays
            // that way until an eject method reactivates it.
            _myVacuum.OnSwallowRB(otherRb);

            _SuckedUpRbs.Add(otherRb);
            otherRb.velocity = Vector3.zero;
            otherRb.angularVelocity = Vector3.zero;

            otherRb.gameObject.layer = 6; // Vacuum Bag Layer
            otherRb.gameObject.SetActive(false);

            // Pot Belly Effect
            _TargetSize += Vector3.one * _SizeChange;
            // A new bag animation starts only if the clock has passed 0.3. It runs from one step
            // below the target to the target. Otherwise only _TargetSize grows and the running
            // animation keeps its ends. Example: with _SizeChange 0.005 and a target raised from
            // 1.000 to 1.005, the bag animates from 1.000 to 1.005.
            if (_SuckInClock > .3f)
            {
                _PreviousSize = _TargetSize - _SizeChange * Vector3.one;
                _CurrentSize = _TargetSize;
                _SuckInClock = 0;
            }
            // Once the size reaches _MaxSize on x, all three sizes are pinned there.
            if (_CurrentSize.x >= _MaxSize)
            {
                _TargetSize = Vector3.one * _MaxSize;
                _PreviousSize = _TargetSize - _SizeChange * Vector3.one;
                _CurrentSize = Vector3.one * _MaxSize;
            }


            if (_SuckupSFXCooldownClock <= .0f)
            {
                _SuckUpSFX.Play();
                _SuckupSFXCooldownClock = _SuckupSFXCooldown;
            }
        }
    }

    private void FixedUpdate()
    {
        // The hitbox body is moved to the followed transform every physics step.
        _myRigidbody.MovePosition(_TransformToFollow.position);
    }

    private void ToggleColliders(bool inToggle)
    {
        if (_myColliders != null)
        {
            for (int i = 0; i < _myColliders.Length; i++)
            {
                _myColliders[i].enabled = inToggle;
            }
        }
    }

    private void Update()
    {
        // A bigger capacity means smaller growth per body: 0.005 × level-0 capacity ÷ current
        // capacity, with the current value clamped to 0..5000. Example: level-0 capacity 50 and
        // current 100 give 50 / 100 × 0.005 = 0.0025 per body.
        _SizeChange = _myVacuum._Capacity.GetValueAtLevel(0) / Mathf.Clamp(_myVacuum._Capacity.GetValue(), 0, 5000) * _SizeChangeBaseValue;


        // While level logic is paused, the colliders are turned off and the eject state is
        // dropped. All clocks and input handling below are skipped.
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            if (_Active == true)
            {
                _Active = false;
                ToggleColliders(false);
            }

            if (_ActiveSecondary == true)
            {
                _ActiveSecondary = false;

                _EjectCooldown = _MaxEjectCooldown;
                _EjectAutoAimBin = null;
            }

            return;
        }

        float deltaTime = Time.deltaTime;

        // Sound and eject clocks only advance while level logic runs.
        _SuckupSFXCooldownClock -= deltaTime;
        _EjectClock -= deltaTime;
        _EjectSFXTime += deltaTime;
        _FullPoofClock += deltaTime;

        if (_myVacuum.IsBeingUsed != _Active)
        {
            if (_myVacuum.IsBeingUsed == true)
            {
                _Active = true;
                ToggleColliders(true);
            }
            else
            {
                _Active = false;
                ToggleColliders(false);
            }
        }

        if (_myVacuum.IsBeingUsedSecondary != _ActiveSecondary)
        {
            _ActiveSecondary = _myVacuum.IsBeingUsedSecondary;

            // Letting go resets the cooldown and forgets the bin, so the next hold starts with
            // single slow ejects and searches for a bin again.
            if (_ActiveSecondary == false)
            {
                _EjectCooldown = _MaxEjectCooldown;
                _EjectAutoAimBin = null;
            }
        }

        // Ejecting happens only while the secondary action is held and _EjectClock has run out.
        if (_ActiveSecondary == true && _EjectClock <= 0f)
        {
            Eject();
        }


        if (_SuckInClock < 1)
        {
            SuckInEffect();
        }
    }

    void SuckInEffect()
    {
        // At 2.5 per second the animation lasts 0.4 seconds. LerpUnclamped lets the summed curves
        // go outside 0..1, so the bag can overshoot either end before settling.
        _SuckInClock += Time.deltaTime * 2.5f;
        _SuckInClock = Mathf.Clamp01(_SuckInClock);

        if (_SuckInClock < 1)
        {
            _VacuumBag.transform.localScale = Vector3.LerpUnclamped(_PreviousSize, _CurrentSize, _SuckInCurve.Evaluate(_SuckInClock) + _SuckInCurve2.Evaluate(_SuckInClock) * (Mathf.Clamp(_myVacuum._Capacity.GetValue(), 0, 5000) / _myVacuum._Capacity.GetValueAtLevel(0)));
        }
        else
        {
            // When the clock reaches 1, the bag is set exactly to the current size.
            _VacuumBag.transform.localScale = _CurrentSize;
        }
    }
    public void PenaltyEject()
    {
        // Nothing is ejected without a player found in Start.
        if (_Player == null)
            return;

        // The loop takes the last-in body each time. Once the list is empty, LastOrDefault gives
        // null and the remaining passes only set _EjectClock.
        int perFrameToLimit = 100;
        // Every body appears at one point, one unit behind the player and two units up.
        Vector3 ejectPosition = _Player.transform.forward * -1f + _Player.transform.position + Vector3.up * 2f;


        for (int i = 0; i < perFrameToLimit; i++)
        {
            Rigidbody rb = _SuckedUpRbs.LastOrDefault();
            if (_SuckedUpRbs.Count > 0)
            {
                _SuckedUpRbs.RemoveAt(_SuckedUpRbs.Count - 1);
            }
            if (rb != null)
            {
                // _EjectSFXTime only advances in Update, so one call plays the eject sound at most
                // once.
                if (_EjectSFXTime >= _MinEjectSFXTime)
                {
                    _EjectSFX.Play();
                    _EjectSFXTime = 0;
                }

                // Each body is turned back into a moving, gravity-affected object with no drag and
                // no leftover motion before it is pushed.
                rb.transform.position = ejectPosition;

                rb.gameObject.layer = 6;
                rb.gameObject.SetActive(true);
                rb.useGravity = true;
                rb.isKinematic = false;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.drag = 0;
                // VelocityChange ignores mass. Each body gets an upward 1 plus random x and z in
                // -1..1, times _PenaltyEjectRandomVelocity. Example: (0.5, 1, -0.2) × 3 = (1.5, 3,
                // -0.6) m/s.
                rb.AddForce((Vector3.up + Vector3.right * Random.Range(-1f, 1f) + Vector3.forward * Random.Range(-1f, 1f)) * _PenaltyEjectRandomVelocity, ForceMode.VelocityChange);


                // Pot Belly Effect
                _PreviousSize = _CurrentSize;
                _CurrentSize -= Vector3.one * _SizeChange;
                // The bag never shrinks below 1. It is pinned there and animates from one step
                // above.
                if (_CurrentSize.x < 1f)
                {
                    _PreviousSize = Vector3.one + Vector3.one * _SizeChange;
                    _CurrentSize = Vector3.one;
                }

                // The target follows the shrink, so a later swallow grows from the new size.
                _TargetSize = _CurrentSize;

                _SuckInClock = 0f;

                // Components on the ejected object that handle MsgVacuumEjected are told about it;
                // objects without a handler are fine.
                rb.gameObject.SendMessage("MsgVacuumEjected", SendMessageOptions.DontRequireReceiver);
            }

            _EjectClock = _EjectCooldown;
        }
    }

    private void Eject()
    {
        // An empty bag ends the hold as if the button had been released.
        if (_SuckedUpRbs.Count <= 0)
        {
            _ActiveSecondary = false;

            _EjectCooldown = _MaxEjectCooldown;
            _EjectAutoAimBin = null;
            return;
        }

        float deltaTime = Time.deltaTime;

        int perFrameToLimit = 1;     // No spurr


        // Without a bin, bodies fly along the player's forward.
        Vector3 ejectDirection = _Player.transform.forward;

        if (_EjectAutoAimOn)
        {
            if (_EjectAutoAimBin == null)
            {
                _EjectAutoAimBin = FindCollectionBinForAutoAim();
            }

            if (_EjectAutoAimBin)
            {
                // The offset to the bin is not normalized, so a farther bin gets a harder throw.
                ejectDirection = _EjectAutoAimBin.transform.position - transform.position;
            }
        }

        // The direction is scaled by 1.75, lifted by one unit up, and doubled in AddForce.
        // Example: forward (0,0,1) gives a velocity change of (0, 2, 3.5).
        ejectDirection *= 1.75f;
        ejectDirection += Vector3.up;

        // While the cooldown is positive, one body goes per call. Once it has drained, the count
        // is frame time × 300 clamped to 0..20. Example: at 60 fps, 0.0167 × 300 rounds to 5
        // bodies per frame.
        if (_EjectCooldown <= 0f)
        {
            perFrameToLimit = Mathf.RoundToInt(deltaTime * 300);
            perFrameToLimit = Mathf.Clamp(perFrameToLimit, 0, 20);
        }

        for (int i = 0; i < perFrameToLimit; i++)
        {
            Rigidbody rb = _SuckedUpRbs.LastOrDefault();
            _EjectCooldown -= Time.deltaTime * 2;
            if (_SuckedUpRbs.Count > 0)
            {
                _SuckedUpRbs.RemoveAt(_SuckedUpRbs.Count - 1);
            }
            if (rb != null)
            {
                if (_EjectSFXTime >= _MinEjectSFXTime)
                {
                    _EjectSFX.Play();
                    _EjectSFXTime = 0;
                }

                // Ejected bodies appear at _EjectPoint, unlike PenaltyEject, which uses the spot
                // behind the player.
                rb.transform.position = _EjectPoint.transform.position;

                rb.gameObject.layer = 6;
                rb.gameObject.SetActive(true);
                rb.useGravity = true;
                rb.isKinematic = false;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.drag = 0;
                rb.AddForce(ejectDirection * 2f, ForceMode.VelocityChange);

                // Pot Belly Effect
                _PreviousSize = _CurrentSize;
                _CurrentSize -= Vector3.one * _SizeChange;
                if (_CurrentSize.x < 1f)
                {
                    _PreviousSize = Vector3.one + Vector3.one * _SizeChange;
                    _CurrentSize = Vector3.one;
                }

                _TargetSize = _CurrentSize;
                _SuckInClock = 0f;

                rb.gameObject.SendMessage("MsgVacuumEjected", SendMessageOptions.DontRequireReceiver);
                // The vacuum is told after the object's own message handlers have run.
                _myVacuum.OnEjectRB(rb);
            }
            _EjectClock = _EjectCooldown;
        }
    }

    private PC.CleaningUp.pcCollectionBin FindCollectionBinForAutoAim()
    {
        // Checks every bin in the scene and keeps the nearest one within _EjectAutoAimMaxDistance.
        // Distances are compared squared and measured from the vacuum. Returns null when no bin
        // qualifies.
        PC.CleaningUp.pcCollectionBin[] bins = FindObjectsOfType<PC.CleaningUp.pcCollectionBin>();
        float sqrMaxDistance = _EjectAutoAimMaxDistance * _EjectAutoAimMaxDistance;
        float sqrDistanceAngleAmmend = _EjectAutoAimMaxDistanceForAnyAngle * _EjectAutoAimMaxDistanceForAnyAngle;
        PC.CleaningUp.pcCollectionBin found = null;
        // Because bins are compared with <=, an equally near later bin replaces an earlier one.
        float bestDist = 9999999f;

        for (int i = 0; i < bins.Length; i++)
        {
            PC.CleaningUp.pcCollectionBin bin = bins[i];
            Vector3 delta = (bin.transform.position - _myVacuum.transform.position);
            float sqrDist = delta.sqrMagnitude;
            if (sqrDist <= sqrMaxDistance && sqrDist <= bestDist)
            {
                if (sqrDist <= sqrDistanceAngleAmmend)
                {
                    // Allow to auto aim w/o correct angle to adjust for any shift in player while picking up item
                }
                else
                {
                    // The height difference is dropped from the bin's offset before the angle test
                    // against the vacuum's forward.
                    delta.y = 0f;
                    if (Vector3.Angle(_myVacuum.transform.forward, delta) > _EjectAutoAimMaxAngle)
                        continue;
                }

                found = bin;
                bestDist = sqrDist;
            }
        }
        return found;
    }
    #endregion
}
