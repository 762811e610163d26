/*
 * Moves a world-space aim cursor around the player and shows or hides its mesh. Each frame Update
 * picks controller or mouse mode from the last active Rewired controller. Controller mode pushes
 * the cursor outward with the stick. Mouse mode eases it toward the point the mouse ray hits. Both
 * modes measure from a smoothed copy of the player position and keep the cursor within _MaxRadius.
 * ToggleCursorActive sets a flag, and the next Update reads it to grow the mesh, or to shrink it
 * and pin it in place.
 */
using UnityEngine;
using Rewired;
using ECM2;

public class AimCursorMover : MonoBehaviour
{
    public bool _ControllerActive = true;
    public float _MoveSpeed = 5f;
    public float _MaxRadius = 3f;
    private float _BaseJump = 3;
    private Vector3 smoothMovementDirection = Vector3.zero;
    private bool _Active = true;
    private float _ArmModeBonus = 0.1f;
    private bool _AimingThrow = true;
    public bool _IgnoreYOffset = false;

    public Transform _PlayerTransform;
    private Vector3 _SmoothPlayerPosition;

    public Transform _AimMesh;

    private Vector3 _Offset;
    private float _yOffsetSmoothing;
    private Vector3 _AdjustedOffset;
    private float _yOffset;
    private Rewired.Player _Player;
    
    private Mouse _Mouse;
    private Camera _Camera;
    private float _MaxFollowerBonus;
    private Vector3 _LastKnownPosition = Vector3.zero;
    private Vector3 _AimMeshOffset;
    public Vector3 _HitSpot;
    public LayerMask _MouseMask;

    public RectTransform _MouseCanvas;
    public RectTransform _MouseIcon;
    
    #region MonoBehaviour Functions
    
    private void Start()
    {
        _Player = ReInput.players.GetPlayer(0);
        _Mouse = ReInput.controllers.Mouse;
        // Stores the mesh's authored local position so both input modes can restore it after the
        // mesh was pinned in world space while inactive.
        _AimMeshOffset = _AimMesh.localPosition;
        // The mesh starts at zero scale, so ChangeScale grows it in on the first active frame.
        _AimMesh.localScale = Vector3.zero;
        _Camera = Camera.main;
        _MouseIcon.gameObject.SetActive(false);
        Cursor.lockState = CursorLockMode.Confined;
        // Seeds the smoothed position so the first lerp doesn't sweep in from the world origin.
        _SmoothPlayerPosition = _PlayerTransform.position;
    }
    
    #endregion
    
