/*
 * Plays a CAudioClipList once on Start, either immediately or after _Delay seconds, as a
 * positional sound at this object or as a plain one.
 */
using PC;
using UnityEngine;

public class CPlaySFXOnStart : MonoBehaviour
{
    public CAudioClipList _SFX;
    public bool _Is3D = false;
    public float _Delay = 0;

    void Start()
    {
        if (_Delay <= 0)
        {
            PlaySFX();
        }
        else
        {
            // Invoke finds the method by name, so renaming PlaySFX breaks the delayed path.
            Invoke("PlaySFX", _Delay);
        }
    }

    private void PlaySFX()
    {
        if (_Is3D)
        {
            _SFX.Play3D(transform.position);
        }
        else
        {
            _SFX.Play();
        }
    }
}
