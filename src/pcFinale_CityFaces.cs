/*
 * Makes a face appear now and then. After a random 10 to 30 s, the eyes and then the mouth grow
 * one by one, hold, then shrink in reverse order, and the wait starts over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcFinale_CityFaces : MonoBehaviour
{
    [Header( "Face" )]
    public AnimationCurve _ScaleCurve;
    public Transform _RightEye;
    public Transform _LeftEye;
    public Transform _Mouth;

    float _RandomInterval;

    float _IntervalMax = 30f;
    float _IntervalMin = 10f;

    float _Clock;

    bool _FaceRevealed;

    public PC.CAudioClipList _FacePops;

    void Start()
    {
        _RightEye.localScale = Vector3.zero;
        _LeftEye.localScale = Vector3.zero;
        _Mouth.localScale = Vector3.zero;

        NewRandomInterval();
    }

    void NewRandomInterval()
    {
        _RandomInterval = UnityEngine.Random.Range( _IntervalMin, _IntervalMax );
    }

    void Update()
    {
        if( !_FaceRevealed )
        {
            _Clock += Time.deltaTime;

            if(_Clock > _RandomInterval )
            {
                // RevealFace sets _FaceRevealed before its first yield, so only one reveal starts
                // even though this check runs every frame.
                StartCoroutine( RevealFace() );
            }
        }
    }

    /// <summary>
    /// The timeline runs as follows: right eye at 0 s, left eye at 0.5 and mouth at 1.0. Shrinking
    /// starts at 6.0, and the last shrink begins at 7.0, when the flag clears and the next random
    /// wait starts counting.
    /// </summary>
    IEnumerator RevealFace()
    {
        NewRandomInterval();
        _Clock = 0f;
        _FaceRevealed = true;

        //  Right Eye
        StartCoroutine( ScaleUpTransform( _RightEye, 1f ) );

        yield return new WaitForSeconds( 0.5f );

        //  Left Eye
        StartCoroutine( ScaleUpTransform( _LeftEye, 1f ) );

        yield return new WaitForSeconds( 0.5f );

        //  Mouth
        StartCoroutine( ScaleUpTransform( _Mouth, 1f ) );

        yield return new WaitForSeconds( 5f );

        StartCoroutine( ScaleDownTransform( _Mouth, 0.5f ) );

        yield return new WaitForSeconds( 0.5f );

        StartCoroutine( ScaleDownTransform( _LeftEye, 0.5f ) );

        yield return new WaitForSeconds( 0.5f );

        StartCoroutine( ScaleDownTransform( _RightEye, 0.5f ) );

        _FaceRevealed = false;
    }

    IEnumerator ScaleUpTransform( Transform targetTransform, float time )
    {
        float clock = 0f;

        while( clock < 1f )
        {
            clock += Time.deltaTime / time;
            // Only the y scale animates, and x and z jump straight to 1. LerpUnclamped lets the
            // curve overshoot past full size.
            float scaleIt = Mathf.LerpUnclamped( 0f, 1f, _ScaleCurve.Evaluate( clock ) );

            Vector3 newScale = new Vector3( 1f, scaleIt, 1f );
            targetTransform.localScale = newScale;

            yield return null;
        }
    }

    IEnumerator ScaleDownTransform( Transform targetTransform, float time )
    {
        float clock = 0f;

        while (clock < 1f)
        {
            clock += Time.deltaTime / time;
            // This is unclamped, so the last frame can dip below zero, and the assignment after
            // the loop settles the scale at zero.
            float scaleIt = Mathf.LerpUnclamped( 1f, 0f, clock );

            Vector3 newScale = new Vector3( 1f, scaleIt, 1f );
            targetTransform.localScale = newScale;

            yield return null;
        }

        targetTransform.localScale = Vector3.zero;
    }
}
