/*
 * Copies the sibling mover's state into Animator parameters every frame and drives the jump and
 * landing triggers. MsgJumpStart, received through SendMessage, arms the landing check, and Update
 * fires the landing trigger once the mover reports ground again.
 */
using UnityEngine;

public class pcPlayer_MoverAnimator : MonoBehaviour
{
    private pcPlayer _Player;
    private pcPlayer_MoverBase _myMover;
    private AudioSource _AudioSource;
    private bool _HasJumped;
    public Animator _myAnimator;
    private float _Speed;
    private float _LandedNextMinTime = 0;

    void Start()
    {
        _Player = GetComponent<pcPlayer>();
        _myMover = GetComponent<pcPlayer_MoverBase>();
    }

    // Update is called once per frame
    void Update()
    {
        bool _canUpdateLogic = pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate();

        // Speed moves toward the velocity magnitude at 15 units per second, so going from 0 to a
        // walk speed of 3 takes 0.2 s. Dividing by walk speed and clamping makes walking and
        // anything faster both read as 1.
        _Speed = Mathf.MoveTowards(_Speed, _myMover.CurrentVelocity.magnitude, Time.deltaTime * 15);
        _myAnimator.SetFloat("Speed", _canUpdateLogic ? Mathf.Clamp01(_Speed / _myMover._WalkSpeed) : 0);
        _myAnimator.SetBool("IsSprinting", _canUpdateLogic ? _myMover.IsSprinting : false);
        _myAnimator.SetBool("IsCrouching", _myMover.IsCrouching);
        _myAnimator.SetBool("IsGrounded", _myMover.IsGrounded);

        if (_HasJumped && _myMover.IsGrounded && Time.time > _LandedNextMinTime)
        {
            _HasJumped = false;
            _myAnimator.ResetTrigger("Jump");
            _myAnimator.SetTrigger("JumpLand");
        }
    }

    void MsgSprintExhausted()
    {

    }

    void MsgJumpStart()
    {
        _myAnimator.ResetTrigger("JumpLand");
        _myAnimator.SetTrigger("Jump");
        _HasJumped = true;
        _LandedNextMinTime = Time.time + 0.1f;
    }

    void MsgBikeMounting()
    {
        _myAnimator.SetTrigger("BikeMounting");
    }

    void MsgBikeDismounting()
    {
        _myAnimator.ResetTrigger("BikeMounting");
    }
}
