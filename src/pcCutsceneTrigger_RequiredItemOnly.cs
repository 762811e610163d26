using UnityEngine;

/// <summary>
/// Empty behaviour with no trigger logic.
/// </summary>
public class pcCutsceneTrigger_RequiredItemOnly : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
