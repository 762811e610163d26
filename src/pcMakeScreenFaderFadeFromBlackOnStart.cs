using UnityEngine;

public class pcMakeScreenFaderFadeFromBlackOnStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (pcScreenFader.Instance)
        {
            pcScreenFader.Instance.FadeFromBlack();
        }
    }
}
