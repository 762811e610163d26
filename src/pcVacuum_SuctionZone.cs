/*
 * Acts as the vacuum's suction cone: a trigger placed in front of the player whose depth shrinks
 * when a wall raycast hits. While the vacuum is in use, it pulls tracked rigidbodies toward
 * _SuctionPoint every physics step. OnTriggerEnter only queues new bodies. Update admits them in
 * batches, making kinematic ones dynamic, saving their layer and moving trash to layer 6. Exit,
 * shutdown and deactivation give the saved layer back. The pull weakens as the hitbox bag nears
 * capacity.
 */
using System.Collections.Generic;
using UnityEngine;
using PC;

public class pcVacuum_SuctionZone : MonoBehaviour
{
    public Transform _TransformToFollow = null;

    public Transform _SuctionPoint = null;

    public Transform _DummyRotation = null;

    public Collider _myCollider = null;

    public pcVacuum_Hitbox _pcVacuumHitbox = null;

    public pcPlayer_Tool_Vacuum _myVacuum = null;

    private pcPlayer _Player = null;
    private Rigidbody _myRigidbody = null;
    /// <summary>
    /// SetRange sets _ScaleValue. _CurrentScaleValue is that value reduced by a nearby wall and
    /// decides how far ahead of the player the zone sits.
    /// </summary>
    private float _ScaleValue = 1f;

    private Vector3 _DefaultScale = Vector3.zero;

    private Vector3 _VelocityDirection = Vector3.zero;

    private Rewired.Player _RewiredPlayer = null;

    /// <summary>
    /// _Rigidbodies and _RigidbodiesAndLayer are kept in step: every admitted body has its original
    /// layer stored under it.
    /// </summary>
    private List<Rigidbody> _Rigidbodies = new List<Rigidbody>();

    private Dictionary<Rigidbody, int> _RigidbodiesAndLayer = new Dictionary<Rigidbody, int>();

    private List<pcVacuum_Suckable> _Suckables = new List<pcVacuum_Suckable>();

    private float _CurrentRaycastDistance = 1f;

    private float _CurrentRaycastHitLength = 1f;
    /// <summary>
    /// SetRange sets _CurrentTargetScale. _CurrentScale is the wall-limited version that
    /// FixedUpdate applies.
    /// </summary>
    private Vector3 _CurrentTargetScale = Vector3.one;
    private Vector3 _CurrentScale = Vector3.one;

    public ParticleSystem _SuckVFX = null;
    public CAudioClipList _SuckStartSFX = null;
    public pcAudioSourceController _SuckLoopSFX = null;
    public CAudioClipList _SuckEndSFX = null;

    /// <summary>
    /// Limits how many rigidbodies ApplySuction moves per step; suckables are not counted.
    /// </summary>
    public int _MaxSuckablesAtATime = 20;

    private float _CurrentScaleValue = 1f;

    [Header("Optimization")]
    public int _MaxRBsEnterToProcessPerFrame = 100;
    private List<Rigidbody> _PendingEnteredRigidbodies = new List<Rigidbody>();
    /// <summary>
    /// Tracks bodies this zone made dynamic. Entries are removed on exit and cleared on shutdown,
    /// and the bodies stay dynamic.
    /// </summary>
    private HashSet<Rigidbody> _RBsUnKinematiced = new HashSet<Rigidbody>();

    private bool _Active = false;

    [Header("Wall Raycast")]
    public LayerMask _WallLayerMask;

    #region Unity
    private void Awake()
    {
        // Stored in Awake as the base that SetRange scales.
        _DefaultScale = transform.localScale;
    }

