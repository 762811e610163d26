/*
 * Walks a ghost around a loop of waypoints and scares the player on contact. Each frame,
 * UpdatePoint moves the target on once the ghost is within 0.1 units, and MoveTowardsNextPoint
 * steps and turns toward that target. A hit applies a penalty and a launch, makes the ghost swell,
 * reverses its route and runs a light-flicker sequence, during which the ghost stands still. The
 * level ending event stops any further hits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcLibrary_GhostBehavior : MonoBehaviour, ILevelEndingEvent
{
    public Transform _WayPointHolder;
    List<Transform> _WayPoints;

    /// <summary>
    /// This starts at 1 because Start places the ghost at waypoint 0, heading to waypoint 1.
    /// </summary>
    int _CurrentNumber = 1;

    Vector3 _FacingDirection;
    Vector3 _PreviousPoint;
    Vector3 _CurrentPoint;

    float _MoveSpeed = 2.5f;
    float _TurnSpeed = 5f;
    float _DistanceToPoint = 0f;
    float _DistanceToPointThreshold = 0.1f;

    bool _HurtPlayer = false;
    float _HurtPlayerClock = 0f;
    float _HurtPlayerCooldown = 4f;

    bool _Reversed = false;

    bool _Scaring = false;

    public Transform _LightContainer;
    Light[] _SpotLights;

    public AnimationCurve _ScaleCurve;

    float _ScaleClock = 1f;
    float _BigScale = 1.5f;

    [Header( "Juice" )]
    public PC.CAudioClipList _LightningSFX;
    public PC.CAudioClipList _MonsterSFX;
    public PC.CAudioClipList _ScreamSFX;
    public ParticleSystem _ScareVFX;

    bool _HasLevelEnded = false;

    void Start()
    {
        _SpotLights = _LightContainer.GetComponentsInChildren<Light>();

        // GetComponentsInChildren also returns the holder's own transform first, which is removed
        // below. Nested children count as waypoints too, and at least two are needed.
        Transform[] possdWaypts = _WayPointHolder.GetComponentsInChildren<Transform>();
        _WayPoints = new List<Transform>();

        for( int i = 0; i < possdWaypts.Length; i++) { _WayPoints.Add( possdWaypts[i] ); }

        _WayPoints.RemoveAt(0);

        _PreviousPoint = _WayPoints[0].position;
        _CurrentPoint = _WayPoints[1].position;

        transform.position = _PreviousPoint;

        _FacingDirection = transform.forward;

        pcEventSystem.Register<ILevelEndingEvent>( this );
    }

    void OnDestroy()
    {
        pcEventSystem.Unregister<ILevelEndingEvent>( this );
    }

    public void OnLevelEnding()
    {
        _HasLevelEnded = true;
    }

    void Update()
    {
        if(!_Scaring) 
        {
            UpdatePoint();
            MoveTowardsNextPoint();
        }

        _HurtPlayerClock -= Time.deltaTime;

        // A new hit becomes possible 4 s after the last one.
        if( _HurtPlayerClock <= 0f ) { _HurtPlayer = false; }   // - deal damage again.

        // A hit sets the scale clock to 0, which gives one second of swelling along the curve
        // between 1 and 1.5 times normal size.
        if ( _ScaleClock < 1f ) {  ScaleMonster(); }
    }

    void ScaleMonster()
    {
        _ScaleClock += Time.deltaTime;
        transform.localScale = Vector3.Lerp( Vector3.one, Vector3.one * _BigScale, _ScaleCurve.Evaluate( _ScaleClock ) );
    }

    void MoveTowardsNextPoint()
    {
        transform.position = Vector3.MoveTowards( transform.position, _CurrentPoint, _MoveSpeed * Time.deltaTime );

        // Facing follows the current segment, not the ghost's position. MoveTowards on the vector
        // limits turning to 5 units per second.
        Vector3 targetDir = ( _CurrentPoint - _PreviousPoint );
        targetDir.y = 0f;
        targetDir = targetDir.normalized;
        _FacingDirection = Vector3.MoveTowards( _FacingDirection, targetDir, _TurnSpeed * Time.deltaTime );
        transform.LookAt( _FacingDirection + transform.position );
    }

    void UpdatePoint()
    {
        _DistanceToPoint = Vector3.Distance( transform.position, _CurrentPoint );

        if ( _DistanceToPoint <= _DistanceToPointThreshold ) 
        {
            _PreviousPoint = _CurrentPoint;
            
            if( _Reversed ) 
            {
                _CurrentNumber--;
            }
            else 
            {
                _CurrentNumber++;
            }

            // The index wraps in both directions: with four waypoints, index 4 becomes 0 and index
            // -1 becomes 3.
            if( _CurrentNumber >= _WayPoints.Count ) 
            { 
                _CurrentNumber = 0; 
            }

            if( _CurrentNumber < 0 )
            {
                _CurrentNumber = _WayPoints.Count - 1;
            }

            _CurrentPoint = _WayPoints[_CurrentNumber].position;
        }
    }

    void OnTriggerEnter( Collider other )
    {
        // After the level ends, the ghost keeps walking but no longer hurts the player.
        if( _HasLevelEnded ) { return; }

        if( other.CompareTag( "Player" ) && !_HurtPlayer )
        {
            _ScaleClock = 0f;
            pcLevelPenaltySystem.Instance.IncurPenalty();
            _HurtPlayerClock = _HurtPlayerCooldown;
            _HurtPlayer = true;
            other.attachedRigidbody.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();

            StartCoroutine( ScareRoutine() );
        }
    }

    /// <summary>
    /// Swaps the travel direction partway along a segment. If the ghost is heading from waypoint 2
    /// to 3, the previous point becomes 3 and the target becomes 2, so the ghost turns back from
    /// where it stands.
    /// </summary>
    void ReverseDirection()
    {
        _Reversed = !_Reversed;

        _PreviousPoint = _CurrentPoint;

        if( _Reversed )
        {
            _CurrentNumber--;

            if (_CurrentNumber < 0)
            {
                _CurrentNumber = _WayPoints.Count - 1;
            }
        }
        else
        {
            _CurrentNumber++;

            if (_CurrentNumber >= _WayPoints.Count)
            {
                _CurrentNumber = 0;
            }
        }

        _CurrentPoint = _WayPoints[_CurrentNumber].position;
    }

    /// <summary>
    /// The lights go off at 0 s, on at 0.6, off at 0.7, on at 1.0, off at 1.4 and on at 1.7 s, when
    /// movement resumes. The scream plays at 0.3 s.
    /// </summary>
    IEnumerator ScareRoutine()
    {
        _LightningSFX.Play();
        _MonsterSFX.Play();
        _ScareVFX.Play();

        _Scaring = true;

        ReverseDirection();

        for( int i = 0; i < _SpotLights.Length; i++ ) { _SpotLights[i].enabled = false; }

        yield return new WaitForSeconds( 0.3f );

        _ScreamSFX.Play();

        yield return new WaitForSeconds( 0.3f );

        for( int i = 0; i < _SpotLights.Length; i++ ) { _SpotLights[i].enabled = true; }

        yield return new WaitForSeconds( 0.1f );

        for (int i = 0; i < _SpotLights.Length; i++) { _SpotLights[i].enabled = false; }

        yield return new WaitForSeconds( 0.3f );

        for (int i = 0; i < _SpotLights.Length; i++) { _SpotLights[i].enabled = true; }

        yield return new WaitForSeconds( 0.4f );

        for (int i = 0; i < _SpotLights.Length; i++) { _SpotLights[i].enabled = false; }

        yield return new WaitForSeconds( 0.3f );

        for (int i = 0; i < _SpotLights.Length; i++) { _SpotLights[i].enabled = true; }

        _Scaring = false;
    }
}
