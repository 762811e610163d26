/*
 * Debug button that cycles through _Objects, activating only the one at the current index, and
 * shows the original label text followed by that object's name. Start shows index 0 before any
 * click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class pcTesting_Button_ToggleGameObjects : MonoBehaviour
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
        // Wraps round: with three objects, a click at index 2 goes to 3 and resets to 0.
        if( _Index >= _Objects.Length )
        {
            _Index = 0;
        }
        UpdateObjects();
    }

    void UpdateObjects()
    {

        for (int j = 0; j < _Objects.Length; ++j)
        {
            if( _Objects[j] )
            {
                _Objects[j].gameObject.SetActive(j == _Index);
            }
        }
        _Label.text = _Text + (_Objects[_Index]? _Objects[_Index].name : "NULL");
    }
}
