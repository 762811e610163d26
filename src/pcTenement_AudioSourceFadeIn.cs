/*
 * Each time the object is enabled, finds and caches its pcAudioSourceController and asks it to
 * fade in from zero.
 */
using UnityEngine;

public class pcTenement_AudioSourceFadeIn : MonoBehaviour
{
    private pcAudioSourceController _ASC = null;

    public void OnEnable()
    {
        if (_ASC == null)
        {
            _ASC = GetComponent<pcAudioSourceController>();
        }

        if (_ASC)
        {
            _ASC.FadeInFromZero();
        }
    }
}