    // Start is called before the first frame update
    void Start()
    {
        _Player = FindObjectOfType<pcPlayer>();
        transform.position = _TransformToFollow.position;
        _myRigidbody = GetComponent<Rigidbody>();
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        // The trigger stays off until Startup.
        _myCollider.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody otherRb = other.attachedRigidbody;
        if (otherRb != null)
        {
            if (otherRb.gameObject.CompareTag("Player"))
                return;

            // Bodies are only queued here. Update checks _Rigidbodies again, so a body queued
            // twice is admitted once.
            if (!_Rigidbodies.Contains(otherRb))
            {
                _PendingEnteredRigidbodies.Add(otherRb);
            }
        }
        else
        {
            // Colliders without a Rigidbody can still be suckables.
            pcVacuum_Suckable suckable = other.GetComponent<pcVacuum_Suckable>();
            if (suckable != null && _Suckables.Contains(suckable) == false)
            {
                _Suckables.Add(suckable);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody otherRb = other.attachedRigidbody;
        if (otherRb != null)
        {
            if (otherRb.gameObject.CompareTag("Player"))
                return;
            
            // Bodies made dynamic by this zone stay dynamic on exit. All tracked bodies get their
            // gravity and saved layer restored.
            if (_RBsUnKinematiced.Contains(otherRb))
            {
                _RBsUnKinematiced.Remove(otherRb);
            }
            // A tracked body gets gravity and its saved layer back and leaves both collections. A
            // suckable on the same GameObject is dropped as well.
            if (_Rigidbodies.Contains(otherRb))
            {
                otherRb.useGravity = true;
                otherRb.gameObject.layer = _RigidbodiesAndLayer[otherRb];
                _Rigidbodies.Remove(otherRb);
                _RigidbodiesAndLayer.Remove(otherRb);

                for (int i = 0; i < _Suckables.Count; i++)
                {
                    if (otherRb.gameObject == _Suckables[i].gameObject)
                    {
                        _Suckables.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        else
        {
            pcVacuum_Suckable suckable = other.GetComponent<pcVacuum_Suckable>();
            if (suckable != null && _Suckables.Contains(suckable) == true)
            {
                _Suckables.Remove(suckable);
            }
        }
    }

    public void SetRange(float scaleValue)
    {
        // Only width and depth scale; height stays. Example: default (2,1,4) with scaleValue 1.5
        // gives (3,1,6).
        Vector3 newScale = new Vector3(_DefaultScale.x * scaleValue, _DefaultScale.y, _DefaultScale.z * scaleValue);
        
        _CurrentTargetScale = newScale;
        _ScaleValue = scaleValue;
    }

    public void SetMaxSuckables(int newMaxSuckables)
    {
        _MaxSuckablesAtATime = newMaxSuckables;
    }

    public void SetDyanmicRange(float distanceToHit)
    {
        // maxRayDist is the target depth times the collider's local z scale. For a nearer wall,
        // depth shrinks by the ratio, width by a lerp from 0.25 to 1, and the forward offset by
        // the ratio. Example: target z 6, collider scale 1, hit at 3 gives ratio 0.5, depth 3 and
        // width × 0.625.
        float maxRayDist = _CurrentTargetScale.z * _myCollider.transform.localScale.z;
        _CurrentScale = _CurrentTargetScale;
        if (distanceToHit < maxRayDist)
        {
            float ratio = (distanceToHit / maxRayDist);
            _CurrentScale.z = _CurrentTargetScale.z * ratio;
            _CurrentScale.x = _CurrentTargetScale.x * Mathf.Lerp(0.25f, 1f, ratio);

            _CurrentScaleValue = _ScaleValue * ratio;
        }
        else
        {
            // With no wall in range, width and depth stay at the target copied above.
            _CurrentScaleValue = _ScaleValue;
            _CurrentScale.z = _CurrentTargetScale.z;
        }
    }

    private void RaycastToCheckForWall()
    {
        // The ray starts half a unit behind and half a unit above the suction point, runs 20 units
        // along its forward and ignores triggers. A miss passes infinity, which keeps the full
        // range.
        Vector3 additionalOffset = _SuctionPoint.forward * 0.5f;
        float range = 20f;

        Vector3 raycastUpFix = Vector3.up * 0.5f;

        if (Physics.Raycast(_SuctionPoint.position - additionalOffset + raycastUpFix, _SuctionPoint.forward, out RaycastHit hitInfo, range, _WallLayerMask, QueryTriggerInteraction.Ignore))
        {
            SetDyanmicRange(hitInfo.distance);
        }
        else
        {
            SetDyanmicRange(Mathf.Infinity);
        }
    }

    private void FixedUpdate()
    {
        RaycastToCheckForWall();

        // The zone turns to face horizontally away from the player by pointing the dummy transform
        // and copying its rotation.
        Vector3 leadDirection = transform.position - _Player.transform.position;
        leadDirection.y = 0;

        Vector3 playerForward = _Player.transform.forward;
        playerForward.y = 0;
        _DummyRotation.transform.position = transform.position;
        _DummyRotation.LookAt(transform.position + leadDirection);
        transform.localScale = _CurrentScale;

        _myRigidbody.MoveRotation(_DummyRotation.rotation);
        // The zone sits 2.75 × _CurrentScaleValue ahead along the player's horizontal forward and
        // half a unit up. Example: scale value 1 puts it 2.75 units ahead.
        _myRigidbody.MovePosition(_Player.transform.position + playerForward.normalized * 2.75f * _CurrentScaleValue + Vector3.up * 0.5f);

        // Suction runs only while the collider is on, from Startup until Shutdown.
        if (_myCollider.enabled)
        {
            ApplySuction();
        }
    }

    private void Update()
    {
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            if (_Active == true)
            {
                Shutdown();
            }
            return;
        }

        if (_PendingEnteredRigidbodies.Count > 0)
        {
            // At most _MaxRBsEnterToProcessPerFrame entries are handled from the front, and the
            // same number is removed afterwards. Anything left waits for later frames.
            for (int i = 0; i < _MaxRBsEnterToProcessPerFrame && i<_PendingEnteredRigidbodies.Count; i++)
            {
                Rigidbody otherRb = _PendingEnteredRigidbodies[i];
                // A kinematic body is made dynamic and remembered even if it is already tracked.
                if (otherRb.isKinematic)
                {
                    otherRb.isKinematic = false;
                    _RBsUnKinematiced.Add(otherRb);
                }
                if (!_Rigidbodies.Contains(otherRb))
                {
                    bool isTrash = otherRb.gameObject.CompareTag("Trash");

                    _Rigidbodies.Add(otherRb);
                    _RigidbodiesAndLayer.Add(otherRb, otherRb.gameObject.layer);

                    // Trash goes to layer 6, and non-trash bodies are checked for a suckable
                    // component instead.
                    if (isTrash)
                    {
                        otherRb.gameObject.layer = 6; // Vacuum Bag Layer
                    }
                    else
                    {
                        pcVacuum_Suckable suckable = otherRb.gameObject.GetComponent<pcVacuum_Suckable>();
                        if (suckable != null && _Suckables.Contains(suckable) == false)
                        {
                            _Suckables.Add(suckable);
                        }
                    }
                }
            }
            _PendingEnteredRigidbodies.RemoveRange(0, Mathf.Min(_MaxRBsEnterToProcessPerFrame, _PendingEnteredRigidbodies.Count));
        }

        // Startup and Shutdown run only when the vacuum's use flag differs from _Active.
        if (_Active != _myVacuum.IsBeingUsed)
        {
            if (_myVacuum.IsBeingUsed == true)
            {
                Startup();
            }
            else
            {
                Shutdown();
            }
        }
    }

    void Startup()
    {
        _Active = true;

        _SuckStartSFX.Play();
        _SuckLoopSFX.PlayAndFadeInFromZero();
        _SuckVFX.Play();
        _myCollider.enabled = true;
    }

    void Shutdown()
    {
        // Shutdown also runs from OnDisable. The end sound plays only if the zone was active, and
        // tracked bodies get their layers back before the collider turns off.
        _SuckLoopSFX.FadeOut();
        if (_Active)
        { // Should be loaded succesfully upon startup, leave out extra check nullptr checks here.
            _SuckEndSFX.Play();
        }
        if (_SuckVFX)
        {
            _SuckVFX.Stop();
        }

        ClearRigidbodies();
        _Suckables.Clear();

        _myCollider.enabled = false;
        _Active = false;
    }

    private void OnDisable()
    {
        Shutdown();
    }

    private void ClearRigidbodies()
    {
        // Inactive bodies, such as those the hitbox has swallowed and hidden, keep their current
        // layer, and every entry is dropped.
        for (int i = 0; i < _Rigidbodies.Count; i++)
        {
            // Make sure RB in question is still in correct playlayer.
            if (_Rigidbodies[i].gameObject.activeInHierarchy)
            {
                _Rigidbodies[i].useGravity = true;
                _Rigidbodies[i].gameObject.layer = _RigidbodiesAndLayer[_Rigidbodies[i]];
            }
        }
        _Rigidbodies.Clear();
        _RigidbodiesAndLayer.Clear();

        _RBsUnKinematiced.Clear();
    }

    private void ApplySuction()
    {
        int countPerFram = 0;
        Vector3 suctionPointPos = _SuctionPoint.transform.position;

        // Every suckable gets ApplySuck each step, outside the per-step limit.
        for (int i = 0; i < _Suckables.Count; i++)
        {
            _Suckables[i].ApplySuck();
        }

        countPerFram = 0;
        for (int i = 0; i < _Rigidbodies.Count; i++)
        {
            Rigidbody tempRb = _Rigidbodies[i];

            // A deactivated body gets its saved layer back and is dropped, and i-- keeps the loop
            // from skipping the next entry.
            if (tempRb.gameObject.activeInHierarchy == false)
            {
                tempRb.gameObject.layer = _RigidbodiesAndLayer[_Rigidbodies[i]];
                _RigidbodiesAndLayer.Remove(tempRb);
                _Rigidbodies.RemoveAt(i);
                i--;
                continue;
            }

            Vector3 delta = suctionPointPos - _Rigidbodies[i].transform.position;
            Vector3 direction = delta.normalized;
            float distance = delta.magnitude;
            
            // The modifier stays 1 until the bag is 90% full, then falls linearly to 0.2 when
            // full. Example: capacity 100 and count 95 give (95 − 90) / 10 = 0.5, and Lerp(1, 0.2,
            // 0.5) = 0.6.
            float suckedUpRbRatioModifier = (_pcVacuumHitbox._SuckedUpRbCount - _pcVacuumHitbox.MaxNumberOfSuckedUpRbs * 0.9f);
            suckedUpRbRatioModifier /= (_pcVacuumHitbox.MaxNumberOfSuckedUpRbs * 0.1f);
            suckedUpRbRatioModifier = Mathf.Lerp(1f, 0.2f, suckedUpRbRatioModifier);

            // Trash loses gravity within 3 units. Beyond 1.25 units it gets force 40 × clamp(4 /
            // distance, 1, 20) with y tripled. Closer in, its velocity is set directly. Example:
            // at distance 2 the force is 80 along the direction before the y boost.
            if (tempRb.gameObject.CompareTag("Trash"))
            {
                if (distance < 3f)
                {
                    tempRb.useGravity = false;
                }

                if (distance > 1.25f)
                {
                    countPerFram++;
                    Vector3 force = direction * 40f * Mathf.Clamp((1f / (distance * .25f)), 1f, 20f);
                    force.y = force.y * 3f;
                    force *= suckedUpRbRatioModifier;
                    tempRb.AddForce(force);
                }
                else
                {
                    countPerFram++;
                    tempRb.velocity = direction * 4.25f * suckedUpRbRatioModifier;
                }
            }
            else
            {
                // Bodies lighter than 10 are pulled like trash but with 25 force and a velocity of
                // 2.5 up close. Bodies heavier than 10 get a steady 85 force only within 1 unit. A
                // body of exactly 10 is counted but not moved.
                bool lightEnoughToSuckUp = tempRb.mass < 10;
                if (distance < 3f && lightEnoughToSuckUp)
                {
                    tempRb.useGravity = false;
                }

                if (distance > 1f && lightEnoughToSuckUp)
                {
                    countPerFram++;
                    Vector3 force = direction * 25f * Mathf.Clamp((1f / (distance * .25f)), 1f, 20f);
                    force.y = force.y * 3f;
                    force *= suckedUpRbRatioModifier;

                    tempRb.AddForce(force);
                }
                else
                {
                    countPerFram++;
                    if (lightEnoughToSuckUp)
                    {
                        tempRb.velocity = direction * 2.5f * suckedUpRbRatioModifier;
                    }
                    // Apply force to heavier objects
                    else if (tempRb.mass > 10f)
                    {
                        tempRb.AddForce(direction * 85f * suckedUpRbRatioModifier);
                    }
                }

            }
            // Every body handled adds one to the count, so only the first _MaxSuckablesAtATime
            // bodies in the list are moved each step.
            if (countPerFram >= _MaxSuckablesAtATime)
                break;
        }

        #endregion
    }
}
