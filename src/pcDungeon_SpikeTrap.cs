/*
 * Moves one spike and its blocking collider between hidden and raised positions when SpikeUp and
 * SpikeDown are called, with the damage collider enabled only while the spike is up. On contact it
 * penalizes and launches the player once per raise. Start must run before SpikeUp, because it
 * records the spike's authored local position as the hidden one, and local zero is the raised
 * position.
 */
using PC;
using System.Collections;
using UnityEngine;

public class pcDungeon_SpikeTrap : MonoBehaviour
{
    float _SpikeTime = 4f;

    public Transform _Spike;
    Vector3 _SpikeOffset;

    public float _SpikeClock = 0f;

    float _StabTime = 0.25f;
    float _WithdrawTime = 0.25f;
    float _RestTime = 0.5f;

    bool _InStabMode = false;
    bool _StabbedPlayer = false;

    public Collider _DamageCollider;

    public Collider _BlockingCollider;
    Vector3 _BlockingColliderDefaultPos;
    /// <summary>
    /// This local offset, one unit down, is where the blocking collider is sunk out of the way
    /// while the spike is down.
    /// </summary>
    Vector3 _BlockingColliderHiddenPos = Vector3.down * 1f;

    //  The Spike Sound Zone that this spike spent out of
    //  If this is null it means just play the sound from its own 3D position.
    public pcDungeon_SpikeSound _SpikeSoundZone;

    private void Start()
    {
        _DamageCollider.enabled = false;
        _SpikeOffset = _Spike.localPosition;
        _BlockingColliderDefaultPos = _BlockingCollider.transform.localPosition;
        _BlockingCollider.transform.localPosition = _BlockingColliderHiddenPos;
    }

    public void SpikeUp()
    {
        StartCoroutine( SpikeUpRoutine() );
    }

    IEnumerator SpikeUpRoutine()
    {
        //  If we have a spike sound zone it will be our responsibility to play the sound for us now.
        if( _SpikeSoundZone != null )
        {
            _SpikeSoundZone.PlaySpikeNoise();
        }

        // Clearing the flag lets this raise hurt the player once more.
        _StabbedPlayer = false;

        float clock = 0f;

        while( clock < 1f )
        {
            // Dividing by 0.25 makes the clock reach 1 after a quarter second. Vector3.Lerp
            // clamps, so an overshoot on the last frame still lands exactly on the end positions.
            clock += Time.deltaTime / _StabTime;

            _Spike.localPosition = Vector3.Lerp( _SpikeOffset, Vector3.zero, clock );
            _BlockingCollider.transform.localPosition = Vector3.Lerp( _BlockingColliderHiddenPos, _BlockingColliderDefaultPos, clock );

            // Damage turns on once the rise is past a quarter, about 0.06 s in. It stays on until
            // SpikeDownRoutine turns it off.
            if( clock > 0.25f ) { _DamageCollider.enabled = true; }

            yield return null;
        }
    }

    public void SpikeDown()
    {
        StartCoroutine( SpikeDownRoutine() );
    }

    IEnumerator SpikeDownRoutine()
    {
        float clock = 0f;
        _DamageCollider.enabled = false;

        while ( clock < 1f)
        {
            clock += Time.deltaTime / _WithdrawTime;

            _Spike.localPosition = Vector3.Lerp( Vector3.zero, _SpikeOffset, clock );
            _BlockingCollider.transform.localPosition = Vector3.Lerp( _BlockingColliderDefaultPos, _BlockingColliderHiddenPos, clock );

            yield return null;
        }
    }

    private void OnTriggerEnter( Collider other )
    {
        if( other.CompareTag( "Player" ) && !_StabbedPlayer )
        {
            pcLevelPenaltySystem.Instance.IncurPenalty();
            _StabbedPlayer = true;
            other.attachedRigidbody.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();
        }
    }
}
