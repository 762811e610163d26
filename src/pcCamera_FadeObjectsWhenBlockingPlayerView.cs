/*
 * Fades registered objects that stand between the main camera and the player. Each pcUpdate,
 * unless a cutscene or photo mode is active or the runtime switch is off, it sphere-casts from the
 * camera toward the centre of the player's collider and tells each registered fader with collider
 * IDs whether any of its colliders was hit. Objects join through RegisterObject via Instance, the
 * first enabled component or one found on demand. SwapMaterialShader moves a material onto a
 * fading shader, carrying over texture, colour, tiling and dither settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcCamera_FadeObjectsWhenBlockingPlayerView : pcMonoBehaviour
{
    protected List<IFadeObjectWhenBlockingPlayerView> _Objects = new List<IFadeObjectWhenBlockingPlayerView>();

    public bool _IsFadingEnabled = true;
    /// <summary>
    /// Runtime switch set by ToggleEnabledMidGameplay, separate from _IsFadingEnabled and the
    /// config key read in Awake.
    /// </summary>
    private bool _IsEnabled = true;

    public GameObject _PlayerGO;
    public Collider _PlayerCol;

    [Header("Sphere Casting around player to check for visibility")]
    public float _PlayerSphereRadiusMul = 5.0f;

    //Internal
    private static RaycastHit[] sRaycastHits = new RaycastHit[512];

    [Header("Custom Shader and properties to use for objects that don't support Alpha")]
    public Shader _FadingShader;
    public Shader _FadingShader_Simple;
    public Texture _FadeDitherTexture;
    public float _ViewSpaceDitherRange = 0.15f;

    [Header("Depth treshold when checking if objects are in front or behind player")]
    public float _DitherDepthTreshold = 1.0f;

    [Header("Fading Settings")]
    public float _FadeDuration = 1.0f;
    public float _FadedAlphaCutoff = 0.8f;
    public float _FadedColorAlpha = 0.25f;

    void Awake()
    {
        // Fading turned off at Awake, by the inspector flag or the config key, disables this
        // component.
        if (!IsObjectFadingEnabled)
        {
            enabled = false;
            return;
        }

        if (_FadingShader_Simple == null)
        {
            _FadingShader_Simple = _FadingShader;
        }
    }

    public override void pcUpdate()
    {
        if (pcCutscene.IsCutscenePlaying || pcPhotoMode.IsPhotomodeActive)
        {
            return;
        }

        if (!_IsEnabled)
        {
            return;
        }

        if (_PlayerGO == null)
        {
            // The tag lookup repeats each frame until a player exists; the collider is read from
            // that object only.
            _PlayerGO = GameObject.FindGameObjectWithTag("Player");
            if (_PlayerGO == null)
            {
                this._PlayerCol = null;
                return; //NO PLAYER FOUND?!
            }
            _PlayerCol = _PlayerGO.GetComponent<Collider>();
        }

        Vector3 direction = _PlayerCol.bounds.center - Camera.main.transform.position;

        //Sphere Cast
        Ray ray = new Ray(Camera.main.transform.position, direction.normalized);
        // The radius is the largest half-extent of the player bounds times _PlayerSphereRadiusMul:
        // extents 0.5, 1, 0.5 with a multiplier of 5 give 5.
        float sphereRadius = _PlayerCol.bounds.extents.x;
        if (sphereRadius < _PlayerCol.bounds.extents.y)
        {
            sphereRadius = _PlayerCol.bounds.extents.y;
        }
        if (sphereRadius < _PlayerCol.bounds.extents.z)
        {
            sphereRadius = _PlayerCol.bounds.extents.z;
        }

        sphereRadius *= _PlayerSphereRadiusMul;

        float maxDistance = direction.magnitude;

        // NonAlloc fills the shared 512-entry array and returns how many hits it stored; hits
        // beyond that are not seen.
        int hitCount2 = Physics.SphereCastNonAlloc(ray, sphereRadius, sRaycastHits, maxDistance);

        for (int i = 0; i < _Objects.Count; ++i)
        {
            IFadeObjectWhenBlockingPlayerView fader = _Objects[i];
            bool isOccluded = false;
            // A null ID array skips the fader, leaving its last obstruction state.
            int[] ais = fader.GetColliderInstanceIDs();
            if (ais != null)
            {
                for (int i2 = 0; i2 < ais.Length && !isOccluded; ++i2)
                {
                    for (int j = 0; j < hitCount2 && !isOccluded; ++j) //Loop over all sphereCast result to find if any is a match
                    {
                        ref RaycastHit result = ref sRaycastHits[j];

                        if (result.colliderInstanceID == ais[i2])
                        {
                            // Taken together the two branches accept any matched hit closer than
                            // maxDistance, whatever its distance relative to the radius.
                            if ((result.distance > sphereRadius && result.distance < maxDistance) || (result.distance <= sphereRadius && result.distance < maxDistance))
                            {
                                isOccluded = true;
                            }
                        }
                    }
                }

                fader.SetIsObstructed(isOccluded);
            }
        }
    }

    public void ToggleEnabledMidGameplay(bool inIsIt)
    {
        _IsEnabled = inIsIt;
        if (!_IsEnabled)
        {
            for (int i = 0; i < _Objects.Count; ++i)
            {
                _Objects[i].SetIsObstructed(false);
            }
        }
    }

    public bool IsEnabledMidGameplay { get { return _IsEnabled; } }

    public void SwapMaterialShader(Material inMat, bool inUseSimple = false)
    {
        // The config key overrides the argument, which serves only as its default.
        inUseSimple = pcConfig.Instance.GetBool("opt.forcesimplecameraditherfader", inUseSimple); 
        // Returns early when the needed shader is missing or the material already uses a fading
        // shader, so a second call does not overwrite the copied values.
        if ((inUseSimple && _FadingShader_Simple == null) || (!inUseSimple && _FadingShader == null) || inMat.shader == _FadingShader || inMat.shader == _FadingShader_Simple)
        {
            return;
        }

        // Read before the swap so texture and colour come from the original shader; _BaseColor
        // goes to _Color, with white when absent.
        Texture tex = inMat.HasProperty("_MainTex") ? inMat.GetTexture("_MainTex") : null;
        Color col = inMat.HasColor("_BaseColor") ? inMat.GetColor("_BaseColor") : Color.white;

        inMat.shader = inUseSimple ? _FadingShader_Simple : _FadingShader;
        inMat.SetTexture("_MainTex", tex);
        inMat.SetColor("_Color", col);

        // GetTextureScale returns a Vector2, so z and w of the stored vectors are 0.
        Vector4 tiling = inMat.GetTextureScale("_MainTex");
        inMat.SetVector("_MainTiling", new Vector4(tiling.x, tiling.y, tiling.z, tiling.w));
        Vector4 offset = inMat.GetTextureOffset("_MainTex");
        inMat.SetVector("_MainOffset", new Vector4(offset.x, offset.y, offset.z, offset.w));

        if (_FadeDitherTexture)
        {
            inMat.SetTexture("_DitherTexture", _FadeDitherTexture);
            // Both divisions are integer: a 1920-wide screen and a 64-wide texture give 30
            // repeats.
            inMat.SetVector("_DitherTiling", new Vector2(Screen.width / _FadeDitherTexture.width, Screen.height / _FadeDitherTexture.height));
        }
    }

    /// <summary>
    /// //-----------------------------
    /// STATIC INTERFACE
    /// //-----------------------------
    /// </summary>

    protected static pcCamera_FadeObjectsWhenBlockingPlayerView sInstance;

    /// <summary>
    /// True only when an instance exists, its _IsFadingEnabled is set and the config key,
    /// defaulting to true, is on.
    /// </summary>
    static public bool IsObjectFadingEnabled { get { return Instance && Instance._IsFadingEnabled && pcConfig.Instance.GetBool("GAME.EnableObjectsFadingWhenObstructingPlayerView", true); } }
    static public void ToggleIsObjectFadingEnabled(bool inIsIt)
    {
        // Only writes the config key; a running instance reads it only through
        // IsObjectFadingEnabled, which Awake checks.
        pcConfig.Instance.SetBool("GAME.EnableObjectsFadingWhenObstructingPlayerView", inIsIt);
    }

    static public void RegisterObject(IFadeObjectWhenBlockingPlayerView inObj)
    {
        Instance._Objects.Add(inObj);
    }

    static public void UnRegisterObject(IFadeObjectWhenBlockingPlayerView inObj)
    {
        // Uses sInstance directly rather than Instance, so it never starts a scene search once the
        // component is gone.
        if (sInstance != null)
        {
            sInstance._Objects.Remove(inObj);
        }
    }

    //---------

    public override void OnEnable()
    {
        base.OnEnable();
        // The first enabled instance claims the static slot, and later ones do not replace it.
        if (sInstance == null)
        {
            sInstance = this;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    static public pcCamera_FadeObjectsWhenBlockingPlayerView Instance { get {
            if (sInstance == null)
            {
                // Searches the scene when nothing has claimed the slot, for example before
                // OnEnable has run.
                sInstance = FindObjectOfType<pcCamera_FadeObjectsWhenBlockingPlayerView>();
            }
            return sInstance;
        } }
}
