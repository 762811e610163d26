/*
 * Cycles Unity's quality level one step per click of the attached Button, forward or backward with
 * wraparound, saves it to the config and labels it with a name from QualityNames, passed through
 * the text preparer when one exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class pcUI_QualitySwitcher_Button : MonoBehaviour
{
    public TextMeshProUGUI        _txtQualityName;
    public string[]               _QualityNames = new string[3] {"Low", "Medium", "High"};

    public bool _IncrementForward = true;
    
    public string       _LocGroup = "Settings_Value";

	void Awake()
    {
        Button btn = this.GetComponent<Button>();
        btn.onClick.AddListener(this.OnButtonClick);
    }

    void Start()
    {
        UpdateLabel();
    }

    void OnButtonClick()
    {
        // Starts from the live quality level rather than a stored field; with 3 levels, forward
        // from 2 wraps to 0.
        int newQuality = QualitySettings.GetQualityLevel();
        if (_IncrementForward)
        {
            newQuality++;
            if (newQuality >= QualitySettings.count)
            {
                newQuality = 0;
            }
        }
        else
        {
            newQuality--;
            if (newQuality < 0)
            {
                newQuality = QualitySettings.count - 1;
            }
        }
        
        Debug.Log("pcUI_QualitySwitcher_Button: Set Quality to: " + newQuality + " / " + QualitySettings.count);
        QualitySettings.SetQualityLevel(newQuality);
        pcConfig.Instance.SetInt("GRAPHICS.QualityLevel", newQuality);
        UpdateLabel();
    }

    void UpdateLabel()
    {
        if (_txtQualityName == null)
            return;

        int Quality = QualitySettings.GetQualityLevel();
        // Every quality level needs a name; with the default three names, a fourth level logs an
        // error and leaves the label unchanged.
        if (Quality < 0 || Quality >= _QualityNames.Length)
        {
            Debug.LogError("pcUI_QualitySwitcher_Button [" + K.Unity.GetHierarchicalName(this.gameObject) + "] doesn't have enough Names for Quality levels");
            return;
        }		

        _txtQualityName.text = pcTextPreparer.sInstance
            ? pcTextPreparer.sInstance.Prepare(_QualityNames[Quality], _LocGroup)
            : _QualityNames[Quality];
	}
}
