/*
 * Moves this object to follow a target each physics step, in one of three modes. Exact copies the
 * position, and can also align to the camera's flattened forward or ease toward the target's
 * rotation. DrawString lets the object trail up to _StringDistance behind. LookAhead keeps a fixed
 * world-space offset. Only Exact mode checks _UpdateOnStartOnly; the other two modes keep running
 * regardless.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [Header("Drawstring Mode")]
    public float _StringDistance = 3f;
    
    [Header("LookAhead Mode")]
    public Vector3 _LookAheadDirection;

    public enum FollowMode
    {
        Exact,
        DrawString,
        LookAhead
    }

    public FollowMode _FollowMode;

    public Transform _ObjectToFollow;
    private Camera _Camera;

    public bool _UpdateOnStartOnly = false;
    public bool _RotateWithCamera = false;
    public bool _RotateWithObject = false;
    public bool _RaycastGround = false;
    private Quaternion _Rotation;
    public LayerMask _LayerMask;
    private Vector3 _TargetPoint;
    

    #region Monobehaviour functions
    private void Start()
    {
        _Camera = Camera.main;

        if (_RotateWithObject)
        {
            transform.rotation = _ObjectToFollow.rotation;
        }
        
        transform.position = _ObjectToFollow.position;
    }

    private void FixedUpdate()
    {
        
        if (_FollowMode == FollowMode.Exact && !_UpdateOnStartOnly)
        {
            transform.position = _ObjectToFollow.position;

            if (_RotateWithCamera)
            {
                Vector3 camForward = _Camera.transform.forward;
                camForward.y = 0f;
                transform.forward = camForward;
            }

            if (_RotateWithObject)
            {

                Quaternion targetRotation = _ObjectToFollow.rotation;

                // Eases toward the target rotation at a rate that closes 90% of the gap per second
                // of physics time.
                _Rotation = Quaternion.Lerp(_Rotation, targetRotation, 1f - Mathf.Pow(0.1f, Time.fixedDeltaTime));
                transform.rotation = _Rotation;
            }
        }

        if (_FollowMode == FollowMode.DrawString)
        {
            DrawStringFollow();
        }

        if (_FollowMode == FollowMode.LookAhead)
        {
            LookAheadFollow();
        }
    }
    #endregion

    private void LookAheadFollow()
    {
        // The offset is added in world space and doesn't rotate with the target.
        transform.position = _ObjectToFollow.position + _LookAheadDirection;
    }

    private void DrawStringFollow()
    {
        // Inside the string length the object doesn't move.
        if (Vector3.Distance(transform.position, _ObjectToFollow.position) > _StringDistance)
        {
            Vector3 dir = (_ObjectToFollow.position - transform.position);
            dir = Vector3.ClampMagnitude(dir, _StringDistance);

            // Places the object exactly _StringDistance behind the target along the line between
            // them. A target 5 units away with a distance of 3 pulls the object 2 units closer.
            transform.position = _ObjectToFollow.position - dir;
        }
    }
}
