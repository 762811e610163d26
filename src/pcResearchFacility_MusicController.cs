/*
 * Keeps a music object hidden until the player enters this trigger, then shows it and can fade out
 * the intro ambiance. Separately, a monorail sound is played a set delay after Awake. After the
 * first trigger the component disables itself so it does not fire again.
 */
using UnityEngine;

public class pcResearchFacility_MusicController : MonoBehaviour
{
    public GameObject _MusicGO;
    public bool _DelayMusicUnitTrigger = true;

    public pcAudioSourceController _IntroAmbiance = null;

    public bool _FadeOutAmbianceOnTrigger = true;

    public PC.CAudioClipList _MonorailSFX;
    public bool _PlayMonorailSFX = true;
    public float _MonorailSFXDelay = 1.0f;

    void Awake()
    {
        if (_DelayMusicUnitTrigger)
        {
            _MusicGO.SetActive(false);
        }

        if (_PlayMonorailSFX)
        {
            // Invoke finds the method by its name, so this string must match PlayMonorailSFX.
            Invoke("PlayMonorailSFX", _MonorailSFXDelay);
        }
    }

    void PlayMonorailSFX()
    {
        _MonorailSFX.Play();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (isActiveAndEnabled
            && !_MusicGO.activeSelf
            && other.gameObject.CompareTag("Player"))
        {
            if (_DelayMusicUnitTrigger)
            {
                _MusicGO.SetActive(true);
            }

            if (_FadeOutAmbianceOnTrigger && _IntroAmbiance)
            {
                _IntroAmbiance.FadeOut();
            }

            this.enabled = false;
        }
    }

}
