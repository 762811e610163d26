/*
 * Drives an ECM2 Character from Rewired input. Update reads the sensitivity settings and picks
 * controller or mouse mode. It also builds the camera-relative _DesiredMoveDir and the controller
 * look direction, and updates crouch, sprint and jump. FixedUpdate turns these into walk speed,
 * movement direction and facing, and runs a recovery for characters stuck in the air. Both passes
 * share _DesiredMoveDir, _ControllerLookDir, _ControllerActive and the crouch and sprint flags.
 * When level logic may not update, Update returns early and FixedUpdate stops all movement. Other
 * components are told about state changes through SendMessage.
 */
using UnityEngine;
using ECM2;
using Febucci.UI;
using Rewired;

public class pcPlayer_Mover_ECM2 : pcPlayer_MoverBase, IConfigSettingChanged, IPlayerMover
{
    /// <summary>
    /// Fallback for the sensitivity config values, which Update doubles. The default 0.5 becomes a
    /// multiplier of 1.0.
    /// </summary>
    public float _DefaultConfigSensitivity = 0.5f;
    private float _MoveSensitivity             = 0.5f;
    private float _RotateSensitivity             = 0.5f;

    [Header("Mouse")]
    public   bool  _EnableMouseMovement    = true;
    [Range(0f, 1f)]
    public float _ControllerLookSmoothing = 0.9f;
    /// <summary>
    /// A look-stick axis must reach this magnitude before the look direction changes.
    /// </summary>
    public float _ControllerLookTreshold = 0.5f;
    private Vector3 _ControllerLookDir = Vector3.zero;
    [Range(0f, 1f)]
    public float _MouseLookSmoothing      = 1f;

    [Header("Sprint")]
    public bool  _SprintEnabled = true;
    /// <summary>
    /// Seconds of sprint the meter allows before exhaustion. The cooldown is also in seconds.
    /// </summary>
    public float _MaxSprintDuration     = 5f;
    public float _SprintExaustedCooldown     = 3f;

    [Header("Crouch")]
    public bool  _CrouchEnabled = true;

    [Header("Jump")]
    public bool  _JumpEnabled = true;
    public float _JumpSpeed = 3f;
    public float _GroundCheckUpOffset = 0.15f;
    public float _GroundCheckDistance = 0.5f;
    private float _CoyoteTime         = 0.2f;
    private float _JumpGroundCheckBuffer = 0.25f;
    private float _HurtCooldown  = 0.25f;

    /// <summary>
    /// Replaced in Start by the character's own max acceleration. Keeping that base lets Update
    /// rescale it each frame without compounding.
    /// </summary>
    private float _CharacterECM2_BaseAcceleration = 20f;
    private LayerMask _MouseMask = 256; 

    #region Aim Ratio Logic

    #endregion

    #region Public Read-Variables

    public float CurrentSprintMeter => _SprintMeter;
    /// <summary>
    /// True while the exhaustion cooldown is still running.
    /// </summary>
    public bool IsSprintExhausted => _CurrentSprintCooldown > 0f;

    #endregion
    
    #region Private Variables

    private bool _SimpleControls = false;
    public bool _InvertMoveY = false;
    public bool _InvertLookY = false;
    private bool _ControllerActive = true;
    private float _SprintMeter = 0f;
    private float _CurrentSprintCooldown = 0f;
    private bool _WantsToJump     = false;
    private float _VerticalSpeed    = 0f;

    [Header("Ground Check")]
    public LayerMask _GroundLayerMask;
    public float _GroundCheckBaseSize = 0.225f;
    private float _CoyoteClock = 0f;

    [Header("Physics")]
    public PhysicMaterial _JumpPhysicsMaterial;
    public PhysicMaterial _GroundedPhysicsMaterial;
    private Collider _BodyCollider;
    private float _JumpClock = 0f;

    [Header("Hurt")]
    private bool _Hurt                = false;
    private float _HurtClock           = 0f;

    [Header("Aim Cursor")]
    public Transform _AimCursor;

    private Vector3 _DesiredMoveDir;
    private float _InfiniteFallingClock = 0f;
    /// <summary>
    /// Seconds in the air before recovery, scaled by how gravity compares with 9.81.
    /// </summary>
    private float _InfiniteFallingLimit = 5f;

    #endregion

    #region References

    private Player        _RewiredPlayer;
    private Rigidbody       _myRB;

    private pcPlayer_ToolManager      _ToolManager;
    private pcPlayer            _myPlayer;

