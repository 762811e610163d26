/*
 * Asset of glint settings read by pcObjectGlint: distance ramp, optional extra material with its
 * color and pulse interval, emissive glow color and interval, and particle prefab with its scale.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "pcObjectGlint_", menuName = "PC/Object Glint Definition", order = 1)]
public class pcObjectGlintScriptableObject : ScriptableObject
{    
    [Header("Distance to scale effects by")]
    public float _EffectMinDistance = 0;
    public float _EffectMaxDistance = 3.0f;

    [Header("Extra Material")]
    public bool _ExtraMaterialOn = false;
    public Material _ExtraMaterial = null;
    public GameObject _ParticlePrefab = null;

    // Emissive glow
    [Header("Emissive Glow")]
    public bool _EmissiveGlow = true;
    public Color _EmissiveGlowColor = Color.white;
    public float _EmissiveGlowInterval = 1.0f;
    public Color _ExtraMaterial_Color = Color.white;
    public float _ExtraMaterial_Interval = 1.0f;

    // Particle effects
    [Header("Particle")]
    public bool _Particle = true;
    /// <summary>
    /// Multiplied with the component's own _ParticleScale.
    /// </summary>
    public float _ParticleScale = 1.0f;
}
