/*
 * Squash-and-stretch on the player mesh: a constant breathing pulse, a stretch started by
 * MsgJumpStart and a squash when the mover reports ground after a jump. Each active effect
 * multiplies the base scale recorded in Start, and the product is written every frame.
 */
using UnityEngine;

public class pcPlayer_MeshDeforms : MonoBehaviour
{
    public Transform _Mesh;

    //Breathing
    [Header("Breathing")]
    public bool _Breathe = true;
    public Vector3 _BreatheScale = new Vector3( 1.05f, 1.1f, 1.05f );
    public float _BreatheSpeed = 0.2f;

    //Jumping
    [Header("Jump stretch")]
    public bool _Jump = true;
    public Vector3 _JumpScale = new Vector3(1f, 1.2f, 1f);
    public float _JumpDuration = 0.5f;
    /// <summary>
    /// -1 means the effect is idle; 0 or above is seconds into it.
    /// </summary>
    private float _JumpTimer = -1;

    //Landing
    [Header("LAnd stretch")]
    public bool _Land = true;
    public Vector3 _LandScale = new Vector3(1f, 0.8f, 1f);
    public float _LandDuration = 0.5f;
    private float _LandTimer = -1;

    Vector3 _BaseScale;
    bool _HasJumped = false;

    pcPlayer_MoverBase _myMover;
    /// <summary>
    /// Earliest time a landing can register, so the ground check right after takeoff does not count
    /// as landing.
    /// </summary>
    float _LandedNextMinTime = 0;

    void Start()
    {
        _BaseScale = _Mesh.transform.localScale;
        _myMover = GetComponent<pcPlayer_MoverBase>();
    }

    void Update()
    {
        // Landing needs a prior jump, grounded state and at least 0.1 s since the jump.
        if (_HasJumped && _myMover.IsGrounded && Time.time > _LandedNextMinTime)
        {
            _HasJumped = false;
            _LandTimer = 0;
        }

        Vector3 Scale = _BaseScale;

        if(_Breathe)
        {
            // Oscillates from 0 to 1; with speed 0.2 one full breath takes 10 s, scaling between 1
            // and the breathe scale.
            float lerpDelta = (Mathf.Sin(Mathf.PI * Time.time * _BreatheSpeed) + 1) / 2.0f;
            VecMul( ref Scale, Vector3.Lerp( Vector3.one, _BreatheScale, lerpDelta ) );
        }

        if (_JumpTimer >= 0)
        {
            if (_JumpTimer >= _JumpDuration)
                _JumpTimer = -1;
            else
            {
                // Half a sine wave: 0 at start and end, 1 at mid-duration. Example: 0.25 s into a
                // 0.5 s jump gives full y scale 1.2.
                float lerpDelta = Mathf.Sin(_JumpTimer / _JumpDuration * Mathf.PI);
                VecMul(ref Scale, Vector3.Lerp(Vector3.one, _JumpScale, lerpDelta));
                _JumpTimer += Time.deltaTime;
            }
        }

        if (_LandTimer >= 0)
        {
            if (_LandTimer >= _LandDuration)
                _LandTimer = -1;
            else
            {
                float lerpDelta = Mathf.Sin(_LandTimer / _LandDuration * Mathf.PI);
                VecMul(ref Scale, Vector3.Lerp(Vector3.one, _LandScale, lerpDelta));
                _LandTimer += Time.deltaTime;
            }
        }
        _Mesh.transform.localScale = Scale;
    }

    void VecMul( ref Vector3 inVector, Vector3 inMultiplier)
    {
        inVector.x *= inMultiplier.x;
        inVector.y *= inMultiplier.y;
        inVector.z *= inMultiplier.z;
    }

    void MsgJumpStart()
    {
        // Restarts the stretch even if one is already running.
        _HasJumped = true;
        _JumpTimer = 0;
        _LandedNextMinTime = Time.time + 0.1f;
    }
}