    #region Update to move cursor & handle player power logic
    void Update()
    {
        // Determine last active input hardware
        if ((_Player.controllers != null) && (_Player.controllers.GetLastActiveController() != null))
        {
            string activeInputHardware = _Player.controllers.GetLastActiveController().hardwareName.ToLower();

            // A hardware name containing "keyboard" or "mouse" selects mouse mode, and any other
            // controller selects controller mode. When no controller has been active yet, mouse
            // mode is used.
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
        
        // Smooth out player position values
        _SmoothPlayerPosition = Vector3.Lerp(_SmoothPlayerPosition, _PlayerTransform.position, 1f - Mathf.Pow(0.0001f, Time.deltaTime));
        
        if (_ControllerActive) // Behaviour on controller input
        {
            ControllerInput();
        }
        else // Behaviour on mouse+key input
        {
            Cursor.lockState = CursorLockMode.Confined;
            PositionMouseCursor();
            MouseInput();
        }
        
        // Determine if cursor should be scaled in or not
        if (_Active)
        {
            // Records the last active position so the inactive branch can hold the mesh there
            // while it shrinks.
            _LastKnownPosition = transform.position;
            ChangeScale(true);
        }
        else
        {
            ChangeScale(false);
            // Adds the mesh's own vertical local offset, so the pinned mesh sits at the same
            // height it had while it was a child-positioned cursor.
            _AimMesh.position = _LastKnownPosition + (Vector3.up * _AimMeshOffset.y);
        }
    }
    
    #endregion
    
    #region Controller Input Logic
    private void ControllerInput()
    {
        // Undoes any world-space pinning left over from the inactive state.
        _AimMesh.localPosition = _AimMeshOffset;
        
        Vector2 newInput = new Vector2
        {
            x = _Player.GetAxis("Move Horizontal"),
            y = _Player.GetAxis("Move Vertical")
        };

        Vector3 dir = Vector3.zero;

        float smoothAmount = 0.004f;

        dir += (Vector3.right * newInput.x);
        dir += (Vector3.forward * newInput.y);

        // Turns the stick vector into a direction relative to the camera, so pushing up moves the
        // cursor away from the camera.
        dir = dir.relativeTo(_Camera.transform, true);
        
        // Handle updating Aim Cursor's vertical position.
        
        // Keep track of player's vertical position
        float targetHeight = _SmoothPlayerPosition.y;
        
        // While aiming a throw, the cursor height follows _HitSpot. Otherwise it follows the
        // player, and _HitSpot is reset to the smoothed player position.
        if (_AimingThrow && !_IgnoreYOffset)
        {
            targetHeight = _HitSpot.y;
        }
        else
        {
            targetHeight = _SmoothPlayerPosition.y;
            _HitSpot = _SmoothPlayerPosition;
        }

        // Set value to be vertically offset in chunks,
        // whenever player jumps to another ground point
        float targetChange = targetHeight - _SmoothPlayerPosition.y;
        // Zeroing y first means the ClampMagnitude below limits only horizontal distance. Height
        // is clamped separately to ±_MaxRadius.
        _Offset.y = 0f;

        // Set horizontal offsetting of cursor based on movement input
        smoothMovementDirection = Vector3.Lerp(smoothMovementDirection, dir, 1f - Mathf.Pow(smoothAmount, Time.deltaTime));
        // _Offset accumulates, so a held stick keeps pushing the cursor outward and a released
        // stick leaves it in place. At _MoveSpeed 5, full stick moves it about 5 units/s and
        // reaches a _MaxRadius of 3 in roughly 0.6 s, plus smoothing lag.
        _Offset += smoothMovementDirection * Time.deltaTime * _MoveSpeed;
        _Offset = Vector3.ClampMagnitude(_Offset, _MaxRadius);
        
        // Lerp to snap vertical distance over time
        _yOffsetSmoothing = Mathf.Lerp(_yOffsetSmoothing, targetChange, 1f - Mathf.Pow(smoothAmount, Time.deltaTime));
        _yOffsetSmoothing = Mathf.Clamp(_yOffsetSmoothing, -_MaxRadius, _MaxRadius);
        _Offset.y = _yOffsetSmoothing;

        transform.position = _SmoothPlayerPosition + _Offset + (_yOffset * Vector3.up);
    }

    /// <summary>
    /// Only sets the flag. Update applies scaling and pinning on the next frame.
    /// </summary>
    public void ToggleCursorActive(bool active)
    {
        if (!active)
        {
            _Active = false;
        }

        if (active)
        {
            _Active = true;
        }
    }

    private void ChangeScale(bool scaleUp)
    {
        if (scaleUp)
        {
            // Growing runs at 10 units/s, so 0 to 1 takes 0.1 s. Shrinking at 5 units/s takes 0.2
            // s.
            _AimMesh.localScale = Vector3.MoveTowards(_AimMesh.localScale,
                Vector3.one, Time.deltaTime * 10f);
        }
        else
        {
            _AimMesh.localScale = Vector3.MoveTowards(_AimMesh.localScale,
                Vector3.zero, Time.deltaTime * 5f);
        }
    }
    
    #endregion

    #region MouseInput & Cursor Positioning

    private void MouseInput()
    {
        // Shoot a ray at the screen. Place aim cursor's position where the ray collides with the ground
        RaycastHit hitInfo; 
        // If the ray hits nothing in _MouseMask, the cursor keeps last frame's position.
        if (Physics.Raycast(_Camera.ScreenPointToRay(_Mouse.screenPosition), out hitInfo, Mathf.Infinity,
                _MouseMask))
        {
            MouseMovement(hitInfo.point);
        }
    }
    
    private void MouseMovement(Vector3 targetPosition)
    {
        _AimMesh.localPosition = _AimMeshOffset;
        
        float targetHeight = 0f;

        if (_AimingThrow && !_IgnoreYOffset)
        {
            targetHeight = _HitSpot.y;
        }
        else
        {
            _HitSpot = _PlayerTransform.position;
            targetHeight = _PlayerTransform.position.y;
        }

        // The horizontal offset is clamped on its own. A hit 5 units away with _MaxRadius 3 gives
        // an offset of 3 units in that direction.
        Vector3 clampedMoveDist = targetPosition - _SmoothPlayerPosition;
        clampedMoveDist.y = 0f;

        Vector3 offset = Vector3.ClampMagnitude(clampedMoveDist, _MaxRadius);

        Vector3 verticalOffset = (targetHeight - _SmoothPlayerPosition.y) * Vector3.up;
        // Clamping the vertical part separately lets the combined offset reach about 1.41 ×
        // _MaxRadius.
        verticalOffset = Vector3.ClampMagnitude(verticalOffset, _MaxRadius);

        offset += verticalOffset;
        
        // Lerp so that it doesn't instantly snap to position
        float smoothFactor = 0.002f;
        // Eases the offset so the cursor doesn't jump with the mouse. It closes 99.8% of the gap
        // per second.
        _Offset = Vector3.Lerp(_Offset, offset, 1f - Mathf.Pow(smoothFactor, Time.deltaTime));

        transform.position = _SmoothPlayerPosition + _Offset;
    }

    private void PositionMouseCursor()
    {
        Vector2 anchoredPosition;

        // Passing null as the camera is how Unity maps a screen point into a Screen Space Overlay
        // canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_MouseCanvas, _Mouse.screenPosition, null, out anchoredPosition);
        
        _MouseIcon.anchoredPosition = anchoredPosition;
    }
    
    #endregion
}
