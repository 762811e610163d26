/*
 * Gathers the player's rigidbody, mover, capsule collider and tool manager in Awake and exposes
 * the mover's movement state and the Rewired input player to other components. Crouch handling
 * shrinks the capsule and later restores it from the height and center recorded in Start.
 * ToggleControl turns movement and tool use on or off together. IDied is the event interface for
 * listeners of the player's death.
 */
using Rewired;
using UnityEngine;

public class pcPlayer : MonoBehaviour
{
    [Header("Damage")]
    public ParticleSystem _PlayerDamagedVFX;
    public PC.CAudioClipList _PlayerDamagedSFX;
    public PC.CAudioClipList _PlayerDamagedGroanSFX;
    public float _PlayerDamagedGroanSFX_Delay = 0.5f;

    public PC.CAudioClipList _PlayerDieSFX;

    [Header("Crouching")]
    public float _CrouchColliderHeightMul = 0.5f;
    /// <summary>
    /// Overwritten in Start with the collider's real height, so the value of 1 only holds until
    /// then.
    /// </summary>
    private float _Collider_BaseHeight = 1;
    private Vector3 _Collider_BaseCenter = Vector3.zero;

    public GameObject _myMesh;

    public bool IsDead { get; private set; }

    public bool IsMoving
    {
        get
        {
            return _myMover.IsMoving;
        }
    }

    public bool IsCrouching
    {
        get
        {
            return _myMover.IsCrouching;
        }
    }
    public bool IsSprinting
    {
        get
        {
            return _myMover.IsSprinting;
        }
    }

    public pcPlayer_MoverBase Mover
    {
        get
        {
            return _myMover;
        }
    }

    public Vector3 CurrentVelocity
    {
        get
        {
            // Returns zero when no mover component was found, so callers can read velocity without
            // a null check.
            if (!_myMover)
                return Vector3.zero;
            return _myMover.CurrentVelocity;
        }
    }

    public Vector3 GetPlayerCenter()
    {
        // Maps the collider's local center through the transform, giving the capsule's middle in
        // world space.
        return transform.localToWorldMatrix.MultiplyPoint(_myCollider.center);
    }

    private Player _RewiredPlayer;
    public Player RewiredPlayer
    {
        get
        {
            return _RewiredPlayer;
        }
    }

    private Rigidbody _myRB;
    private pcPlayer_MoverBase _myMover;
    private CapsuleCollider _myCollider;
    private pcPlayer_ToolManager _ToolManager;
    void Awake()
    {
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        _myRB = GetComponent<Rigidbody>();
        _myMover = GetComponent<pcPlayer_MoverBase>();
        _myCollider = GetComponent<CapsuleCollider>();
        _ToolManager = GetComponent<pcPlayer_ToolManager>();
    }

    // Start is called before the first frame update
    void Start()
    {
        _Collider_BaseHeight = _myCollider.height;
        _Collider_BaseCenter = _myCollider.center;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale != 0.0f)
            pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate();
    }

    void MsgCrouchStart()
    {
        // Example: base height 2, center y 1, multiplier 0.5 gives height 1, center y 0.5; the
        // capsule's bottom stays at local y 0 whenever the base center sits at half the base
        // height. This relies on Start having stored the base values first.
        _myCollider.height = _Collider_BaseHeight * _CrouchColliderHeightMul;
        _myCollider.center = new Vector3(_Collider_BaseCenter.x, _Collider_BaseCenter.y * _CrouchColliderHeightMul, _Collider_BaseCenter.z);
    }
    void MsgCrouchEnd()
    {
        // Restores the exact values captured in Start rather than dividing back, so repeated
        // crouch starts cannot compound.
        _myCollider.height = _Collider_BaseHeight;
        _myCollider.center = _Collider_BaseCenter;
    }

    /// <summary>
    /// Handler interface for player death events; receivers get the pcPlayer that died.
    /// </summary>
    public interface IDied : UnityEngine.EventSystems.IEventSystemHandler
    {
        void OnPlayerDied( pcPlayer inPlayer );
    }

    public Rigidbody GetRB()
    {
        return _myRB;
    }

    /// <summary>
    /// Both components are switched together, so the player can neither move nor use tools while
    /// control is off.
    /// </summary>
    public void ToggleControl(bool inToggle)
    {
        _myMover.enabled = inToggle;
        _ToolManager.enabled = inToggle;
    }
}
