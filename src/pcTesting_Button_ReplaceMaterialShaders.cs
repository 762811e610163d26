/*
 * Debug button that, on its first click, swaps the shader on every material of every Renderer
 * under the root objects to _Shader. When _StealShaderFromMat is set, that material's shader is
 * used instead. Renderers under any transform in _IgnoreList, and materials already using a shader
 * in _IgnoreIfCurrentShaderIs, are left alone. Afterwards it marks its label DONE and disables
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class pcTesting_Button_ReplaceMaterialShaders : MonoBehaviour
{
    public Transform[] _RootObjects;

    public Shader _Shader;

    public Material _StealShaderFromMat;

    public List<Shader> _IgnoreIfCurrentShaderIs;

    [Header("Ignores")]
    public List<Transform> _IgnoreList = new List<Transform>();

    private TextMeshProUGUI _Label;
    private string _Text;

    void Start() 
    {
        _Label = GetComponentInChildren<TextMeshProUGUI>();
        _Text = _Label.text;

        if( _StealShaderFromMat )
        {
            _Shader = _StealShaderFromMat.shader;
        }

        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        // OnClick disables the component after one run, so later clicks stop here and the swap
        // happens once.
        if (!isActiveAndEnabled)
        {
            return;
        }

        DoIt();
        _Label.text = _Label.text + " - DONE!";
        enabled = false;
    }

    void DoIt()
    {

        for (int j = 0; j < _RootObjects.Length; ++j)
        {
            Renderer[] allInChildren = _RootObjects[j].GetComponentsInChildren<Renderer>();
            foreach (Renderer r in allInChildren)
            {
                if (ShouldIgnore(r.transform))
                {
                    continue;
                }

                // Renderer.materials gives per-renderer material instances, so shared material
                // assets are not changed.
                for (int i = 0; i < r.materials.Length; ++i)
                {
                    if (_IgnoreIfCurrentShaderIs.Contains(r.materials[i].shader))
                    {
                        continue;
                    }

                    r.materials[i].shader = _Shader;
                }
            }
        }

    }

    bool ShouldIgnore(Transform inT)
    {
        for(int i=0; i < _IgnoreList.Count; ++i)
        {
            // Walks from the renderer's transform up through every parent, so ignoring a transform
            // also ignores all of its descendants.
            Transform t = inT;
            while(t != null)
            {
                if( t == _IgnoreList[i])
                {
                    return true;
                }

                t = t.parent;
            }
        }
        return false;
    }
}
