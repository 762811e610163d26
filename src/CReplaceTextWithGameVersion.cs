using TMPro;
using UnityEngine;

public class CReplaceTextWithGameVersion : MonoBehaviour
{
    [Tooltip("Will parse {0} token instead of replacing whole string")]
    public bool _ParseToken = false;
    public bool _IncludeScnarioInfo = false;

    // Start is called before the first frame update
    void Start()
    {
        // The version is lowercased and optionally gets the scenario name and version appended.
        string version = Application.version.ToLower();
        if(_IncludeScnarioInfo && pcEngineObject.Instance && pcEngineObject.Instance.GetActiveScenario())
        {
            version += " | " + pcEngineObject.Instance.GetActiveScenario()._ScenarioName; 
            version += " " + pcEngineObject.Instance.GetActiveScenario()._ScenarioVersion.ToString();
        }

        // do we want to parse text token (so we can format it as we wish i.e. version: blahblah) or simply replace the whole string with the version?
        
        var tmpROGUI = GetComponent<TextMeshPro>();   
        if (tmpROGUI)
        {
            if (_ParseToken)
            {
                // Only the literal token {0} is replaced; other text is kept.
                tmpROGUI.text = tmpROGUI.text.Replace("{0}", version);
            }
            else
            {
                tmpROGUI.text = version;
            }
        }
        else
        {
            // Falls back to the UI text component when no world-space text is present.
            TextMeshProUGUI tmpGUI = GetComponent<TextMeshProUGUI>();
            if (_ParseToken)
            {
                tmpGUI.text = tmpGUI.text.Replace("{0}", version);
            }
            else
            {
                tmpGUI.text = version;
            }
        }            
    }
}