    public pcVacuum_Hitbox     _VacuumHitbox;

    private Camera            _Cam;
    private CharacterMovement _CharacterMovementECM2;
    private Character         _CharacterECM2;
    
    private Mouse _Mouse;

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // The level speed multiplier is applied once here. A value of exactly 1 is skipped.
        if(pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._PlayerSpeedMultiplier != 1f)
        {
            _WalkSpeed *= pcLevelSettings.Instance._LevelDefinition._PlayerSpeedMultiplier;
            _SprintSpeed *= pcLevelSettings.Instance._LevelDefinition._PlayerSpeedMultiplier;
            _CrouchSpeed *= pcLevelSettings.Instance._LevelDefinition._PlayerSpeedMultiplier;
        }

        _CharacterECM2 = GetComponent<Character>();
        _CharacterMovementECM2 = GetComponent<CharacterMovement>();
        _myPlayer = GetComponent<pcPlayer>();
        _ToolManager = GetComponent<pcPlayer_ToolManager>();
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        _Mouse = ReInput.controllers.Mouse;

        _myRB = GetComponent<Rigidbody>();
        _Cam = Camera.main;
        _BodyCollider = GetComponent<Collider>();

        _ControllerLookTreshold = pcConfig.Instance.GetFloat("GAME.ControllerLookTreshold", _ControllerLookTreshold);
        // Captured before any Update scaling, so the base stays unscaled.
        _CharacterECM2_BaseAcceleration = _CharacterECM2.maxAcceleration;
        
        // Paired with the unsubscribe in OnDestroy, which runs only if the Character still exists.
        _CharacterECM2.Jumped += CharacterECM2_Jumped;

        _SimpleControls = pcConfig.Instance.GetBool("GAME.SimpleControls", false);
        _InvertMoveY = pcConfig.Instance.GetBool("GAME.InvertMoveY", false);
        _InvertLookY = pcConfig.Instance.GetBool("GAME.InvertLookY", false);

