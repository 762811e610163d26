/*
 * Tints every mesh and skinned mesh renderer under this object by multiplying each material slot's
 * original color by a set of colors, each keyed by the component that set it. SetColor and
 * UnsetColor change the set and record the frame. The next pcUpdate then reapplies all tints
 * through per-slot property blocks, leaving the shared materials unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcObjectMaterialAffector : pcMonoBehaviour
{
    /// <summary>
    /// Holds one renderer with its shared materials and, for each slot, a property block and the
    /// color the slot had in Awake; the three arrays share the slot index.
    /// </summary>
    [System.Serializable]
    public class CMeshRendererInfo
    {
        public Renderer _Renderer;
        public Material[] _Materials;
        public MaterialPropertyBlock[] _MatPropBlocks;
        public Color[] _BaseColors;
    }

    public List<CMeshRendererInfo> _MeshInfo = new List<CMeshRendererInfo>();
    
    // Used to multiply the color by...
    protected List<MonoBehaviour> _ColorMulKeys = new List<MonoBehaviour>();
    protected List<Color>         _ColorMulVals = new List<Color>();

    /// <summary>
    /// Holds the frame of the last pending change, or -1 once it has been applied.
    /// </summary>
    protected int _NeedsUdateFrame = -1;
    public bool _DebugLog;
    public bool _IgnoreErrors;

    private void AddMeshRendererInfo(MeshRenderer inMR, SkinnedMeshRenderer inSMR)
    {
        if (inMR == null && inSMR == null)
        {
            Debug.LogError("pcObjectMaterialAffector trying to add MeshRenderInfo but both MeshRenderer and SkinnedMeshRenderer are NULL");
            return;
        }

        var newInfo = new CMeshRendererInfo();
        // A MeshRenderer wins when both are given, and a renderer with no materials is not
        // recorded at all.
        newInfo._Renderer = inMR ? (Renderer)inMR : inSMR;
        newInfo._Materials = newInfo._Renderer.sharedMaterials;
        if (newInfo._Materials.Length == 0)
            return;

        newInfo._MatPropBlocks = new MaterialPropertyBlock[newInfo._Materials.Length];
        newInfo._BaseColors = new Color[newInfo._Materials.Length];
        for (int i = 0; i < newInfo._Materials.Length; i++)
        {
            newInfo._MatPropBlocks[i] = new MaterialPropertyBlock();
            // Existing per-slot block values are read first, so other properties set on the
            // renderer are kept when the block is written back.
            newInfo._Renderer.GetPropertyBlock(newInfo._MatPropBlocks[i], i);
            if (newInfo._Materials[i] == null || !newInfo._Materials[i].HasProperty("_Color"))
            {
                if (!_IgnoreErrors)
                    Debug.LogError("pcObjectMaterialAffector has no _Color for: " + K.Unity.GetHierarchicalName(newInfo._Renderer.gameObject));
                // Slots without a _Color property use white, so the tint alone decides their
                // color.
                newInfo._BaseColors[i] = Color.white;
            }
            else
            {
                newInfo._BaseColors[i] = newInfo._Materials[i].color;
            }
        }

        _MeshInfo.Add(newInfo);
    }

    void Awake()
    {
        // Clearing drops any renderers serialized in the inspector list, so only those found under
        // this object at Awake are used. MeshRenderers are added before skinned ones.
        _MeshInfo.Clear();

        var smRs = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        var mshRs = gameObject.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mshRs.Length; i++)
            AddMeshRendererInfo(mshRs[i], null);
        for (int i = 0; i < smRs.Length; i++)
            AddMeshRendererInfo(null, smRs[i]);
    }


    public override void pcUpdate()
    {
        if (_MeshInfo == null || _MeshInfo.Count <= 0)
            return;

        // Applies pending changes at most once per frame, including those made earlier in this
        // frame, so several changes in one frame are applied once. The change frame is never
        // later than the current one, so only its being set matters here.
        if (_NeedsUdateFrame > 0)
        {
            _NeedsUdateFrame = -1;

            for (int i = 0; i < _MeshInfo.Count; i++)
            {
                CMeshRendererInfo cur = _MeshInfo[i];
                for (int mt = 0; mt < cur._Materials.Length; mt++)
                {
                    // Only RGB is multiplied and alpha keeps its base value: base (1, 0.5, 0.5)
                    // with tints (0.5, 1, 1) and (1, 0.5, 1) gives (0.5, 0.25, 0.5). With no
                    // tints, the base color is restored.
                    Color origColor = cur._BaseColors[mt];
                    for (int j = 0; j < _ColorMulVals.Count; j++)
                    {
                        Color mulColor = _ColorMulVals[j];
                        origColor.r *= mulColor.r;
                        origColor.g *= mulColor.g;
                        origColor.b *= mulColor.b;
                    }

                    // Both names are written so that shaders using either property pick up the
                    // tint.
                    cur._MatPropBlocks[mt].SetColor("_BaseColor", origColor);
                    cur._MatPropBlocks[mt].SetColor("_Color",     origColor);
                    cur._Renderer.SetPropertyBlock(cur._MatPropBlocks[mt], mt);
                }
            }
        }
    }

    public void SetColor(MonoBehaviour inComponent, Color inColor)
    {
        if (_DebugLog)
            Debug.Log("pcObjectMaterialAffector Adding " + inColor.ToString() + " for " + K.Unity.GetHierarchicalName(this.gameObject));

        int index = _ColorMulKeys.IndexOf(inComponent);
        if (index >= 0)
        {
            // Setting the same color again for the same component does not schedule an update.
            if (_ColorMulVals[index] != inColor)
            {
                _ColorMulVals[index] = inColor;
                _NeedsUdateFrame = Time.frameCount;
            }
        }
        else
        {
            _ColorMulKeys.Add(inComponent);
            _ColorMulVals.Add(inColor);
            _NeedsUdateFrame = Time.frameCount;
        }
    }

    public void UnsetColor(MonoBehaviour inComponent)
    {
        if (_DebugLog)
            Debug.Log("pcObjectMaterialAffector Removing Color for " + K.Unity.GetHierarchicalName(this.gameObject));

        int index = _ColorMulKeys.IndexOf(inComponent);
        if (index >= 0)
        {
            _ColorMulKeys.RemoveAt(index);
            _ColorMulVals.RemoveAt(index);
            _NeedsUdateFrame = Time.frameCount;
        }
    }

    [ContextMenu("Force Update Color")]
    void ForceUpdateColor()
    {
        _NeedsUdateFrame = Time.frameCount;
    }
}
