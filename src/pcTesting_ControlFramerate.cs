using UnityEngine;

/// <summary>
/// Applied every frame, so edits in the inspector take effect at once.
/// </summary>
public class pcTesting_ControlFramerate : MonoBehaviour
{
    public int targetFrameRate = 60;

    // Update is called once per frame
    void Update()
    {
        Application.targetFrameRate = targetFrameRate;
    }
}
