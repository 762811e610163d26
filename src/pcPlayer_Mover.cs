/*
 * Moves a player rigidbody from Rewired input. Update reads move, look, crouch, sprint and jump
 * input every frame and turns it into a camera-relative desired direction, a look direction and
 * sprint state. FixedUpdate uses those values to ground-check, jump, and move and turn the body
 * with MovePosition and MoveRotation. The two loops share state through fields such as
 * _DesiredMoveDir, _ControllerLookDir and the latched _WantsToJump flag. Crouch start and end,
 * sprint exhaustion and jump start are broadcast with SendMessage, so sibling components can react
 * without holding references.
 */
using System;
using UnityEngine;
using Rewired;

public class pcPlayer_Mover : pcPlayer_MoverBase
{
    #region Generic mover values

    [Header("Mouse")]
    public bool _EnableMouseMovement = true;

    [Header("Gravity")]
    public bool _UseLowGravity = false;
    private float _DefaultGravity = -9.81f;
    /// <summary>
    /// Applied to the global Physics.gravity in Start when _UseLowGravity is set, which changes
    /// gravity for every rigidbody in the scene, not only this one.
    /// </summary>
    private float _LowGravity = -3f;

    [Range(0, 1)]
    public float _ControllerLookSmoothing = 0.9f;

    #endregion

    #region Sprint variables

    [Header("Sprint")]
    public bool _SprintEnabled = true;
    public float _MaxSprintDuration = 5f;
    public float _SprintExaustedCooldown = 3f;
    /// <summary>
    /// Seconds of sprint used up. It rises one second per second of sprinting and drains at the
    /// same rate otherwise.
    /// </summary>
    private float _SprintMeter = 0;
    public float CurrentSprintMeter { get => _SprintMeter; }
    /// <summary>
    /// Remaining exhaustion time; sprinting is refused while it is above zero.
    /// </summary>
    private float _CurrentSprintCooldown = 0;
    public bool IsSprintExhausted { get => _CurrentSprintCooldown > 0; }
    #endregion

    #region Crouch variables
    [Header("Crouch")]
    public bool _CrouchEnabled = true;
    #endregion

    #region Jumping variables
    [Header("Jump")]
    public bool _JumpEnabled = true;
    private bool _WantsToJump = false;
    public float _JumpSpeed = 3;
    private float _VerticalSpeed = 0;
    #endregion

    #region Ground check variables
    [Header("Ground Check")]
    public LayerMask _GroundLayerMask;
    public float _GroundCheckUpOffset = 0.15f;
    public float _GroundCheckDistance = 0.5f;
    public float _GroundCheckBaseSize;
    /// <summary>
    /// Seconds since the ground check last hit. A jump is still allowed within _CoyoteTime of
    /// leaving a ledge.
    /// </summary>
    private float _CoyoteClock = 0;
    private float _CoyoteTime = 0.2f;
    private float _JumpGroundCheckBuffer = 0.25f;

    #endregion

    [Header("Physics")]
    public PhysicMaterial _JumpPhysicsMaterial;
    public PhysicMaterial _GroundedPhysicsMaterial;

    private Collider _BodyCollider;

    /// <summary>
    /// Seconds since the last jump request, advanced on every physics step and compared against
    /// _JumpGroundCheckBuffer.
    /// </summary>
    private float _JumpClock = 0;

    [Header("Aim Cursor")]
    public Transform _AimCursor;

    private Vector3 _DesiredMoveDir;
    private Vector3 _ControllerLookDir = Vector3.zero;

    private Player _RewiredPlayer;
    private Rigidbody _myRB;
    private pcPlayer_ToolManager _ToolManager;
    private pcPlayer _myPlayer;
    private Camera _Cam;
    private Mouse _Mouse;

    /// <summary>
    /// Bit mask that selects only layer index 8 for the click-to-move raycast.
    /// </summary>
    private LayerMask _MouseMask = 1 << 8;

    private bool _ControllerActive = true;

