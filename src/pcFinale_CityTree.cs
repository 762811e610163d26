/*
 * Keeps a tree hidden at zero scale until GrowTree is first called. It then grows the tree to its
 * authored scale over _GrowTime seconds along a curve, with a slightly delayed sound and an
 * optional particle burst.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcFinale_CityTree : MonoBehaviour
{
    Vector3 _DefaultScale;
    bool _HasGrown = false;
    public float _GrowTime = 1f;
    public AnimationCurve _GrowCurve;
    public bool _DisableCollider = false;
    Collider _myCollider;

    [Header( "Juice" )]
    public PC.CAudioClipList _GrowSFX;
    float _SFXVolume = 0.5f;
    public ParticleSystem _GrowVFX;

    // Start is called before the first frame update
    void Start()
    {
        _DefaultScale = transform.localScale;
        transform.localScale = Vector3.zero;

        if (_DisableCollider)
        {
            _myCollider = GetComponent<Collider>();
            _myCollider.enabled = false;
        }
    }

    public void GrowTree()
    {
        // Later calls do nothing once growing has started.
        if( !_HasGrown ) { StartCoroutine( GrowRoutine() ); }
    }

    IEnumerator PlaySound()
    {
        float delay = UnityEngine.Random.Range( 0f, 0.3f );
        yield return new WaitForSeconds( delay );

        // The volume is written onto the clip list itself before each play.
        _GrowSFX._Volume = _SFXVolume;
        _GrowSFX.Play3D( transform.position );
    }

    IEnumerator GrowRoutine()
    {
        _HasGrown = true;

        StartCoroutine( PlaySound() );

        if( _GrowVFX != null )
        {
            _GrowVFX.Play();
        }

        float clock = 0f;
        float growTime = _GrowTime;

        while( clock < 1f )
        {
            clock += Time.deltaTime / growTime;
            // This is unclamped, so curve values above 1 make the tree overshoot its default
            // scale. The final scale is the curve's value just past 1.
            Vector3 newScale = Vector3.LerpUnclamped( Vector3.zero, _DefaultScale, _GrowCurve.Evaluate( clock ) );
            transform.localScale = newScale;

            yield return null;
        }
    }
}
