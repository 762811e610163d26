/*
 * Turns a snowman into a breakable vacuum pickup. While its middle and bottom pieces are both
 * kinematic nothing happens. Once either becomes non-kinematic, each frame switches all four
 * rigidbodies to dynamic with gravity, and the first such frame starts the break effects. After
 * 0.5s broken, the snowman can be collected: whenever the player's vacuum is in use and the player
 * is within 1.5 units, it grants one bonus, plays the suck-up sound and deactivates itself.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PC;

public class pcXmas_SnowmanBehavior : pcVacuum_Suckable
{
    bool _Broken;
    Transform _Player;
    pcPlayer_Tool_Vacuum _PlayerVacuum;
    float _SuckedAmount;
    float _SuckedThreshold = 1f;
    float _DeadRequiredTimeBeforeSuckUp = 0.5f;

    public float _ShakeAmount = 0.2f;

    public ParticleSystem _DeathParticle;

    public CAudioClipList _MagicSpellSFX;
    public CAudioClipList _ScreamSFX;
    public CAudioClipList _SuckUpSFX;

    public Rigidbody _AttachedMiddleRigidbody;
    public Rigidbody _AttachedRigidbodyBottom;
    public Rigidbody _HatRigidbody;

    Rigidbody _myRigidbody;
    

    float _DeadClock;
    bool _CanBeSucked;
    bool _Sucked;

    /// <summary>
    /// The player, the vacuum and this object's Rigidbody must all exist when Start runs; Update
    /// uses them without checks.
    /// </summary>
    private void Start()
    {
        _Player = FindObjectOfType<pcPlayer>().transform;
        _PlayerVacuum = FindObjectOfType<pcPlayer_Tool_Vacuum>();
        _myRigidbody = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // This block runs again every frame after the break, but TriggerAwake returns early once
        // _Broken is set.
        if(!_AttachedMiddleRigidbody.isKinematic || !_AttachedRigidbodyBottom.isKinematic)
        {
            _myRigidbody.useGravity = true;
            _myRigidbody.isKinematic = false;

            _HatRigidbody.useGravity = true;
            _HatRigidbody.isKinematic = false;

            _AttachedMiddleRigidbody.isKinematic = false;
            _AttachedRigidbodyBottom.isKinematic = false;
            _AttachedMiddleRigidbody.useGravity = true;
            _AttachedRigidbodyBottom.useGravity = true;

            TriggerAwake();
        }

        if (_Broken)
        {
            _DeadClock += Time.deltaTime;

            // The clock counts only after the break, so collection opens about 0.5s later.
            if (_DeadClock > _DeadRequiredTimeBeforeSuckUp)
            {
                _CanBeSucked = true;
            }
        }

        if (_CanBeSucked && _PlayerVacuum.IsBeingUsed)
        {
            CheckIfCloseToPlayer();
        }

    }

    void TriggerAwake()
    {
        if (_Broken)
            return;

        _Broken = true;
        StartCoroutine(BreakApart());
    }

    /// <summary>
    /// The scream plays 0.4s after the spell sound and particles, each at the position at the
    /// moment it is called.
    /// </summary>
    IEnumerator BreakApart()
    {
        _MagicSpellSFX.Play3D(transform.position);
        _DeathParticle.Play();
        yield return new WaitForSeconds(0.4f);

        _ScreamSFX.Play3D(transform.position);
    }

    void CheckIfCloseToPlayer()
    {
        // The distance is measured from this object's own transform, not from its attached pieces.
        float distanceToPlayer = Vector3.Distance(transform.position, _Player.position);
        Debug.Log("distance = " + distanceToPlayer);
        if(distanceToPlayer < 1.5f)
        {
            pcLevelBonusSystem.Instance.IncurBonus();
            _Sucked = true;

            _SuckUpSFX.Play3D(transform.position);
            // Deactivating stops Update, so the bonus and sound happen only once.
            gameObject.SetActive(false);
        }
        
    }
}
