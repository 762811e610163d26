/*
 * Once in Awake, gives this object's renderer material a random colour from _Colors, unless
 * _IsEnabled is off.
 */
using UnityEngine;

public class CRandomizeMaterialColorOnAwake : MonoBehaviour
{
    public bool _IsEnabled = true;
    public Color[] _Colors;

    void Awake()
    {
        if(!_IsEnabled)
        {
            return;
        }

        var r = GetComponent<Renderer>();
        if (r && r.material)
        {
            // Integer Random.Range excludes its upper bound, so each array index can be picked.
            r.material.color = _Colors[Random.Range(0, _Colors.Length)];
        }
    }
}
