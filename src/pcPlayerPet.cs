/*
 * A physics-driven pet that hops after the player, turns to face them, barks at intervals, eats
 * trash it bumps into and grows with each meal. All of this runs in FixedUpdate only when level
 * logic allows, and a pet farther than _MaxFarAwayDistance is warped back above the player.
 * Landing and eating start a squash wobble that moves through the mesh's x, y and z axes in turn.
 * Growth rescales the body, the ground-check distance and the follow distance together, so a
 * bigger pet still finds the ground and keeps its spacing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ECM2;
using PC;
using PC.CleaningUp;

public class pcPlayerPet : pcLevelMonoBehavior
{
    public float _MaxFarAwayDistance = 20f;
    GameObject _PlayerGO;
    Rigidbody _myRB;
    Vector3 _BaseScale = Vector3.one;
    
    [Header ( "Move forward" )]
    public bool _ShouldMove = true;
    public GameObject _myMesh;
    public float _MinPlayerProximity = 2f;
    /// <summary>
    /// The base copies are filled in Start from the inspector values, so growth always scales from
    /// the originals rather than from already-grown values.
    /// </summary>
    float _BaseMinPlayerProximity = 2f;

    public float _HopInterval = 0.5f;		// how often to initiate a hop action
    public float _HopForwardForce = 1f;		// how much forward force to apply when hopping
    public float _HopUpwardForce = 1f;		// how much upward force to apply when hopping
    public ParticleSystem _HopPuffVFX;
    public ForceMode _HopForceMode = ForceMode.VelocityChange;			// what force mode to use when hopping

    public float _GroundCheckThreshold = 0.2f;                              // ground check distance
    float _BaseGroundCheckThreshold = 0.2f;                              // ground check distance
    bool _IsGrounded = false;                               // is the character grouded
    /// <summary>
    /// Counts down in physics steps, and a hop fires when it reaches zero.
    /// </summary>
    float _NextHopTimer = 0f;

    [Header("Rotate towards player")]
    public bool _ShouldFacePlayer = true;
    public float _FacePlayerAngularSpeed = 90f;

    [Header("Player Pushes Away")]
    public bool _PlayerPushAway = true;
    public float _PlayerPushAwayForwardForce = 2f;
    public float _PlayerPushAwayUpwardForce = 1f;
    public ForceMode _PlayerPushAwayForceMode = ForceMode.VelocityChange;

    [Header("Extra jump when we're below")]
    public bool _ExtraHopEnabled = true;
    public float _ExtraHopIfLowerThanPlayerY = 1f;
    public float _ExtraHopForwardMul = 1f;
    public float _ExtraHopUpMul = 2f;

    // Barks
    [Header("Barks")]
    public bool _ShouldBark = true;
    public CAudioClipList _BarksSFX;
    public float _BarkInterval = 7f;
    /// <summary>
    /// The first bark comes about seven seconds in; later gaps are 1 to 1.5 times _BarkInterval.
    /// </summary>
    float _NextBarkTimer = 7f;
    
    bool _IsInSpace = false;

    [Header("Space Helmet")]
    public GameObject _SpaceHelmet;
    
    public CAudioClipList _EatSFX;
    public ParticleSystem _EatVFX;
    [Header ("Eating")]
    public bool _CanEatTrash = true;

    public int TrashEaten { get; private set; }

    public float _TrashEatDelay = 0.25f;
    public float _TrashEatSFXDelay = 0.5f;
    float _LastEatTime = 0f;
    float _LastEatSFXTime = 0f;


    [Header("Grow when eating")]
    public bool _GrowWhenEating = true;
    public int _EatsNeededToDoubleSize = 1000;
    public float _MaxGrowthMul = 4f;
    public float CurrentGrowthMul { get; private set; } = 1f;

    [Header("Scale Wobble")]
    public bool _WobbleEnabled = true;
    public float _WobbleDuration = 1f;
    public Vector3 _WobbleMagnitude = new Vector3(1.25f, 1.25f, 1.25f);
    int _WobbleSideIterator = 0;
    /// <summary>
    /// Each component is a wobble phase from 0 to 1 on that axis, and -1 means the axis is idle.
    /// </summary>
    Vector3 _WobbleTimer = new Vector3(-1, -1, -1);
    Vector3 _MeshBaseScale = Vector3.one;
    void Start()
    {
        _PlayerGO = GameObject.FindGameObjectWithTag("Player");
        _myRB = GetComponent<Rigidbody>(); 
        _MeshBaseScale = _myMesh.transform.localScale;
        
        // Space scenes are recognised by the active scene's name prefix, and the helmet is shown
        // only there.
        _IsInSpace = SceneManager.GetActiveScene().name.StartsWith("pcMoon");
        if(_SpaceHelmet)
		{
            _SpaceHelmet.gameObject.SetActive(_IsInSpace);
        }

        _BaseScale = transform.localScale;
        _BaseGroundCheckThreshold = _GroundCheckThreshold;
        _BaseMinPlayerProximity = _MinPlayerProximity;
    }

    void FixedUpdate()
    {
        if (!ShouldLevelLogicUpdate())
        {
            return;
        }

        Vector3 toplayer = _PlayerGO.transform.position - transform.position;
        float distToPlayer = toplayer.magnitude;
        // A zero or negative _MaxFarAwayDistance turns warping off.
        if (distToPlayer > _MaxFarAwayDistance && _MaxFarAwayDistance > 0f)
        {
            WarpToPlayer();
            return;
        }

        if (_ShouldMove)
        {
            toplayer.Normalize();


            // determine whether he's grounded or not! used for the hop action
            bool wasGrounded = _IsGrounded;
            // The ray starts 0.05 above the pivot, so a pivot resting on the floor still has the
            // floor below it to hit.
            if (Physics.Raycast(new Ray(transform.position + Vector3.up * 0.05f, Vector3.down), out RaycastHit groundHit, _GroundCheckThreshold))
            {
                _IsGrounded = true;
            }
            else
            {
                _IsGrounded = false;
            }
            // Wobbles only on the step the pet goes from airborne to grounded.
            if (!wasGrounded && _IsGrounded)
            {
                DoWobble();
            }

            if (distToPlayer > _MinPlayerProximity)
            {
                if (_NextHopTimer <= 0f)
                {
                    _NextHopTimer = _HopInterval;
                    bool doExtraJump = _ExtraHopEnabled && (_PlayerGO.transform.position.y - transform.position.y > _ExtraHopIfLowerThanPlayerY);
                    // The forward part always applies, but the upward part only when grounded, so
                    // a hop in the air just pushes forward. When the player is more than
                    // _ExtraHopIfLowerThanPlayerY higher, both parts use the extra multipliers,
                    // e.g. an upward force of 1 becomes 2.
                    _myRB.AddForce(toplayer * _HopForwardForce * (doExtraJump ? _ExtraHopForwardMul : 1f) + (_IsGrounded ? Vector3.up * _HopUpwardForce * (doExtraJump ? _ExtraHopUpMul : 1f) : Vector3.zero), _HopForceMode);
                    if (_IsGrounded && _HopPuffVFX)
                    {
                        _HopPuffVFX.Play();
                    }
                }
                else
                {
                    // The timer only counts down while the pet is beyond the follow distance, so
                    // it pauses when close.
                    _NextHopTimer -= Time.deltaTime;
                }

            }

            if (_ShouldFacePlayer)
            {
                Quaternion currentYaw = transform.rotation;
                Quaternion targetYaw = Quaternion.LookRotation(toplayer, Vector3.up);
                float angleDistance = Mathf.Abs(Quaternion.Angle(currentYaw, targetYaw));
                float degreesTraveling = Time.deltaTime * _FacePlayerAngularSpeed;
                // Limits turning to _FacePlayerAngularSpeed degrees per second: at 90°/s and a
                // 0.02 s step the pet turns 1.8°, so a 45° gap gives a factor of 0.04. toplayer
                // isn't flattened, so the pet also pitches toward a player above or below.
                float lerpMul = Mathf.Clamp01(degreesTraveling / angleDistance);
                Quaternion newYaw = Quaternion.Lerp(currentYaw, targetYaw, lerpMul);
                _myRB.MoveRotation(newYaw);
            }
        }

        if (_ShouldBark)
        {
            if (_NextBarkTimer <= 0f)
            {
                _NextBarkTimer = _BarkInterval * UnityEngine.Random.Range(1f, 1.5f);
                // The bark is skipped if an eating sound played within _TrashEatSFXDelay, but its
                // timer still resets.
                if (Time.time > _LastEatSFXTime + _TrashEatSFXDelay)
                {
                    _BarksSFX.Play3D(transform.position);
                }
            }
            else
            {
                _NextBarkTimer -= Time.deltaTime;
            }
        }

        if (_WobbleEnabled)
		{
            // Each running axis advances by deltaTime / _WobbleDuration and drops back to -1 at 1.
            // Its scale follows sin(pi·t) and peaks halfway, e.g. t = 0.5 with magnitude 1.25
            // scales that axis by 1.25. The step an axis ends still writes the scale, returning
            // that axis to base.
            if (_WobbleTimer.x >= 0f || _WobbleTimer.y >= 0f || _WobbleTimer.z >= 0f)
            {
                if (_WobbleTimer.x >= 0)
                {
                    _WobbleTimer.x += Time.deltaTime / _WobbleDuration;
                    if (_WobbleTimer.x >= 1f)
                    {
                        _WobbleTimer.x = -1f;
                    }
                }
                if (_WobbleTimer.y >= 0)
                {
                    _WobbleTimer.y += Time.deltaTime / _WobbleDuration;
                    if (_WobbleTimer.y >= 1f)
                    {
                        _WobbleTimer.y = -1f;
                    }
                }
                if (_WobbleTimer.z >= 0)
                {
                    _WobbleTimer.z += Time.deltaTime / _WobbleDuration;
                    if (_WobbleTimer.z >= 1f)
                    {
                        _WobbleTimer.z = -1f;
                    }
                }

                float wobbleMulX = _WobbleTimer.x < 0 ? 0f : Mathf.Sin(Mathf.PI * _WobbleTimer.x);
                float wobbleMulY = _WobbleTimer.y < 0 ? 0f : Mathf.Sin(Mathf.PI * _WobbleTimer.y);
                float wobbleMulZ = _WobbleTimer.z < 0 ? 0f : Mathf.Sin(Mathf.PI * _WobbleTimer.z);

                _myMesh.transform.localScale = new Vector3(_MeshBaseScale.x * Mathf.Lerp(1f, _WobbleMagnitude.x, wobbleMulX), _MeshBaseScale.y * Mathf.Lerp(1f, _WobbleMagnitude.y, wobbleMulY), _MeshBaseScale.z * Mathf.Lerp(1f, _WobbleMagnitude.z, wobbleMulZ));
            }
        }
    }


    void DoWobble()
	{
        // Starts the wobble on the next axis in the x, y, z order; an axis already wobbling is not
        // restarted, but the order still advances.
        switch(_WobbleSideIterator)
		{
            case 0:
                if (_WobbleTimer.x < 0)
                {
                    _WobbleTimer.x = 0f;
                }
                break;
            case 1:
                if (_WobbleTimer.y < 0)
                {
                    _WobbleTimer.y = 0f;
                }
                break;
            case 2:
                if (_WobbleTimer.z < 0)
                {
                    _WobbleTimer.z = 0f;
                }
                break;
        }
        _WobbleSideIterator++;
        if(_WobbleSideIterator > 2)
		{
            _WobbleSideIterator = 0;
		}
	}

    void UpdateGrowth()
    {
        if (_GrowWhenEating)
        {
            // Size grows linearly with meals: with 1000 meals to double, 500 meals gives 1.5, and
            // a cap of 4 is reached at 3000.
            CurrentGrowthMul = 1f + ((float)TrashEaten / (float)_EatsNeededToDoubleSize);
        }
        if(CurrentGrowthMul > _MaxGrowthMul)
        {
            CurrentGrowthMul = _MaxGrowthMul;
        }

        transform.localScale = _BaseScale * CurrentGrowthMul;
        _GroundCheckThreshold = _BaseGroundCheckThreshold * CurrentGrowthMul;
        // Follow distance grows at a third of the body's rate: at growth 4 with base 2 it becomes
        // 2 × (1 + 3/3) = 4.
        _MinPlayerProximity = _BaseMinPlayerProximity * (1f + (CurrentGrowthMul - 1f) / 3f);
    }

    void WarpToPlayer()
	{
        _myRB.velocity = Vector3.zero;
        _myRB.angularVelocity = Vector3.zero;
        // Places the pet 2.5 units above the player with all motion cleared, facing the player's
        // way.
        transform.position = _PlayerGO.transform.position + Vector3.up * 2.5f;
        transform.forward = _PlayerGO.transform.forward;
	}

    public void OnCollisionEnter(Collision collision)
    {
        // _TrashEatDelay allows at most one item per delay, 0.25 s by default, however many trash
        // pieces collide.
        if (_CanEatTrash && collision.gameObject.CompareTag("Trash") && Time.time > _LastEatTime + _TrashEatDelay)
        {
            pcTrash trash = collision.gameObject.GetComponent<pcTrash>();
            if (trash && trash.isActiveAndEnabled)
            {
                _LastEatTime = Time.time;
                trash.Collect();
                TrashEaten++;

                DoWobble();
                UpdateGrowth();

                // Sound and effect are throttled apart from eating itself, so rapid eating only
                // plays them once per _TrashEatSFXDelay.
                if (Time.time > _LastEatSFXTime + _TrashEatSFXDelay)
                {
                    _LastEatSFXTime = Time.time;
                    _EatSFX.Play3D(transform.position);
                    if (_EatVFX)
                    {
                        _EatVFX.Play();
                    }
                }
            }
        }

        if (_PlayerPushAway && collision.gameObject.CompareTag("Player"))
        {
            Vector3 dirFromPlayer = transform.position - collision.gameObject.transform.position;
            // The push is horizontal, straight away from the player, plus a fixed upward part.
            dirFromPlayer.y = 0f;
            dirFromPlayer.Normalize();
            _myRB.AddForce(dirFromPlayer * _PlayerPushAwayForwardForce + Vector3.up * _PlayerPushAwayUpwardForce, _PlayerPushAwayForceMode);
        }
    }
}
