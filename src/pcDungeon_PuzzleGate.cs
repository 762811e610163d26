using Cinemachine;
using PC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gate that opens once enough activations arrive, cutting to its own camera while it shakes and
/// sinks 3 units, then handing the view back.
/// </summary>
public class pcDungeon_PuzzleGate : MonoBehaviour
{
    //  The camera to activate when the gate opens
    public CinemachineVirtualCamera _Camera;

    public Transform _GateHolder;
    public Transform _GateTransform;    // - Shakes this transform
    public GameObject _GateInvisibleBlock;  // - Just makes it so you can't walk where gate will be after the opening.
    public AnimationCurve _EaseCurve;

    //  base position of the gate to shake from.
    Vector3 _BasePos = Vector3.zero;

    [Header( "Shake" )]
    public bool _DoShakeOnHit = true;
    public float _ShakeAmount = 0.06f;
    float _ShakeInterval = 0.05f;

    [Header( "Juice" )]
    //  Audio clips played during the puzzle solution.
    public CAudioClipList _OpenGateSFX;    //  SFX that plays when the gate is opening.

    //  Activations Required to Open the Gate.
    public int _ActivationsRequired = 1;
    
    //      PRIVATE
    float _CurrentShakeTimer = 0f;
    float _CurrentShakePositionChangeTimer = 0f;

    bool _Shaking = false;
    bool _Activated = false;
    int _Activations = 0;

    void Start()
    {   
        // The shake offsets from this captured local position, so the gate transform must sit at
        // rest when Start runs.
        _BasePos = _GateTransform.localPosition;
        // Priority 0 keeps this camera inactive until the gate opens; the sequence raises it to
        // 100 to take over.
        _Camera.Priority = 0;
    }

    void Update()
    {
        if( _Shaking )
        {
            Shake();
        }
    }

    public void ActivateGate()
    {
        // After the gate opens, further activations are ignored and the counter stops growing.
        if( _Activated ) { return; }

        _Activations++;

        // With _ActivationsRequired at 0 or 1 the first call opens the gate; at 3, three separate
        // calls are needed.
        if( _Activations >= _ActivationsRequired )
        {
            //  YAY the puzzle works!
            _Activated = true;

            StartCoroutine( ActivationSequence() );
        }
    }

    IEnumerator ActivationSequence()
    {
        //  Disable the invisible block blocking bas that gets freed up after one time.
        if( _GateInvisibleBlock != null ) { _GateInvisibleBlock.SetActive( false ); }

        //  Play the SFX
        _OpenGateSFX.Play();

        //  Swap to the camera that points to the gate.
        _Camera.Priority = 100;

        //  Wait a short while before the candle puzzle sequence starts
        yield return new WaitForSeconds( 2f );

        //  Have a shaking sequence for a bit before the gate actually opens.
        _Shaking = true;

        //  Have the gate lower itself down.
        Vector3 gateBasePosition = _GateHolder.position;
        // The holder drops 3 units from wherever it stood when the sequence began.
        Vector3 lowerAmount = Vector3.down * 3f;

        float clock = 0f;

        while( clock < 1f )
        {
            // At 0.3 per second the descent takes about 3.3 seconds; the curve shapes the motion
            // within that.
            clock += Time.deltaTime * 0.3f;

            Vector3 newPos = Vector3.Lerp( gateBasePosition, gateBasePosition + lowerAmount, _EaseCurve.Evaluate( clock ) );

            _GateHolder.position = newPos;

            yield return null;
        }

        // Shaking stops here, but the last random offset stays on _GateTransform and is never
        // reset to _BasePos.
        _Shaking = false;

        //  Wait a little more for the gate to  complete its opening sequence.
        yield return new WaitForSeconds( 0.5f );

        //  Swap back to the player cam.
        _Camera.Priority = 0;
    }

    void Shake()
    {
        _CurrentShakePositionChangeTimer -= Time.deltaTime;

        // The offset is re-rolled every 0.05 seconds rather than every frame, so the jitter is the
        // same at any frame rate.
        if( _CurrentShakePositionChangeTimer <= 0f )
        {
            _CurrentShakePositionChangeTimer = _ShakeInterval;

            float rX = UnityEngine.Random.Range( -_ShakeAmount, _ShakeAmount );
            float rZ = UnityEngine.Random.Range( -_ShakeAmount, _ShakeAmount );

            // Only X and Z move; each stays within plus or minus _ShakeAmount of the base
            // position.
            _GateTransform.localPosition = _BasePos + new Vector3( rX, 0f, rZ );
        }
    }
}
