/*
 * Debug button that cycles through _Objects like the GameObject toggle, but keeps every object
 * active. It only enables the Renderers and first Terrain of the selected object and disables
 * those of the others, so scripts on hidden objects keep running.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class pcTesting_Button_ToggleRenderers : MonoBehaviour
{
    public GameObject[] _Objects;

    private int _Index;

    private TextMeshProUGUI _Label;
    private string _Text;

    void Start()
    {
        _Label = GetComponentInChildren<TextMeshProUGUI>();
        _Text = _Label.text;

        GetComponent<Button>().onClick.AddListener(OnClick);

        UpdateObjects();
    }

    void OnClick()
    {
        ++_Index;
        if (_Index >= _Objects.Length)
        {
            _Index = 0;
        }
        UpdateObjects();
    }

    void UpdateObjects()
    {

        for (int j = 0; j < _Objects.Length; ++j)
        {
            if (_Objects[j])
            {
                SetRenderers(_Objects[j], j == _Index);
            }
        }
        _Label.text = _Text + (_Objects[_Index] ? _Objects[_Index].name : "NULL");
    }

    void SetRenderers(GameObject inGO, bool inOn)
    {
        // Objects whose name starts with pcHooman are never changed, whether selected or not.
        if( inGO.gameObject.name.StartsWith("pcHooman"))
        {
            return;
        }

        Renderer[] allInChildren = inGO.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in allInChildren)
        {
            r.enabled = inOn;
        }

        // Only the first Terrain found under the object is switched.
        Terrain terrain = inGO.GetComponentInChildren<Terrain>();
        if( terrain)
        {
            terrain.enabled = inOn;
        }
    }
}