    void Start()
    {
        _myPlayer = GetComponent<pcPlayer>();
        _ToolManager = GetComponent<pcPlayer_ToolManager>();
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
        _Mouse = ReInput.controllers.Mouse;
        _myRB = GetComponent<Rigidbody>();
        _Cam = Camera.main;
        _BodyCollider = GetComponent<Collider>();

        if (_UseLowGravity == true) Physics.gravity = new Vector3(0, _LowGravity, 0);
    }

    void Update()
    {
        //check if active controller is keyboard
        if (_RewiredPlayer.controllers != null && _RewiredPlayer.controllers.GetLastActiveController() != null)
        {
            // A keyboard or mouse as the last active device switches to mouse aiming, and any
            // other device enables stick look. Having no active controller at all is treated like
            // keyboard and mouse.
            string _controllerName = _RewiredPlayer.controllers.GetLastActiveController().hardwareName.ToLower();
            if (_controllerName.IndexOf("keyboard", StringComparison.CurrentCultureIgnoreCase) >= 0 || _controllerName.IndexOf("mouse", StringComparison.CurrentCultureIgnoreCase) >= 0)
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

        // While level logic is paused, no input is read; only the sprint meter keeps draining, so
        // it recovers during the pause.
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            //decrease sprint meter
            _SprintMeter -= Time.deltaTime;
            if (_SprintMeter < 0) _SprintMeter = 0;

            return;
        }

        bool _fastSprint = false;

        float _horiz = _RewiredPlayer.GetAxis("Move Horizontal");
        float _vert = _RewiredPlayer.GetAxis("Move Vertical");

        // Keeping the previous state lets the crouch messages fire only on the frame the state
        // flips, not on every frame the button is held.
        bool _wasCrouching = IsCrouching;
        {
            if (_CrouchEnabled)
            {
                IsCrouching = _RewiredPlayer.GetButton("Crouch");
            }
            else
            {
                IsCrouching = false;
            }
        }

        if(_wasCrouching != IsCrouching)
        {
            if(IsCrouching)
            {
                SendMessage("MsgCrouchStart", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                SendMessage("MsgCrouchEnd", SendMessageOptions.DontRequireReceiver);
            }
        }

        Vector3 _rightDir = _Cam.transform.right;
        Vector3 _upDir = _Cam.transform.forward;

        //flatten directions
        _rightDir.y = 0;
        // Zeroing y and then renormalizing keeps movement on the ground plane at full length even
        // when the camera is pitched down.
        _rightDir.Normalize();
        _upDir.y = 0;
        _upDir.Normalize();

        // Example: vert 1 and horiz 1 give a length of about 1.41; FixedUpdate clamps it back to
        // 1, so diagonal movement is not faster.
        _DesiredMoveDir = _upDir * _vert + _rightDir * _horiz;
        _DesiredMoveDir.y = 0;

        //desired look direction using sticks
        if (_ControllerActive)
        {
            float _horizLook = _RewiredPlayer.GetAxis("Look Horizontal");
            float _vertLook = _RewiredPlayer.GetAxis("Look Vertical");

            _ControllerLookDir = _upDir * _vertLook + _rightDir * _horizLook;
            _ControllerLookDir.y = 0;
            // Normalized, so stick deflection sets only the direction. A centred stick gives zero
            // length, which FixedUpdate ignores through its 0.01 threshold.
            _ControllerLookDir.Normalize();
        }

        if (_EnableMouseMovement && !_ControllerActive)
        {
            MouseInput();
        }

        if (_SprintEnabled)
        {
            // Crouch takes precedence, so holding both buttons never sprints.
            if (IsCrouching)
            {
                IsSprinting = false;
            }
            else
            {
                IsSprinting = _RewiredPlayer.GetButton("Sprint");
            }

            //sprint exhaust active
            if (_CurrentSprintCooldown > 0)
            {
                _CurrentSprintCooldown -= Time.deltaTime;
                // The meter keeps draining during the cooldown. With the defaults it passes 5 s,
                // the 3 s cooldown starts, and the meter leaves the cooldown at about 2 s, then
                // drains to zero over about 2 more seconds.
                _SprintMeter -= Time.deltaTime;
                IsSprinting = false;
            }
            else if (IsSprinting)
            //sprinting active
            {
                if (_fastSprint == false) _SprintMeter += Time.deltaTime;

                if (_SprintMeter > _MaxSprintDuration)
                {
                    IsSprinting = false;
                    // Crossing _MaxSprintDuration starts the cooldown and sends the message once;
                    // the cooldown branch handles the frames that follow.
                    _CurrentSprintCooldown = _SprintExaustedCooldown;
                    SendMessage("MsgSprintExhausted", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            //not sprinting
            {
                _SprintMeter -= Time.deltaTime;
                if (_SprintMeter < 0) _SprintMeter = 0;
            }
        }

        // The jump fires on button release. The flag is OR-latched because several Update frames
        // can pass between physics steps, and FixedUpdate clears it when it uses the request.
        _WantsToJump = _WantsToJump || _RewiredPlayer.GetButtonUp("Jump");
    }

    /// <summary>
    /// Click-to-move: while "Move To" is held, the mouse ray is cast against layer 8 only and the
    /// player steers toward the hit point.
    /// </summary>
    private void MouseInput()
    {
        if (_RewiredPlayer.GetButton("Move To"))
        {
            RaycastHit hit;
            if (Physics.Raycast(_Cam.ScreenPointToRay(_Mouse.screenPosition), out hit, Mathf.Infinity, _MouseMask))
            {
                MouseMovement(hit.point);
            }
        }
    }

    private void MouseMovement(Vector3 targetPosition)
    {
        // Scaling by 0.25 turns distance into speed: a target 2 units away gives 0.5, and 4 or
        // more units gives full speed after the clamp.
        Vector3 dir = (targetPosition - transform.position) * 0.25f;
        dir.y = 0;
        dir = Vector3.ClampMagnitude(dir, 1);

        // Dead zone: an sqrMagnitude of 0.1 is a length of about 0.32, which means the target is
        // within about 1.26 units. Below that the player stops instead of jittering in place.
        if (dir.sqrMagnitude < 0.1f) dir = Vector3.zero;

        // Added to the keyboard or stick direction from the same frame; FixedUpdate clamps the sum
        // to length 1.
        _DesiredMoveDir += dir;
    }

    private void FixedUpdate()
    {
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            Debug.Log("level logic can't update!");
            // Freezes the body while level logic is paused. Update also returns early then, so no
            // new input builds up.
            StopMovement();
            return;
        }

        bool _isGrounded = CheckIfGrounded();

        if (_isGrounded)
        {
            _CoyoteClock = 0;
        }
        else
        {
            _CoyoteClock += Time.deltaTime;
        }

        // Any jump request, even one that is rejected, forces airborne for the next
        // _JumpGroundCheckBuffer seconds, even if the ground check still hits just after take-off.
        if (_JumpClock < _JumpGroundCheckBuffer)
        {
            _isGrounded = false;
        }

        IsGrounded = _isGrounded;

        if (IsGrounded)
        {
            _BodyCollider.material = _GroundedPhysicsMaterial;
            _VerticalSpeed = 0;
        }
        else
        {
            _BodyCollider.material = _JumpPhysicsMaterial;
            _VerticalSpeed -= 9.8f * Time.fixedDeltaTime;
        }

        // Overrides the airborne choice above. The jump material stays only while the body is
        // rising, and a falling body gets the grounded material again.
        if (_myRB.velocity.y < 0)
        {
            _BodyCollider.material = _GroundedPhysicsMaterial;
        }

        if (_WantsToJump)
        {
            _WantsToJump = false;
            _JumpClock = 0;
            _BodyCollider.material = _JumpPhysicsMaterial;

            // Coyote jump: allowed within _CoyoteTime of the last ground hit, but only if the body
            // is not already rising faster than 0.1. A jump already in its ascent, with an upward
            // speed of 3, is therefore blocked.
            if (IsGrounded || (_CoyoteClock <= _CoyoteTime && _myRB.velocity.y <= 0.1f))
            {
                // Only vertical velocity is set, because horizontal motion comes from
                // MovePosition; x and z are kept as they are.
                _myRB.velocity = new Vector3(_myRB.velocity.x, _JumpSpeed, _myRB.velocity.z);
                IsGrounded = false;
                SendMessage("MsgJumpStart", SendMessageOptions.DontRequireReceiver);
            }
        }

        _JumpClock += Time.fixedDeltaTime;

        // Crouch beats sprint. An in-use tool scales whichever speed was chosen, so walk speed 3
        // with a multiplier of 0.5 gives 1.5.
        float _moveSpeed = _WalkSpeed;
        if (IsCrouching) _moveSpeed = _CrouchSpeed;
        else if (IsSprinting) _moveSpeed = _SprintSpeed;

        if (_ToolManager.ActiveTool && _ToolManager.ActiveTool.IsBeingUsed)
        {
            _moveSpeed *= _ToolManager.ActiveTool._UseSpeedMul;
        }

        Vector3 _moveVel = Vector3.ClampMagnitude(_DesiredMoveDir, 1) * _moveSpeed;
        // Desired direction is kept for every physics step of a frame; Update rebuilds it every frame.

        _myRB.MovePosition(_myRB.transform.position + _moveVel * Time.fixedDeltaTime);

        // Exposes the planned horizontal velocity, not the rigidbody's measured one. IsMoving in
        // the base class and the animation and sound components read this value.
        CurrentVelocity = _moveVel;
        Vector3 _moveHorizVel = CurrentVelocity;
        _moveHorizVel.y = 0;

        if (_ControllerActive == false)
        {
            // Mouse mode faces the aim cursor, flattened so the body turns only around the
            // vertical axis.
            Vector3 _lookDir = _AimCursor.transform.position - transform.position;
            _lookDir.y = 0;
            _lookDir.Normalize();
            _myRB.MoveRotation(Quaternion.LookRotation(_lookDir, Vector3.up));
        }
        else
        {
            // A stick near centre leaves the rotation unchanged instead of snapping to a default
            // direction.
            if (_ControllerLookDir.sqrMagnitude > 0.01)
            {
                Quaternion _targetLook = Quaternion.LookRotation(_ControllerLookDir, Vector3.up);
                _myRB.MoveRotation(Quaternion.Lerp(_myRB.rotation, _targetLook, _ControllerLookSmoothing));
            }
        }
    }

    /// <summary>
    /// Zeroes both the reported velocity and the rigidbody's velocities; FixedUpdate calls it on
    /// every paused physics step.
    /// </summary>
    public void StopMovement()
    {
        CurrentVelocity = Vector3.zero;
        _myRB.velocity = Vector3.zero;
        _myRB.angularVelocity = Vector3.zero;
    }

    private bool CheckIfGrounded()
    {
        //fast downward raycast to check grounded state

        float _currentGroundCheckDist = _GroundCheckDistance;
        // Low gravity doubles the probe length, so 0.5 becomes 1.0.
        if (_UseLowGravity) _currentGroundCheckDist *= 2f;

        // A base size of 0 or less selects a single ray. It starts _GroundCheckUpOffset above the
        // pivot and spans the offset plus the distance, so with the defaults it is 0.65 long and
        // reaches 0.5 below the pivot.
        if (_GroundCheckBaseSize <= 0)
        {
            RaycastHit _hit;
            return Physics.Raycast(new Ray(transform.position + Vector3.up * _GroundCheckUpOffset, Vector3.down), out _hit,
                (_currentGroundCheckDist + _GroundCheckUpOffset), _GroundLayerMask, QueryTriggerInteraction.Ignore);
        }
        else
        {
            //cast box
            Vector3 _boxCenter = transform.position + Vector3.up * _GroundCheckUpOffset;
            // Unity treats this vector as half extents, so the box covers twice
            // _GroundCheckBaseSize across and 0.2 in height, rotated with the player.
            Vector3 _boxSize = new Vector3(_GroundCheckBaseSize, 0.1f, _GroundCheckBaseSize);
            return Physics.BoxCastNonAlloc(_boxCenter, _boxSize, Vector3.down, sRacastHits, transform.rotation,
                    (_currentGroundCheckDist + _GroundCheckUpOffset), _GroundLayerMask) > 0;
        }
    }

    /// <summary>
    /// Scratch buffer shared by all instances for the box cast; only the hit count is used.
    /// </summary>
    private static RaycastHit[] sRacastHits = new RaycastHit[128];
}
