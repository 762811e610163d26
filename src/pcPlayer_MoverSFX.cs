/*
 * Plays footstep, breathing, jump and landing effects from the sibling mover's state. Start
 * creates a child object with one looping 2D AudioSource, and Update switches its clip between
 * crouch, sprint and walk sounds while grounded and moving. Breathing follows the sprint meter.
 * Jump and exhaustion sounds arrive from the mover through SendMessage, and landing is detected in
 * Update after a jump.
 */
using UnityEngine;
using PC;

public class pcPlayer_MoverSFX : MonoBehaviour
{
    public AudioClip _WalkSFX;
    public float _WalkSFX_Volume = 1;
    public float _WalkSFX_Pitch = 1;
    public AudioClip _SprintSFX;
    public float _SprintSFX_Volume = 1;
    public float _SprintSFX_Pitch = 1;
    public AudioClip _CrouchSFX;
    public float _CrouchSFX_Volume = 1;
    public float _CrouchSFX_Pitch = 1;
    [Header("Sprint exhuastion")]
    public CAudioSourceChild _SprintBreathingSFX;
    public float _SprintBreathingStart = 0.5f;
    public float _SprintBreathingEnd = 1;
    public CAudioClipList _SprintExhaustReached;
    [Header("Jump")]
    public CAudioClipList _JumpSFX;
    public CAudioClipList _LandSFX;
    public ParticleSystem _JumpVFX;
    public ParticleSystem _LandVFX;

    private pcPlayer _Player;
    private pcPlayer_MoverBase _myMover;

    private AudioSource _AudioSource;
    private bool _HasJumped = false;
    private float _LandedNextMinTime = 0;
    void Start()
    {
        _Player = GetComponent<pcPlayer>();
        _myMover = GetComponent<pcPlayer_MoverBase>();

        // A single looping source is reused for all footstep clips; a spatialBlend of 0 makes it
        // non-spatial.
        GameObject soundsGOB = new GameObject("pcPlayer_MoverSFX");
        soundsGOB.transform.SetParent(transform);
        soundsGOB.transform.localPosition = Vector3.zero;
        soundsGOB.transform.localRotation = Quaternion.identity;
        AudioSource _as = soundsGOB.AddComponent<AudioSource>();
        _as.playOnAwake = false;
        _as.volume = 1;
        _as.pitch = 1;
        _as.spatialBlend = 0;
        _as.loop = true;
        _AudioSource = _as;

        _SprintBreathingSFX.Create(gameObject, "SprintBreathingSFX");
    }

    // Update is called once per frame
    void Update()
    {
        // All sounds stop while level logic is paused or time is stopped.
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false || Time.timeScale == 0)
        {
            _AudioSource.Stop();
            _SprintBreathingSFX.Stop();
            return;
        }

        if (_myMover.IsMoving == false || _myMover.IsGrounded == false)
        {
            _AudioSource.Stop();
        }
        else
        {
            // Crouch is checked before sprint, matching the mover's speed priority. Volume is
            // rescaled by the global SFX volume every frame, so setting changes apply at once.
            if (_myMover.IsCrouching)
            {
                _AudioSource.clip = _CrouchSFX;
                _AudioSource.volume = _CrouchSFX_Volume * pcSoundManager.Instance.SfxVolumeFloat;
                _AudioSource.pitch = _CrouchSFX_Pitch;
                if (_AudioSource.isPlaying == false) _AudioSource.Play();
            }
            else if (_myMover.IsSprinting)
            {
                _AudioSource.clip = _SprintSFX;
                _AudioSource.volume = _SprintSFX_Volume * pcSoundManager.Instance.SfxVolumeFloat;
                _AudioSource.pitch = _SprintSFX_Pitch;
                if (_AudioSource.isPlaying == false) _AudioSource.Play();
            }
            else
            {
                _AudioSource.clip = _WalkSFX;
                _AudioSource.volume = _WalkSFX_Volume * pcSoundManager.Instance.SfxVolumeFloat;
                _AudioSource.pitch = _WalkSFX_Pitch;
                if (_AudioSource.isPlaying == false) _AudioSource.Play();
            }
        }

        // Breathing plays while the sprint meter is between _SprintBreathingStart and _SprintBreathingEnd of its
        // maximum; at the maximum the exhaustion clip takes over.
        pcPlayer_Mover_ECM2 moverECM2 = _myMover as pcPlayer_Mover_ECM2;
        // If the mover is not a pcPlayer_Mover_ECM2, the ratio is 0, so breathing plays only when
        // _SprintBreathingStart is 0 or less. Example: with a 5 s maximum, start 0.5 and end 1,
        // breathing plays while the meter is between 2.5 and 5 s.
        float sprintRatio = moverECM2 ? moverECM2.CurrentSprintMeter / moverECM2._MaxSprintDuration : 0;
        if (sprintRatio >= _SprintBreathingStart && sprintRatio < _SprintBreathingEnd)
        {
            if (_SprintBreathingSFX.IsPlaying() == false) _SprintBreathingSFX.Play();
        }
        else
        {
            _SprintBreathingSFX.Stop();
        }

        // Landing is accepted only more than 0.1 s after MsgJumpStart and only while the mover
        // reports grounded. Clearing _HasJumped makes it play once per jump.
        if (_HasJumped && _myMover.IsGrounded && Time.time > _LandedNextMinTime)
        {
            _HasJumped = false;
            _LandSFX.Play();
            if (_LandVFX) _LandVFX.Play();
        }
    }

    void MsgSprintExhausted()
    {
        _SprintExhaustReached.Play();
    }

    void MsgJumpStart()
    {
        _JumpSFX.Play();
        _HasJumped = true;
        _LandedNextMinTime = Time.time + 0.1f;
        if (_JumpVFX) _JumpVFX.Play();
    }
}
