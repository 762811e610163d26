/*
 * Grows an object once when a spray blob hits it. The hit adds a level bonus, starts a coroutine
 * that scales the object up over _GrowTime, and broadcasts IGrown through pcEventSystem.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using PC;

/// <summary>
/// Growing plant script for the behavior of a growing plant.
/// </summary>
public class pcGrowingPlant : MonoBehaviour
{
    //This is an example of an event interface, use this for communication between scripts from code to
    //code that is loosely hinted towards subject - object relationship. 
    public interface IGrown : IEventSystemHandler
    {
        void OnPlantGrown(pcGrowingPlant inPlant);
    }

    private Vector3 _DefaultScale = Vector3.one;
    public Vector3 _GrowMultipliers = Vector3.one;
    private float _IncreasePercent = 1.2f;

    public AnimationCurve _GrowCurve;

    public float _GrowTime = 1f;

    private bool _HasGrown;

    [Header("Juice")]
    public CAudioClipList _GrowSFX;
    public ParticleSystem _GrowVFX;

    private float _SFXVolume = .6f;
    
    void Start()
    {
        if(_GrowVFX == null)
        {
            _GrowVFX = GetComponentInChildren<ParticleSystem>();
        }

        _DefaultScale = transform.localScale;
    }

    public void MsgHitBySprayBlob(pcPlayer_Tool_Sprayer_Blob inBlob)
    {
        // StartCoroutine runs GrowRoutine up to its first yield, so _HasGrown is already set when
        // this returns and a second hit cannot grow the plant twice.
        if(!_HasGrown)
        {
            pcLevelBonusSystem.Instance.IncurBonus();
            StartCoroutine(GrowRoutine());
            pcEventSystem.Execute<IGrown>((i, d) => i.OnPlantGrown(this));
        }
    }

    private IEnumerator GrowRoutine()
    {
        _HasGrown = true;
        _GrowSFX._Volume = _SFXVolume;
        _GrowSFX.Play3D(transform.position);
        Vector3 growTarget = new Vector3(_DefaultScale.x * _GrowMultipliers.x, _DefaultScale.y * _GrowMultipliers.y, 
            _DefaultScale.z * _GrowMultipliers.z);

        if(_GrowVFX != null)
        {
            _GrowVFX.Play();
        }

        float clock = 0f;
        float growTime = _GrowTime;

        while (clock < 1f)
        {
            clock += Time.deltaTime / growTime;
            // The end scale is the default times the per-axis multipliers, then times 1.2: a
            // default of (1,1,1) with multipliers (1,2,1) ends at (1.2,2.4,1.2) when the curve
            // ends at 1, and the unclamped lerp lets the curve overshoot.
            Vector3 myScale = Vector3.LerpUnclamped(_DefaultScale, 
                growTarget * _IncreasePercent, _GrowCurve.Evaluate(clock));
            transform.localScale = myScale;
            yield return null;
        }
    }
}
