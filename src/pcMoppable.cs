/*
 * A dirty patch cleaned by mopping, tracked in a 16x16 single-channel texture given to its
 * material as _DirtMask. Start fills it with the starting dirtiness; PerformMopping lowers dirt in
 * a disc around the mop point, then averages the whole texture and, below _CleanTreshold, hides
 * the renderer, plays the cleaned effect and raises ICleaned for pcMopSystem. When pcMopSystem
 * reports completion, any patch still dirty shrinks to nothing over one second in pcUpdate and
 * deactivates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcMoppable : pcMonoBehaviour, pcMopSystem.IFullyCleaned
{
	public interface ICleaned : IEventSystemHandler
    {
        void OnMoppableCleaned(pcMoppable inSprayable);
    }

    [Range(0.0f, 1.0f)]
    public float _StartDirtiness = 1.0f;
    [Range(0.0f, 1.0f)]
    public float _CleanTreshold = 0.1f;
    public bool _StartCleaned = false;

    // state
    private Texture2D _DirtTex;
    private Material _myMaterial;
    private Renderer _myRenderer;

    [Header("Juice")]
    public bool _PlayCleanedSparkleVFX = true;
    public bool _PlayCleanedSparkleSFX = true;
    [Header("Cleaned VFX")]
    public bool _PlayCleanedVFX = true;
    public ParticleSystem _myCleanedVFX;

    [Header("Randomize")]
    public bool _ShouldAddHeightNoise;
    public bool _RandomYRotation;
    public bool _ShouldRandomizeStartDirtiness;

    private float _HeightNoiseMax = 0.06f;

    public bool IsCleaned { get; set; }

    void Awake()
    {
        _myRenderer = GetComponent<Renderer>();

        // With no mop system, or with the mop locked this level, the patch removes itself before
        // any other setup.
        if (pcMopSystem.Instance == null || pcMopSystem.Instance.AvailabelThisLevel == false)
        {
            gameObject.SetActive(false);
            return;
        }

        //fail-safe
        if (_myCleanedVFX)
        {
            _myCleanedVFX.gameObject.SetActive(false);
        }
        

        _BaseScale = transform.localScale;
    }

    public virtual void Start()
    {
        if (_ShouldRandomizeStartDirtiness)
        {
            // The range runs past 1, so after clamping roughly 29% of patches (values from 1.0 to
            // 1.2) start fully dirty.
            _StartDirtiness = Mathf.Clamp01(Random.Range(0.5f, 1.2f));
        }

        if (_StartCleaned)
        {
            _StartDirtiness = 0.0f;
        }

        _DirtTex = new Texture2D (16, 16, TextureFormat.R16, mipChain: false, linear: true);
        SetAllPixels(_StartDirtiness);
        _DirtTex.Apply();

        // auto-cleanup
        if (_StartDirtiness <= _CleanTreshold)
        {
            IsCleaned = true;
            if (_myRenderer)
            {
                _myRenderer.enabled = false;
            }
            return;
        }

        if (_myRenderer == null) return;

        // set material
        _myMaterial = _myRenderer.material;
        _myMaterial.SetTexture("_DirtMask", _DirtTex);

        if (_ShouldAddHeightNoise)
        {
            transform.position += Vector3.up * Random.Range(0f, _HeightNoiseMax);
        }
        if (_RandomYRotation)
        {
            Vector3 sEuler = transform.eulerAngles;
            sEuler.y += Random.Range(0, 360);
            transform.eulerAngles = sEuler;
        }
    }

    public virtual void PerformMopping(Vector3 inPos, float inRadius, float inStrength)
    {
        if (IsCleaned)
        {
            return;
        }

        if (_ShrinkDownAndDie > 0.0f)
        {
            return;
        }

        // The point is taken into local space and offset by 0.5, treating the object as a unit
        // quad centred on its pivot in local X/Y, so 0..1 maps across the texture.
        Vector3 sLPos = transform.worldToLocalMatrix.MultiplyPoint(inPos);
        Vector2 sPos = new Vector2(sLPos.x + 0.5f, sLPos.y + 0.5f);

        int sX = Mathf.RoundToInt(sPos.x * _DirtTex.width);
        int sY = Mathf.RoundToInt(sPos.y * _DirtTex.height);

        // Radius becomes texels: 0.25 on a 16-texel texture gives 4, and texels farther than 4
        // from the centre are skipped.
        int sXR = Mathf.RoundToInt(inRadius * _DirtTex.width);

        float sRadius2 = sXR * sXR;

        for (int sx = sX - sXR; sx < sX + sXR; sx++)
        {
            for (int sy = sY - sXR; sy < sY + sXR; sy++)
            {
                if (sx < 0 || sx >= _DirtTex.width) continue;
                if (sy < 0 || sy >= _DirtTex.height) continue;

                if ((sx - sX) * (sx - sX) + (sy - sY) * (sy - sY) > sRadius2)
                    continue;

                Color sColor = _DirtTex.GetPixel(sx, sy);
                // Dirt is read from red; channels are clamped so repeated passes never drop below
                // zero.
                sColor.r = Mathf.Clamp01(sColor.r - inStrength);
                sColor.g = Mathf.Clamp01(sColor.g - inStrength);
                sColor.b = Mathf.Clamp01(sColor.b - inStrength);

                _DirtTex.SetPixel(sx, sy, sColor);
            }
        }

        // auto-cleanup?
        float sSum = 0.0f;
        for (int sx = 0; sx < _DirtTex.width; sx++)
        {
            for (int sy = 0; sy < _DirtTex.height; sy++)
            {
                sSum += _DirtTex.GetPixel(sx, sy).r;
            }
        }
        // The average over all texels is compared with _CleanTreshold: at 0.1 the patch is cleaned
        // once under a tenth of its dirt remains.
        if (sSum / (_DirtTex.width * _DirtTex.height) < _CleanTreshold)
        {
            IsCleaned = true;
            SetAllPixels(0.0f);
            _myRenderer.enabled = false;

            if (_PlayCleanedVFX && _myCleanedVFX) 
            {
                _myCleanedVFX.gameObject.SetActive(true);
                _myCleanedVFX.Play();
            }

            pcEventSystem.Execute<ICleaned>((i, d) => i.OnMoppableCleaned(this));
        }

        // Uploads the edited pixels once per call, after both passes.
        _DirtTex.Apply();
    }

    private void SetAllPixels(float inValue)
    {
        for (int sx = 0; sx < _DirtTex.width; sx++)
        {
            for (int sy = 0; sy < _DirtTex.width; sy++)
            {
                _DirtTex.SetPixel(sx, sy, new Color(inValue, 1, 1));
            }
        }
    }
    
    /// <summary>
    /// Used by pcMopSystem.InstantClean; unlike PerformMopping it raises no event and plays no
    /// effect.
    /// </summary>
    public void InstantCleanQuietly()
    {
        IsCleaned = true;
        SetAllPixels(0.0f);
        _myRenderer.enabled = false;
    }


    

    /// <summary>
    /// Seconds left in the shrink-out; pcUpdate scales the object by this value from 1 down to 0.
    /// </summary>
    float _ShrinkDownAndDie = -1; //neg is none!
    Vector3 _BaseScale = Vector3.one;

    public override void pcUpdate()
    {
        //Are we currently shrinking?
        if (_ShrinkDownAndDie >= 0)
        {
            _ShrinkDownAndDie -= Time.deltaTime;
            if (_ShrinkDownAndDie <= 0.0f)
            {
                gameObject.SetActive(false);
                return;
            }

            //apply shrinkness
            transform.localScale = _BaseScale * _ShrinkDownAndDie;
        }


    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Registration follows enabled state, so disabled patches ignore completion.
        pcEventSystem.Register<pcMopSystem.IFullyCleaned>(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        pcEventSystem.Unregister<pcMopSystem.IFullyCleaned>(this);
    }

    public void OnMopSystemFullyCleaned()
    {
        // Only active, dirty patches not already shrinking start the one-second shrink;
        // PerformMopping ignores input while it runs.
        if (isActiveAndEnabled && IsCleaned == false && _ShrinkDownAndDie < 0.0f)
        {
            _ShrinkDownAndDie = 1.0f;
        }
    }
}
