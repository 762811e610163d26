/*
 * Starts with its light off. When LightCandle is called, it waits half a second, plays the ignite
 * sound and particles, then raises the light over one second to the intensity set in the scene.
 */
using System.Collections;
using UnityEngine;

public class pcRichMansion_PuzzleCandle : MonoBehaviour
{
    public Light _Light;

    float _LightDefaultIntensity = 1.0f;

    public ParticleSystem _Particle;

    public PC.CAudioClipList _IgniteSFX;

    void Start()
    {
        // The scene intensity is stored before it is zeroed, so it can serve as the fade target.
        _LightDefaultIntensity = _Light.intensity;
        _Light.intensity = 0.0f;
        _Light.gameObject.SetActive(false);
    }

    public void LightCandle()
    {
        StartCoroutine(LightCandleRoutine());
    }

    IEnumerator LightCandleRoutine()
    {
        yield return new WaitForSeconds(0.5f);
        _IgniteSFX.Play();
        _Particle.Play();
        _Light.gameObject.SetActive(true);
        float clock = 0.0f;

        while (clock < 1.0f)
        {
            clock += Time.deltaTime;
            // Lerp clamps clock, so the last frame ends at the full stored intensity.
            var intensity = Mathf.Lerp(0.0f, _LightDefaultIntensity, clock);
            _Light.intensity = intensity;

            yield return null;
        }
    }
}
