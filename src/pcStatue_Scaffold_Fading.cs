/*
 * Fades a scaffold's renderers toward a lower alpha whenever it is far enough above or below the
 * player, and back to opaque otherwise. Start swaps every child renderer to _FadedMaterial at
 * alpha 1 and takes the lowest alpha from that material's own colour.
 */
using UnityEngine;

public class pcStatue_Scaffold_Fading : pcLevelMonoBehavior
{
    public bool IsFaded { get; private set; } = false;

    public float FadeAlpha { get; private set; } = 1;
    public float _FadeOverPlayerY = 1;
    public float _FadeUnderPlayerY = -1;

    public float _FadeDuration = 0.25f;
    private float _MinAlpha = 0.8f;
    public Material _FadedMaterial;
    private Material _BaseMaterial;
    private Renderer[] _Renderers;

    private GameObject _PlayerGO;

    private void Start()
    {
        _Renderers = GetComponentsInChildren<Renderer>();

        _BaseMaterial = _Renderers[0].sharedMaterial;
        _MinAlpha = _FadedMaterial.color.a;

        SetMaterial(_FadedMaterial);
        SetMaterialAlpha(1);

        _PlayerGO = GameObject.FindGameObjectWithTag("Player");
    }

    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();

        float yDistance = transform.position.y - _PlayerGO.transform.position.y ;
        // The scaffold is faded when it sits more than _FadeOverPlayerY above the player, or more
        // than 1 unit below with the default -1.
        IsFaded =  yDistance > _FadeOverPlayerY || yDistance < _FadeUnderPlayerY;

        float fadeAlpha = FadeAlpha;
        if (IsFaded)
        {
            // Alpha changes at 1/_FadeDuration per second, so with 0.25 a full span from 1 to 0
            // would take a quarter second. The clamp stops it at _MinAlpha.
            fadeAlpha -= Time.deltaTime / _FadeDuration;
        }
        else
        {
            fadeAlpha += Time.deltaTime / _FadeDuration;
        }

        fadeAlpha = Mathf.Clamp(fadeAlpha, _MinAlpha, 1);
        // Materials are rewritten only when alpha actually moved, so a settled scaffold costs no
        // material updates.
        if (fadeAlpha != FadeAlpha)
        {
            FadeAlpha = fadeAlpha;
            SetMaterialAlpha(FadeAlpha);
        }
    }

    private void SetMaterial(Material inMat)
    {
        for(int i = 0; i < _Renderers.Length; ++i)
        {
            _Renderers[i].material = inMat;
        }
    }

    private void SetMaterialAlpha(float inAlpha)
    {
        for (int i = 0; i < _Renderers.Length; ++i)
        {
            Material mat = _Renderers[i].material;
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, inAlpha);
            _Renderers[i].material = mat;
        }
    }
}