        pcEventSystem.Register<IConfigSettingChanged>(this);
    }

    private void OnDestroy()
    {
        pcEventSystem.Unregister<IConfigSettingChanged>(this);
        
        if (_CharacterECM2)
        {
            _CharacterECM2.Jumped -= CharacterECM2_Jumped;
        }
    }

    public void OnConfigSettingChanged(string inSetting)
    {
        // Each comparison ignores case. Sensitivities aren't handled here because Update rereads
        // them every frame.
        if(inSetting.ToLower() == ("GAME.SimpleControls").ToLower())
        {
            _SimpleControls = pcConfig.Instance.GetBool("GAME.SimpleControls", false);
        }
        if (inSetting.ToLower() == ("GAME.InvertMoveY").ToLower())
        {
            _InvertMoveY = pcConfig.Instance.GetBool("GAME.InvertMoveY", false);
        }
        if (inSetting.ToLower() == ("GAME.InvertLookY").ToLower())
        {
            _InvertLookY = pcConfig.Instance.GetBool("GAME.InvertLookY", false);
        }
    }

    private void CharacterECM2_Jumped()
    {
        SendMessage("MsgJumpStart", SendMessageOptions.DontRequireReceiver);
    }
    
    #region Update For Input

    // Update is called once per frame
    void Update()
    {
        // A config value of 0.5 gives 1.0. A value of 0 is raised to the floor of 0.05.
        // Acceleration then becomes base × sensitivity, for example 20 × 1 = 20.
        _MoveSensitivity = pcConfig.Instance.GetFloat("GAME.MoveSensitivity", _DefaultConfigSensitivity) * 2f;
        if (_MoveSensitivity < 0.05f)
        {
            _MoveSensitivity = 0.05f;
        }
        
        _RotateSensitivity = pcConfig.Instance.GetFloat("GAME.RotateSensitivity", _DefaultConfigSensitivity) * 2f;
        if (_RotateSensitivity < 0.05f)
        {
            _RotateSensitivity = 0.05f;
        }
        
        _CharacterECM2.maxAcceleration = _CharacterECM2_BaseAcceleration * _MoveSensitivity;

        // Counts down without a floor. TakeDamageAndLaunch acts only once the clock is at or below
        // zero.
        _HurtClock -= Time.deltaTime;
        
        // Determine last active input hardware. 
        // Based on what's used, adjust aimcursor behaviour for either
        // controller or at-mouse behaviour
        if ((_RewiredPlayer.controllers != null) && (_RewiredPlayer.controllers.GetLastActiveController() != null))
        {
            string activeInputHardware = _RewiredPlayer.controllers.GetLastActiveController().hardwareName.ToLower();

            // Uses the same hardware-name test as the aim cursor: "keyboard" or "mouse" selects
            // mouse mode, and with no active controller mouse mode is assumed.
            if (activeInputHardware.IndexOf("keyboard", System.StringComparison.CurrentCultureIgnoreCase) >= 0 || activeInputHardware.IndexOf("mouse", System.StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                _ControllerActive = false;
            }
            else
            {
                _ControllerActive = true;
            }
        }
        else
        {
            _ControllerActive = false;
        }

        if (!pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
        {
            // While level logic is paused, the sprint meter still drains to zero but the
            // exhaustion cooldown doesn't tick. No input, sprint or jump is read.
            _SprintMeter -= Time.deltaTime;
            if (_SprintMeter < 0f)
            {
                _SprintMeter = 0f;
            }
            return;
        }

        var UseVaccuumRun = false;

        float moveH = _RewiredPlayer.GetAxis("Move Horizontal");
        float moveV = _RewiredPlayer.GetAxis("Move Vertical");

        if (_InvertMoveY)
        {
            moveV *= -1f;
        }

        bool oldCrouch = IsCrouching;
        
        if (_CrouchEnabled)
        {
            IsCrouching = _RewiredPlayer.GetButton("Crouch");
        }
        else
        {
            IsCrouching = false;
        }

        // Crouch messages are sent only on the frame the state changes.
        if (oldCrouch != IsCrouching)
        {
            if (IsCrouching)
            {
                SendMessage("MsgCrouchStart", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage("MsgCrouchEnd", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        // Calculate movement direction and character orientation
        Vector3 cameraRight = _Cam.transform.right;
        Vector3 cameraForward = _Cam.transform.forward;
        // Flattening and renormalizing stops camera pitch from shrinking movement. A forward of
        // (0, -0.71, 0.71) becomes (0, 0, 1).
        cameraRight.y = 0f;
        cameraRight.Normalize();
        cameraForward.y = 0f;
        cameraForward.Normalize();

        // A diagonal stick can give a length of about 1.41 here. FixedUpdate clamps it to 1.
        _DesiredMoveDir = (cameraForward * moveV) + (cameraRight * moveH);
        _DesiredMoveDir.y = 0;


        if (_ControllerActive)
        {
            if (_SimpleControls == true)
            {
                // With simple controls the character faces its movement. When input is under 0.1
                // in length, it keeps its current flattened forward.
                if (_DesiredMoveDir.sqrMagnitude > 0.01f)
                {
                    _ControllerLookDir = _DesiredMoveDir;
                }
                else
                {
                    _ControllerLookDir = new Vector3(transform.forward.x, 0f, transform.forward.z);
                }

                _ControllerLookDir.Normalize();
            }
            else
            {
                float cLookH = _RewiredPlayer.GetAxis("Look Horizontal");
                float cLookV = _RewiredPlayer.GetAxis("Look Vertical");
                if (_InvertLookY)
                {
                    cLookV *= -1f;
                }

                // If both look axes are under the threshold, the look direction becomes zero and
                // FixedUpdate leaves the rotation unchanged.
                if (Mathf.Abs(cLookH) >= _ControllerLookTreshold || Mathf.Abs(cLookV) >= _ControllerLookTreshold)
                {
                    _ControllerLookDir = (cameraForward * cLookV) + (cameraRight * cLookH);
                    _ControllerLookDir.y = 0f;
                    _ControllerLookDir.Normalize();
                }
                else
                {
                    _ControllerLookDir = Vector3.zero;
                }
            }
        }
        // Mouse click-to-move runs only in mouse mode and adds to the stick direction already
        // computed.
        if (_EnableMouseMovement && !_ControllerActive)
        {
            MouseInput();
        }
        
        if (_SprintEnabled)
        {
            if (IsCrouching)
            {
                IsSprinting = false;
            }
            else
            {
                IsSprinting = _RewiredPlayer.GetButton("Sprint");
            }

            // During the cooldown the meter drains at the rate sprinting fills it. Holding sprint
            // for 5 s from empty passes _MaxSprintDuration and starts a 3 s cooldown, which lowers
            // the meter to about 2. Sprinting straight afterward therefore gives about 3 s more.
            if (_CurrentSprintCooldown > 0f)
            {
                _CurrentSprintCooldown -= Time.deltaTime;
                _SprintMeter -= Time.deltaTime;
                IsSprinting = false;
            }
            else
            {
                if (IsSprinting)
                {
                    if (!UseVaccuumRun)
                    {
                        _SprintMeter += Time.deltaTime;
                    }

                    if (_SprintMeter > _MaxSprintDuration)
                    {
                        IsSprinting = false;
                        _CurrentSprintCooldown = _SprintExaustedCooldown;
                        SendMessage("MsgSprintExhausted", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    _SprintMeter -= Time.deltaTime;
                    if (_SprintMeter < 0f)
                    {
                        _SprintMeter = 0f;
                    }
                }
            }
        }

        // Jump is called every frame the button is held and StopJumping otherwise, so the
        // Character sees a held state rather than one press.
        if (_JumpEnabled && _RewiredPlayer.GetButton("Jump"))
        {
            _CharacterECM2.Jump();
        }
        else
        {
            _CharacterECM2.StopJumping();
        }
    }

    #endregion

    #region Infinite Fall fix

    private void PreventInfiniteFalling()
    {
        // With gravity at -9.81 the scale is 1 and the limit is 5 s. At -19.62 it is 0.5, so the
        // limit is 2.5 s.
        float currentScale = Mathf.Abs(-9.81f / _CharacterECM2.gravity.y);

        // Counts while airborne with vertical speed under 1, which includes hovering as well as
        // falling. It reads the CurrentVelocity set just before this call in FixedUpdate.
        if (!_CharacterECM2.IsGrounded() && CurrentVelocity.y < 1f)
        {
            _InfiniteFallingClock += Time.fixedDeltaTime;
        }
        else
        {
            _InfiniteFallingClock = 0f;
        }

        if (_InfiniteFallingClock > _InfiniteFallingLimit * currentScale)
        {
            Vector3 dir = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            dir = dir.normalized;

            _InfiniteFallingClock = 0f;
            // Clears velocity and input, then kicks the character 8 up and 3 sideways in a random
            // horizontal direction.
            _CharacterECM2.SetVelocity(Vector3.zero);
            _CharacterECM2.SetMovementDirection(Vector3.zero);
            _CharacterECM2.AddForce((Vector3.up * 8f) + (dir * 3f), ForceMode.VelocityChange);
        }
    }

    #endregion
    

    private void MouseInput()
    {
        // "Move To" must be held. A ray that hits nothing in _MouseMask adds no movement.
        if (_RewiredPlayer.GetButton("Move To"))
        {
            RaycastHit hitInfo;
            // Behaviour on mouse hit
            if (Physics.Raycast(_Cam.ScreenPointToRay(_Mouse.screenPosition), out hitInfo, Mathf.Infinity,
                    _MouseMask))
            {
                MouseMovement(hitInfo.point);
            }
        }
    }

    private void MouseMovement(Vector3 targetPosition)
    {
        // Uses 75% of the flat distance, clamped to 1. A target 4 units away gives 3, clamped to
        // full speed. A target 0.4 units away gives 0.3, whose square of 0.09 falls in the dead
        // zone. That makes the dead zone about 0.42 units wide.
        Vector3 vecToCursor = (targetPosition - transform.position) * 0.75f;
        vecToCursor.y = 0f;
        vecToCursor = Vector3.ClampMagnitude(vecToCursor, 1f);
        
        if (vecToCursor.sqrMagnitude < 0.1f)
        {
            vecToCursor = Vector3.zero;
        }

        // The sum with stick input may exceed 1 until FixedUpdate clamps it.
        _DesiredMoveDir += vecToCursor;
    }
    
    #region Public Methods

    public void TakeDamageAndLaunch()
    {
        // Extra hits are ignored for _HurtCooldown seconds (0.25) after one lands.
        if (_HurtClock > 0f)
        {
            return;
        }
        
        _HurtClock = _HurtCooldown;
        _myPlayer._PlayerDamagedSFX.Play();
        _myPlayer._PlayerDamagedVFX.Play();
        
        // Ensure that the vacuum wasn't turned off
        if (!_VacuumHitbox.isActiveAndEnabled)
        {
            // If the hitbox is inactive, its parent is switched on just long enough for
            // PenaltyEject to run, then switched off again.
            _VacuumHitbox.transform.parent.gameObject.SetActive(true);
            _VacuumHitbox.PenaltyEject();
            _VacuumHitbox.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            _VacuumHitbox.PenaltyEject();
        }
        
        // When a jump is possible, velocity is zeroed, a jump starts and 3 more upward velocity is
        // added. Otherwise 7 upward velocity is added directly.
        if (_CharacterECM2.CanJump())
        {
            _CharacterECM2.SetVelocity(Vector3.zero);
            _CharacterECM2.Jump();
            _CharacterECM2.AddForce(Vector3.up * 3f, ForceMode.VelocityChange);
        }
        else
        {
            _CharacterECM2.SetVelocity(Vector3.zero);
            _CharacterECM2.AddForce(Vector3.up * 7f, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Message receiver reached through SendMessage; it forwards to the damage logic.
    /// </summary>
    void MsgPlayerHitByZombie()
    {
        TakeDamageAndLaunch();
    }

    public void ApplyImpactForce(Vector3 inForce)
    {
        _CharacterECM2.AddForce(inForce, ForceMode.VelocityChange);
    }

    #endregion
    
    #region Movement

    /// <summary>
    /// Move the player's character around.
    /// </summary>
    private void FixedUpdate()
    {
        if (!pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
        {
            // Runs every physics step while paused, so no leftover velocity carries the character.
            StopMovement();
            return;
        }

        
        IsGrounded = _CharacterECM2.IsGrounded();

        float currentSpeed = _WalkSpeed;

        // Crouching takes priority over sprinting. An active tool in use then scales whichever
        // speed was chosen.
        if (IsCrouching)
        {
            currentSpeed = _CrouchSpeed;
        }
        else if (IsSprinting)
        {
            currentSpeed = _SprintSpeed;
        }
        
        if (_ToolManager.ActiveTool && _ToolManager.ActiveTool.IsBeingUsed)
        {
            currentSpeed *= _ToolManager.ActiveTool._UseSpeedMul;
        }

        _CharacterECM2.maxWalkSpeed = currentSpeed;

        // Clamping here also bounds stick and click-to-move input added together.
        _DesiredMoveDir = Vector3.ClampMagnitude(_DesiredMoveDir, 1f);
        _CharacterECM2.SetMovementDirection(_DesiredMoveDir);

        // Snapshotted before PreventInfiniteFalling, which reads it.
        CurrentVelocity = _CharacterECM2.velocity;
        
        PreventInfiniteFalling();
        
        // Handle mouse+key controls
        if (!_ControllerActive)
        {
                Vector3 cursorDir = Vector3.forward;
                if (_SimpleControls == true)
                {
                    if (_DesiredMoveDir.sqrMagnitude > 0.01f)
                    {
                        cursorDir = _DesiredMoveDir;
                    }
                    else
                    {
                        cursorDir = new Vector3(transform.forward.x, 0f, transform.forward.z);
                    }

                    cursorDir.Normalize();
                }
                else
                {
                    // Staring point for looking
                    cursorDir = _AimCursor.position - transform.position;
                    cursorDir.y = 0f;
                    cursorDir.Normalize();
                }

            if (_MouseLookSmoothing >= 1f)
            {
                _CharacterECM2.SetRotation(Quaternion.LookRotation(cursorDir, Vector3.up));
            }
            else
            {
                Quaternion targetRotation = Quaternion.LookRotation(cursorDir, Vector3.up);

                // Quaternion.Lerp clamps t to 0–1. With smoothing 0.5 and sensitivity 1, half the
                // remaining angle is turned each physics step.
                _CharacterECM2.SetRotation(Quaternion.Lerp(_CharacterECM2.GetRotation(), targetRotation, _MouseLookSmoothing * _RotateSensitivity));
            }
        }
        // Handle controller controls
        else
        {
            if (_ControllerLookDir.sqrMagnitude > 0.01)
            {
                Quaternion targetRotation = Quaternion.LookRotation(_ControllerLookDir, Vector3.up);

                // The default 0.9 × sensitivity 1 turns 90% of the remaining angle each step.
                // Higher sensitivities clamp to an immediate snap.
                _CharacterECM2.SetRotation(Quaternion.Lerp(_CharacterECM2.GetRotation(), targetRotation, _ControllerLookSmoothing * _RotateSensitivity));
            }
        }
    }

    /// <summary>
    /// Clears both the Character's velocity and input and the velocity snapshot.
    /// </summary>
    public void StopMovement()
    {
        CurrentVelocity = Vector3.zero;
        _CharacterECM2.SetVelocity(Vector3.zero);
        _CharacterECM2.SetMovementDirection(Vector3.zero);
    }

    #endregion
    
}
