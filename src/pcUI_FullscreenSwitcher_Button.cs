/*
 * Toggles fullscreen on each click of the attached Button, saves the choice in the config as 1 or
 * 0 and shows an Off or On label, passed through the text preparer when one exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class pcUI_FullscreenSwitcher_Button : MonoBehaviour
{
    public TextMeshProUGUI _txtFullscreenName;
    public string[]     _ValueNames = { "Off", "On" };

    public bool _IncrementForward = true;

    public string       _LocGroup = "Settings_Value";
    
    private bool _Fullscreen = true;

    void Awake()
    {
        Button btn = this.GetComponent<Button>();
        btn.onClick.AddListener(this.OnButtonClick);
    }
  
    void Start()
    {
        // Start reads the real screen state, so the first toggle flips whatever mode is actually
        // in use.
        _Fullscreen = Screen.fullScreen ? true : false;
        UpdateLabel();
    }

    void OnButtonClick()
    {
        _Fullscreen = !_Fullscreen;
       Screen.fullScreen = _Fullscreen;
        pcConfig.Instance.SetInt("QUALITY.Fullscreen", _Fullscreen ? 1 : 0);
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (_txtFullscreenName == null)
            return;

        int labelIndex = _Fullscreen ? 1 : 0;
        // The index is only ever 0 or 1, so this error appears when ValueNames has fewer than two
        // entries.
        if (labelIndex < 0 || labelIndex >= _ValueNames.Length)
        {
            Debug.LogError(nameof(pcUI_FullscreenSwitcher_Button) + " [" + K.Unity.GetHierarchicalName(this.gameObject) + "] doesn't have a Names for Value: " + labelIndex);
            return;
        }		

        _txtFullscreenName.text = pcTextPreparer.sInstance
            ? pcTextPreparer.sInstance.Prepare(_ValueNames[labelIndex], _LocGroup)
            : _ValueNames[labelIndex];
    }
}
