using System.Collections;
using UnityEngine;
using PC;

/// <summary>
/// This script is used to boost the size and change the color of 
/// electronics when sprayed with the blob. After breaking they will not be able 
/// to be hit again, so its straight forward and made to just be plug and play.
/// </summary>
public class pcElectric : MonoBehaviour
{
    private MeshRenderer[] _MeshRenderers;
    public Color _BreakColor = new Color(.5f, .5f, .5f);
    private bool _HasBroken;

    private Vector3 _DefaultScale = Vector3.one;

    private float _IncreasePercent = 1.15f;

    public AnimationCurve _GrowCurve;

    [Header("Juice")]
    public CAudioClipList _BreakSFX;
    public ParticleSystem[] _BreakVFX;

    void Start()
    {
        _MeshRenderers = GetComponentsInChildren<MeshRenderer>();
        
        // An empty effects array falls back to every particle system among the children.
        if(_BreakVFX.Length == 0)
        {
            _BreakVFX = GetComponentsInChildren<ParticleSystem>();
        }

        _DefaultScale = transform.localScale;
    }

    public void MsgHitBySprayBlob(pcPlayer_Tool_Sprayer_Blob inBlob)
    {
        if (!_HasBroken)
        {
            StartCoroutine(BreakRoutine());
        }
    }

    private IEnumerator BreakRoutine()
    {
        // The flag is set before anything else so a second spray hit during the grow animation
        // cannot start the routine again.
        _HasBroken = true;
        _BreakSFX.Play3D(transform.position);

        if(_BreakVFX.Length > 0)
        {
            for(int i = 0; i < _BreakVFX.Length; i++)
            {
                _BreakVFX[i].Play();
            }
        }

        for (int i = 0; i < _MeshRenderers.Length; i++)
        {
            // Using .material gives each renderer its own material copy, so only this object turns
            // the break color.
            _MeshRenderers[i].material.color = _BreakColor;
        }

        float clock = 0f;
        float growTime = 1f;
        while(clock < 1f)
        {
            clock += Time.deltaTime / growTime;
            // LerpUnclamped lets the curve overshoot past 1.15 times the size; the loop finishes
            // after about one second of game time.
            Vector3 myScale = Vector3.LerpUnclamped(_DefaultScale, _DefaultScale *
                _IncreasePercent, _GrowCurve.Evaluate(clock));
            transform.localScale = myScale;
            yield return null;
        }
    }
}
