/*
 * A moppable whose dirt is a mesh that shrinks rather than a texture. Each mop call lowers
 * _TargetMesh's scale on all axes, clamped at _MinScale; once X reaches the minimum or the clean
 * threshold, the dirty particles and their proximity component stop, the mesh hides, the cleaned
 * effect plays and ICleaned is raised.
 */
using UnityEngine;

public class pcMoppable_Toxic : pcMoppable
{
    [Header("Toxic Moppable")]
    public Transform _TargetMesh;
    public float _MinScale;
    public ParticleSystem _DirtyVFX;
    private pcOptimize_ProximityPlayingParticles _DirtyVGXOptimization;
    
    public override void Start()
    {
        base.Start();

        _DirtyVGXOptimization = _DirtyVFX ? _DirtyVFX.GetComponent<pcOptimize_ProximityPlayingParticles>() : null;
    }

    public override void PerformMopping(Vector3 inPos, float inRadius, float inStrength)
    {
        if (_TargetMesh == null)
        {
            return;
        }

        // Strength 2 shrinks each axis by 0.2 per call; position and radius are not used here.
        float sChangeAmmount = inStrength * 0.1f;

        Vector3 sScale = _TargetMesh.localScale - Vector3.one * sChangeAmmount;
        sScale.x = Mathf.Max(sScale.x, _MinScale);
        sScale.y = Mathf.Max(sScale.y, _MinScale);
        sScale.z = Mathf.Max(sScale.z, _MinScale);

        _TargetMesh.localScale = sScale;
        
        // Only the X axis decides when the object counts as cleaned.
        if (sScale.x <= _CleanTreshold || sScale.x <= _MinScale )
        {
            //Stop Dirty VFX
            IsCleaned = true;
            if (_DirtyVFX)
            {
                _DirtyVFX.Stop();
            }

            if (_DirtyVGXOptimization)
            {
                _DirtyVGXOptimization.enabled = false;
            }

            if (_PlayCleanedVFX && _myCleanedVFX) 
            {
                _myCleanedVFX.gameObject.SetActive(true);
                _myCleanedVFX.Play();
            }
            _TargetMesh.gameObject.SetActive(false);
            
            pcEventSystem.Execute<ICleaned>((i, d) => i.OnMoppableCleaned(this));
        }
    }
}
