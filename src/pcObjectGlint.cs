/*
 * Drives a distance-based glint on an object's meshes and an optional particle. Start disables the
 * component when there is no pcObjectGlintManager or no definition. Otherwise it finds the
 * Player-tagged object, caches a property block per material slot of each mesh renderer (appending
 * the definition's extra material when enabled) and spawns an inactive particle. Each pcUpdate
 * turns the distance to the player into percentEffect, combines it with a sine pulse, and writes
 * emission color, extra-material alpha and particle scale. The manager's ObjectGlintLevel switches
 * the effect off at 0 and doubles distances and pulse speed above 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcObjectGlint : pcMonoBehaviour
{
    // Inspector properties
    public pcObjectGlintScriptableObject _GlintDefinition;

    // Used to update the emissive of the mesh
    [System.Serializable]
    public class CMaterialInfo
    {
        public Material _Material;
        /// <summary>
        /// Filled from the renderer's current block for this slot and rewritten each pcUpdate, then
        /// passed back with SetPropertyBlock.
        /// </summary>
        public MaterialPropertyBlock _MatPropBlock;
    }

    // Used to track the individual mesh information
    [System.Serializable]
    public class CMeshRendererInfo
    {
        public Renderer _Renderer;
        public CMaterialInfo[] _Materials;

        // Used for the script created material
        public CMaterialInfo _ExtraMaterial;
        /// <summary>
        /// Slot index of the appended extra material, always the last entry of the renderer's
        /// enlarged material array.
        /// </summary>
        public int _ExtraMaterialIndex;
    }

    // Custom instance settings
    ////////////////////////////////////////////////
    [Header("Used for tutorial")]
    public bool _DoNotScaleWithDistance = false;

    /// <summary>
    /// Per-instance multiplier applied on top of the definition's particle scale.
    /// </summary>
    [Header("Custom Settings")]
    public float _ParticleScale = 1.0f;

    // Private instance variables 
    /////////////////////////////////////////////
    private GameObject _PlayerGO = null;
    /// <summary>
    /// Random 0 to 2 second phase added to Time.time so glints on different objects don't pulse in
    /// step.
    /// </summary>
    private float _RandomTimeOffset = 0.0f;
    private ParticleSystem _Particle = null;
    public bool _DebugLog = false;
    /// <summary>
    /// Set on the first CacheRenderers call so the extra material is never appended twice to the
    /// same renderers.
    /// </summary>
    private bool _HasCachedRenderers = false;
    /// <summary>
    /// Particle local scale captured after parenting; pcUpdate rescales from this value each frame
    /// instead of compounding.
    /// </summary>
    private Vector3 _ParticleScaleBase = Vector3.one;
    private List<CMeshRendererInfo> _MeshInfo = new List<CMeshRendererInfo>();

    // Returns the extent of the largest axis
    float LongestExtent(Vector3 inExtent)
    {
        // Returns the largest component even on ties, e.g. (2, 5, 1) gives 5 and (4, 1, 4) falls
        // through to z, which is 4.
        if (inExtent.x > inExtent.y && inExtent.x > inExtent.z)
            return inExtent.x;
        if (inExtent.y >= inExtent.x && inExtent.y > inExtent.z)
            return inExtent.y;
        return inExtent.z;
    }
    
    void Start()
    {
        // Make sure this exists
        if (pcObjectGlintManager.Instance == null)
        {
            // pcUpdate reads the glint level and update distance from the manager, so without one
            // the component switches itself off.
            this.enabled = false;
            return;
        }

        // Make sure there is a glint definition assigned
        if (_GlintDefinition == null)
        {
            this.enabled = false;
            return;
        }

        // Get a reference to the player
        _PlayerGO = GameObject.FindGameObjectWithTag("Player");

        // Cache render infor
        CacheRenderers();

        // Generate random time for offset
        _RandomTimeOffset = Random.Range(0.0f, 2.0f);

        // Spawn particle
        if (_GlintDefinition._Particle && _GlintDefinition._ParticlePrefab)
        {
            // Instantiated after CacheRenderers has run, so the particle's own renderer is never
            // added to _MeshInfo even once it is parented below.
            GameObject newParticleGO = GameObject.Instantiate(_GlintDefinition._ParticlePrefab);
            newParticleGO.transform.name = "Object Glint Particle";
            _Particle = newParticleGO.GetComponent<ParticleSystem>();

            // Determine particle default position
            Collider col = this.GetComponentInChildren<Collider>();
            if (col)
            {
                _Particle.transform.position = col.bounds.center;
                // Multiplies the prefab's scale by the longest side of the collider's world
                // bounds, e.g. a 2 x 0.5 x 1 box doubles it.
                _Particle.transform.localScale *= LongestExtent(col.bounds.size);
            }
            else
            {
                _Particle.transform.position = this.transform.position;
            }
            // Parenting keeps the world position and scale just set, so the resulting local scale
            // is what gets stored as the base.
            _Particle.transform.SetParent(this.transform);

            // Set inital particle scale
            _ParticleScaleBase = _Particle.transform.localScale;

            // Kept inactive until pcUpdate finds the player close enough and the effect strong
            // enough.
            newParticleGO.gameObject.SetActive(false);
        }
    }

    // Update particle system bounds
    /////////////////////////////////////////////

    public override void pcUpdate()
    {
        // With no Player-tagged object found in Start, nothing is ever updated.
        if (_PlayerGO == null)
            return;

        // Get the distance from the player -> not we could have the system handle this for us but we already have the distance so better to do it here and save unity having to work it out again
        pcObjectGlintManager objGlintManager = pcObjectGlintManager.Instance;
        float dist = (this.transform.position - _PlayerGO.transform.position).magnitude;
        float maxDist = pcObjectGlintManager.Instance._UpdateMaxDistance;
        // Above glint level 1 the update range doubles, e.g. 30 becomes 60.
        if (objGlintManager.ObjectGlintLevel > 1) maxDist *= 2.0f;
        // Pins the distance at the update limit so the object is never culled and percentEffect
        // depends only on the definition, e.g. limit 30 with effect distance 3 clamps to 1.
        if (_DoNotScaleWithDistance)
            dist = maxDist;
        // Out of range the particle is hidden and the material blocks keep whatever values were
        // last written.
        if (dist > maxDist)
        {
            if (_Particle && _Particle.gameObject.activeSelf)
            {
                _Particle.gameObject.SetActive(false);
            }

            return;
        }

        // Get the scale value for the effects based on the distance
        float maxEffectDist = _GlintDefinition._EffectMaxDistance;
        // Halved above level 1, which doubles the pulse rate; the pulse below completes one cycle
        // every 2 * loopTime seconds, e.g. 2 seconds for an interval of 1.
        float loopTime = _GlintDefinition._EmissiveGlowInterval;
        if (objGlintManager.ObjectGlintLevel > 1)
        {
            maxEffectDist *= 2.0f;
            loopTime *= 0.5f;
        }
        // Ramps from 0 at _EffectMaxDistance up to 1 one span further away; the span doubles above
        // level 1 but the start does not. With 3 at level 1, distance 4.5 gives (4.5 - 3) / 3 =
        // 0.5; at level 2, distance 6 gives (6 - 3) / 6 = 0.5.
        float percentEffect = Mathf.Clamp01((dist - _GlintDefinition._EffectMaxDistance) / maxEffectDist);

        // Get the sin wave 
        float emissiveVal = Mathf.Clamp01((Mathf.Sin((Time.time + _RandomTimeOffset) * Mathf.PI / loopTime) + 1.0f) / 2.0f);

        for (int i = 0; i < _MeshInfo.Count; i++)
        {
            Renderer renderer = _MeshInfo[i]._Renderer;
            for (int j = 0; j < _MeshInfo[i]._Materials.Length; j++)
            {
                // When the definition disables emissive glow, the standard materials' blocks are
                // left untouched.
                if (_GlintDefinition._EmissiveGlow)
                {
                    // Update the emissive color
                    MaterialPropertyBlock propBlock = _MeshInfo[i]._Materials[j]._MatPropBlock;
                    // Level 0 turns emission off instead of writing a black color.
                    if (objGlintManager.ObjectGlintLevel > 0)
                    {
                        // Fades from black to the glow color by ramp times pulse, e.g. 0.5 * 0.5
                        // gives a quarter-strength color.
                        Color emissiveColor = Color.Lerp(Color.black, _GlintDefinition._EmissiveGlowColor, percentEffect * emissiveVal);
                        propBlock.SetInt("_Emission", 1);
                        propBlock.SetVector("_EmissionColor", emissiveColor);
                    }
                    else
                    {
                        propBlock.SetInt("_Emission", 0);
                    }
                    // Index j targets only that material slot, so each slot keeps its own block.
                    renderer.SetPropertyBlock(propBlock, j);
                }
            }

            // Update the extra material alpha
            if (_MeshInfo[i]._ExtraMaterial != null)
            {
                // The extra material pulses on its own interval, which the glint level does not
                // halve.
                emissiveVal = Mathf.Clamp01((Mathf.Sin((Time.time + _RandomTimeOffset) * Mathf.PI / _GlintDefinition._ExtraMaterial_Interval) + 1.0f) / 2.0f);
                MaterialPropertyBlock matBlock = _MeshInfo[i]._ExtraMaterial._MatPropBlock;
                float alphaVal = 0.0f;
                if (objGlintManager.ObjectGlintLevel > 0)
                {
                    alphaVal = percentEffect * emissiveVal;
                }
                else
                {
                    alphaVal = 0.0f;
                }
                // Only alpha is modulated; the RGB comes straight from the definition's color.
                matBlock.SetColor("_BaseColor", new Color(_GlintDefinition._ExtraMaterial_Color.r, _GlintDefinition._ExtraMaterial_Color.g, _GlintDefinition._ExtraMaterial_Color.b, _GlintDefinition._ExtraMaterial_Color.a * alphaVal));
                if (_DebugLog)
                    Debug.Log("Set alpha " + alphaVal.ToString() + " at index " + _MeshInfo[i]._ExtraMaterialIndex.ToString());
                renderer.SetPropertyBlock(matBlock, _MeshInfo[i]._ExtraMaterialIndex);
            }
        }

        if (_Particle)
        {
            // Below 5% ramp strength or at level 0 emission stops, but the particle object stays
            // active.
            if (percentEffect < 0.05f || objGlintManager.ObjectGlintLevel == 0)
            {
                _Particle.Stop();
            }
            else
            {
                if (!_Particle.gameObject.activeSelf)
                    _Particle.gameObject.SetActive(true);
                if (!_Particle.isPlaying)
                    _Particle.Play();

                float sizeBase = 1.0f;
                if (objGlintManager.ObjectGlintLevel > 1) sizeBase = 2.0f;
                // Recomputed from the stored base each frame, e.g. base 2 with both scales 1,
                // percentEffect 0.5 and level 2 gives 2 * 0.5 * 2 = 2.
                _Particle.transform.localScale = _ParticleScaleBase * _ParticleScale * percentEffect * sizeBase * _GlintDefinition._ParticleScale;
            }
        }
    }

    
    // Cache mesh renderers
    /////////////////////////////////////////////////////////

    void CacheRenderers()
    {
        if (_HasCachedRenderers)
            return;

        _HasCachedRenderers = true;

        // Clear out the material info
        _MeshInfo.Clear();

        // Find all mesh renderers for this object
        Renderer[] allComponents = this.gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < allComponents.Length; i++)
        {
            // A renderer without shared materials ends the whole scan with return, so renderers
            // after it in the array are not cached.
            if (allComponents[i].sharedMaterials.Length == 0)
                return;
            AddMeshRendererInfo(allComponents[i]);
        }
    }

    // Add Renderer to stored list of information
    ///////////////////////////////////////////////////////////////////////
    void AddMeshRendererInfo(Renderer inRenderer)
    {
        // Only mesh and skinned mesh renderers are tracked; particle, line and other renderers are
        // skipped.
        if (!(inRenderer is SkinnedMeshRenderer) && !(inRenderer is MeshRenderer))
            return;

        if (inRenderer == null)
        {
            Debug.LogError("pcObjectGlint trying to add MeshRenderInfo but both MeshRenderer and SkinnedMeshRenderer are NULL");
            return;
        }

        // Add all the render information we need
        CMeshRendererInfo newInfo = new CMeshRendererInfo();
        newInfo._Renderer = inRenderer;

        if (newInfo._Renderer.sharedMaterials.Length == 0)
            return;

        // Create the material information list 
        Material[] meshMaterials = newInfo._Renderer.sharedMaterials;
        newInfo._Materials = new pcObjectGlint.CMaterialInfo[meshMaterials.Length];
        for (int i = 0; i < meshMaterials.Length; i++)
        {
            pcObjectGlint.CMaterialInfo newMat = new pcObjectGlint.CMaterialInfo();
            newInfo._Materials[i] = newMat;
            newMat._Material = meshMaterials[i];
            newMat._MatPropBlock = new MaterialPropertyBlock();
            // Copies any per-slot overrides already on the renderer into the block so later writes
            // start from them.
            newInfo._Renderer.GetPropertyBlock(newMat._MatPropBlock, i);
        }

        // Add the special glint material shader thing
        if (_GlintDefinition._ExtraMaterialOn && _GlintDefinition._ExtraMaterial)
        {
            // Builds a copy of the material list one entry longer, e.g. 2 materials become 3 with
            // the extra material at index 2.
            Material[] renderMaterials = new Material[newInfo._Renderer.sharedMaterials.Length + 1];
            for (int i = 0; i < newInfo._Renderer.sharedMaterials.Length; i++)
            {
                renderMaterials[i] = newInfo._Renderer.sharedMaterials[i];
            }
            int renderMatIndex = renderMaterials.Length - 1;
            renderMaterials[renderMatIndex] = _GlintDefinition._ExtraMaterial;
            // Assigning the enlarged array adds a material slot to this renderer; the block
            // fetched next is for that new slot.
            newInfo._Renderer.sharedMaterials = renderMaterials;
            newInfo._ExtraMaterial = new CMaterialInfo();
            newInfo._ExtraMaterial._Material = renderMaterials[renderMatIndex];
            newInfo._ExtraMaterial._MatPropBlock = new MaterialPropertyBlock();
            newInfo._Renderer.GetPropertyBlock(newInfo._ExtraMaterial._MatPropBlock, renderMatIndex);
            newInfo._ExtraMaterialIndex = renderMatIndex;
        }

        // Add this material info to the list to track
        _MeshInfo.Add(newInfo);
    }
}
