/*
 * Tracks fire on one object. AddInflamation builds up a 0 to 1 inflammation value, and when it
 * reaches 1, Inflame marks the object burning, registers it with pcFireSystem, notifies listeners
 * and plays a sound. While it burns, OnLevelUpdate counts toward the fire duration. About every
 * 0.25 s it also pushes 0.25 inflammation into flammables and receivers inside the spread radius,
 * and it tints the material toward the burnt colour. Once extinguished, the object ignores further
 * ignition until ResetFlammableState clears the latch. Start disables the component when no fire
 * system instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcFlammable : pcLevelMonoBehavior
{
    /// <summary>
    /// Per-object multiplier on incoming inflammation, combined in AddInflamation with the global
    /// pcFireSystem rate.
    /// </summary>
    public float _InflammationRate = 1f;
    [Header("Fire Properties")]
    public float _FireDuration = 10.0f;
    /// <summary>
    /// Overlap radius for spreading. Start sets it to the global spread range plus the larger
    /// horizontal collider extent, e.g. range 1, extents x 0.5 and z 2 give 3.
    /// </summary>
    protected float _FireSpreadRadius = 1f;
    public bool _ChangeMaterialColor = true;
    public bool _ExtinguishOnWettableSoaked = true;
    /// <summary>
    /// Ignition progress from 0 to 1; reaching 1 calls Inflame.
    /// </summary>
    public float _Inflamation;
    protected bool _IsInflamed;
    /// <summary>
    /// Latch set by Extinguish. While it is set, AddInflamation, DecreaseInflamation and Inflame do
    /// nothing, so a put-out object cannot reignite.
    /// </summary>
    protected bool _HasExtinguished;
    public bool _StartInflamed = false;
    /// <summary>
    /// Running tint that starts white and is lerped toward the burnt colour each burning frame.
    /// </summary>
    protected Color _ColorOverride = Color.white;
    public bool IsInflamed { get { return _IsInflamed; } }
    public bool HasExtinguished { get { return _HasExtinguished; } }
    protected float _FireDurationCounter;
    public Transform _FireParticleCenter;
    [Header("Fire Particle")]
    public float _FireParticleScaleMul = 1f;
    public bool _CustomFireParticleScale = false;
    public float _CustomFireParticleScaleVal = 1f;
    public bool _SpawnUnpooledFireParticle = false;
    protected bool _IsPooled;

    protected pcObjectMaterialAffector _myMaterialAffector;

    [Header("SFX")]
    public bool _PlayInflamedSFX = true;
    public bool _PlayExtinguishedSFX = true;

    [Header("Debug")]
    public bool _DebugLog = false;


    public void MsgObjectPoolInitialized(PC.CGameObjectStaticPool inPool)
    {
        _IsPooled = true;
    }

    /// <summary>
    /// Clears burning state when the object returns to a pool. Copying tuning back from the prefab
    /// also undoes any _FireDuration overwritten by the fire system override in Inflame.
    /// </summary>
    public override void MsgObjectPoolReturn(GameObject inPrefab)
    {
        base.MsgObjectPoolReturn(inPrefab);
        _IsInflamed = false;
        _Inflamation = 0f;
        _HasExtinguished = false;
        _FireDurationCounter = 0f;

        // reset flammable parameters to the given prefab's
        if (inPrefab != null)
        {
            var prefabFlammable = inPrefab.GetComponent<pcFlammable>();
            if (prefabFlammable)
            {
                _InflammationRate = prefabFlammable._InflammationRate;
                _StartInflamed = prefabFlammable._StartInflamed;
                _FireDuration = prefabFlammable._FireDuration;
                _FireParticleScaleMul = prefabFlammable._FireParticleScaleMul;
            }
        }
    }

    void Start()
    {
        if (pcFireSystem.Instance == null)
        {
            enabled = false;
            return;
        }

        // The affector is shared with pcWettable; colours are set per caller so each source can be
        // managed separately.
        _myMaterialAffector = K.Unity.GetOrAddComponent<pcObjectMaterialAffector>(gameObject);

        _FireSpreadRadius = pcFireSystem.Instance._FireSpreadRange;

        var col = GetComponent<Collider>();
        if (col)
        {
            // Uses the larger of the x and z half-extents, so the spread radius is always measured
            // horizontally.
            float colSize = col.bounds.extents.x;
            if (col.bounds.extents.z > colSize)
            {
                colSize = col.bounds.extents.z;
            }
            _FireSpreadRadius += colSize;
        }
    }

    public override void OnLevelStart()
    {
        base.OnLevelStart();
        
        if (_StartInflamed)
        {
            Inflame();
        }
    }

    /// <summary>
    /// One static buffer is shared by every flammable; OverlapSphereNonAlloc stops filling at 64,
    /// so extra colliders in range are not reached that tick.
    /// </summary>
    protected static Collider[] sFireColliders = new Collider[64];
    protected float _NextFireCheckCounter;
    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();
        if (_IsInflamed)
        {
            _FireDurationCounter += Time.deltaTime;
            if (_FireDuration > 0f && _FireDurationCounter >= _FireDuration)
            {
                Extinguish();
            }

            // The counter starts at 0, so the first burning frame spreads immediately, then every
            // 0.25 s after that.
            if (_NextFireCheckCounter <= 0f)
            {
                _NextFireCheckCounter = 0.25f;

                int fireColCount = Physics.OverlapSphereNonAlloc(transform.position, _FireSpreadRadius, sFireColliders);
                for (int i = 0; i < fireColCount; ++i)
                {
                    var flammableTgt = sFireColliders[i].GetComponent<pcFlammable>();
                    // The object's own collider lies inside its sphere, so self is skipped.
                    if (flammableTgt != null && flammableTgt != this)
                    {
                        flammableTgt.AddInflamation(0.25f, this);
                    }
                    var flammableRec = sFireColliders[i].GetComponent<IFlammableReceiver>();
                    if (flammableRec != null)
                    {
                        flammableRec.AddInflamation(0.25f, this);
                    }
                }
            }
            else
            {
                _NextFireCheckCounter -= Time.deltaTime;
            }

            if (_ChangeMaterialColor && pcFireSystem.Instance._FireAffectsMaterial)
            {
                // Lerp with deltaTime as the factor closes roughly a deltaTime fraction of the
                // remaining gap each frame, giving a gradual approach rather than a fixed-length
                // fade.
                _ColorOverride = Color.Lerp(_ColorOverride, pcFireSystem.Instance._BurntColor, Time.deltaTime);
                _myMaterialAffector.SetColor(this, _ColorOverride);
            }
        }
    }

    /// <summary>
    /// Adds inAmount scaled by both rates, e.g. 0.25 × 1 × 2 = 0.5 per spread tick, so two ticks
    /// from a neighbour ignite it.
    /// </summary>
    public void AddInflamation(float inAmount, pcFlammable inSourceFlammable)
    {
        if (!isActiveAndEnabled)
            return;

        if (IsInflamed || _HasExtinguished)
            return;

        float fireRate = pcFireSystem.Instance._InflammationRate;
        _Inflamation += inAmount * _InflammationRate * fireRate;
        if (_Inflamation >= 1f)
        {
            // Clamping keeps the value at 1; Inflame sets it to 1 as well.
            _Inflamation = 1f;
            Inflame(inSourceFlammable);
        }
    }

    /// <summary>
    /// Lowers progress without ever going below 0; it has no effect on a burning or extinguished
    /// object.
    /// </summary>
    public void DecreaseInflamation(float inAmount)
    {
        if (!isActiveAndEnabled)
            return;

        if (IsInflamed || _HasExtinguished)
            return;
        
        _Inflamation -= inAmount;
        if (_Inflamation < 0f)
        {
            _Inflamation = 0f;
        }   
    }

    public void Inflame(pcFlammable inSourceFlammable = null)
    {
        if (!isActiveAndEnabled)
            return;

        // Repeat calls are no-ops, so registration, messages and sound happen once per fire.
        if (!_IsInflamed && !_HasExtinguished)
        {
            _Inflamation = 1f;
            _IsInflamed = true;
            // Restarting the counter gives every fire its full duration.
            _FireDurationCounter = 0f;

            // override fire lifetime
            if (pcFireSystem.Instance._FireDurationOverride > 0f)
            {
                _FireDuration = pcFireSystem.Instance._FireDurationOverride;
            }

            pcFireSystem.Instance.RegisterFire(this);
            // MsgGotInflamed reaches components on this GameObject only; the pcEventSystem call
            // then reaches ISomethingGotInflamed handlers.
            gameObject.SendMessage("MsgGotInflamed", SendMessageOptions.DontRequireReceiver);
            pcEventSystem.Execute<ISomethingGotInflamed>(null, delegate (ISomethingGotInflamed i, BaseEventData d)
            {
                i.OnSomethingGotInflamed(this);
            });

            if (_PlayInflamedSFX)
            {
                pcFireSystem.Instance._FlammableInflameSFX.Play3D(transform.position);
            }
        }
    }

    [ContextMenu("Inflame")]
    void InflameInEditor()
    {
        Inflame();
    }

    [ContextMenu("Extinguish")]
    public void Extinguish()
    {
        if (_IsInflamed && !_HasExtinguished)
        {
            // Setting the latch before unregistering keeps AddInflamation from reigniting the
            // object during the callbacks that follow.
            _HasExtinguished = true;
            _IsInflamed = false;
            _Inflamation = 0f;

            pcFireSystem.Instance.UnregisterFire(this);
            gameObject.SendMessage("MsgGotExtinguished", SendMessageOptions.DontRequireReceiver);

            if (_PlayExtinguishedSFX)
            {
                pcFireSystem.Instance._FlammableExtinguishSFX.Play3D(transform.position);
            }
        }
    }

    /// <summary>
    /// Called through SendMessage from pcWettable.Soak on the same GameObject.
    /// </summary>
    public void MsgGotSoaked()
    {
        if (IsInflamed && _ExtinguishOnWettableSoaked)
        {
            Extinguish();
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        // Re-enabling a burning object puts it back into the fire system's set.
        if (_IsInflamed)
        {
            pcFireSystem.Instance.RegisterFire(this);
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // The instance check skips unregistering when the fire system is absent or already
        // destroyed.
        if (_IsInflamed && pcFireSystem.Instance)
        {
            pcFireSystem.Instance.UnregisterFire(this);
        }
    }

    /// <summary>
    /// Clears only the latch, so the object can ignite again; inflammation and duration stay as
    /// they are.
    /// </summary>
    public void ResetFlammableState()
    {
        _HasExtinguished = false;
    }

    public void ResetFlammableStateFull()
    {
        // stop everything
        if (_IsInflamed && !_HasExtinguished)
        {
            // Unregisters only when the object is currently registered, i.e. burning and not
            // extinguished.
            pcFireSystem.Instance.UnregisterFire(this);
        }
        // full reset to start state
        _IsInflamed = false;
        _Inflamation = 0f;
        _HasExtinguished = false;
        _FireDurationCounter = 0f;
    }
}
