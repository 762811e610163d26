/*
 * A vacuum-suckable rigidbody that the player can pull or push with sprayer blobs, but only while
 * the player is at or below world y 1. It also moves a separate lift platform's local y between
 * its starting height and _MaximumLiftHeight, one step per call to RaiseLift or LowerLift.
 * StartRaiseLift, StartLowerLift and StopLift only play or stop sounds, so movement needs a caller
 * to step the lift each frame. A filler object's y scale follows the platform height.
 */
using UnityEngine;

public class pcWarehouse_LiftBehavior : pcVacuum_Suckable
{
    private pcPlayer _Player;
    
    private Rigidbody _myRigidbody;

    public Transform _LiftPlatform;
    
    public Transform _LiftBlackFiller;

    public float _LiftSpeed = 2;

    public float _WaterKnockback = 5;

    private float _MinimumLiftHeight;
    public float _MaximumLiftHeight = 5;

    private float _MaximumPlayerHeightBeforeCannotPush = 1;

    [Header("Juice")]
    public pcAudioSourceController _UpLiftAudioSource;
    public pcAudioSourceController _DownLiftAudioSource;

    private void Start()
    {
        _Player = FindObjectOfType<pcPlayer>();
        _myRigidbody = GetComponent<Rigidbody>();
        // The platform's starting local y becomes the lower limit, so it should begin at its
        // lowest point.
        _MinimumLiftHeight = _LiftPlatform.localPosition.y;
    }

    public override void ApplySuck()
    {
        // Above the limit the body is stopped completely rather than just receiving no force.
        if (_Player.transform.position.y > _MaximumPlayerHeightBeforeCannotPush)
        {
            _myRigidbody.velocity = Vector3.zero;
            return;
        }
        
        // Each call adds 0.1 units per second of velocity opposite the player's facing, which
        // pulls the body toward a player facing it; repeated calls accumulate.
        Vector3 neg_original_position = -_Player.transform.forward * .1f;
        _myRigidbody.AddForce(neg_original_position, ForceMode.VelocityChange);
    }

    public void RaiseLift()
    {
        _LiftPlatform.localPosition = new Vector3
        (
            _LiftPlatform.localPosition.x,
            Mathf.MoveTowards(_LiftPlatform.localPosition.y, _MaximumLiftHeight, Time.deltaTime * _LiftSpeed),
            _LiftPlatform.localPosition.z
        );
        SetLocalScaleYOfLiftBlackFillerDependingOnLiftHeight();
    }

    public void LowerLift()
    {
        _LiftPlatform.localPosition = new Vector3
        (
            _LiftPlatform.localPosition.x,
            Mathf.MoveTowards(_LiftPlatform.localPosition.y, _MinimumLiftHeight, Time.deltaTime * _LiftSpeed),
            _LiftPlatform.localPosition.z
        );
        SetLocalScaleYOfLiftBlackFillerDependingOnLiftHeight();
    }

    public void StartRaiseLift()
    {
        _UpLiftAudioSource.Play();
    }

    public void StartLowerLift()
    {
        _DownLiftAudioSource.Play();
    }

    public void StopLift()
    {
        _UpLiftAudioSource.Stop();
        _DownLiftAudioSource.Stop();
    }

    private void SetLocalScaleYOfLiftBlackFillerDependingOnLiftHeight()
    {
        // Example: platform y 0.75 gives (0.75 + 0.25) * 2.589 = 2.589; at y -0.25 the scale is
        // zero.
        float scaleYAmount = (_LiftPlatform.localPosition.y + .25f) * 2.589f;
        _LiftBlackFiller.localScale = new Vector3(_LiftBlackFiller.localScale.x, scaleYAmount,_LiftBlackFiller.localScale.z);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any collider carrying a pcPlayer_Tool_Sprayer_Blob counts as a water hit.
        if (other.GetComponent<pcPlayer_Tool_Sprayer_Blob>() != null)
        {
            OnHitByCleaningBlob();
        }
    }

    public void OnHitByCleaningBlob()
    {
        if (_Player.transform.position.y > _MaximumPlayerHeightBeforeCannotPush)
        {
            return;
        }

        // The impulse along the player's forward pushes the body away from a player facing it.
        _myRigidbody.AddForce(_Player.transform.forward * _WaterKnockback, ForceMode.Impulse);
    }
}
