/*
 * Animates trailing dots on its TextMeshPro text, cycling from none up to _MaxDots with one step
 * every _Delay seconds of real time, so time scale has no effect.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pcAppScene_Map_LevelSelectWindow_AnimatedDots : MonoBehaviour
{
    public float _Delay = 0.3f;
    public int _MaxDots = 3;
    TextMeshProUGUI _Text;

    // Start is called before the first frame update
    void Start()
    {
        _Text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        // Example with the defaults: one cycle lasts 1.2 s, so 0.7 s into a cycle the count is 2
        // and the text reads ". . ".
        float full = _Delay * (_MaxDots + 1);

        var timeSinceStartup = Time.realtimeSinceStartup;
        var timeSinceStartupModded = timeSinceStartup % full;
        var count = Mathf.FloorToInt(timeSinceStartupModded / _Delay);

        _Text.text = "";
        for (int i = 0; i < count; ++i)
        {
            _Text.text += ". ";
        }
    }
}
