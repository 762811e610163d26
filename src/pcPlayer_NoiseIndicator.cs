/*
 * Plays a particle effect while the player sprints. The effect is stopped in Awake. Each frame it
 * is started or stopped only when its playing state disagrees with the sprint flag.
 */
using UnityEngine;

public class pcPlayer_NoiseIndicator : MonoBehaviour
{
    public ParticleSystem _NoiseIndicatorVFX;

    private pcPlayer _myPlayer;

    private void Awake()
    {
        _myPlayer = GetComponent<pcPlayer>();
        _NoiseIndicatorVFX.Stop();
    }

    private void Update()
    {
        bool isMakingNoise = _myPlayer.IsSprinting;

        if (!_NoiseIndicatorVFX.isPlaying && isMakingNoise)
        {
            _NoiseIndicatorVFX.Play();
        }
        else if (_NoiseIndicatorVFX.isPlaying && !isMakingNoise)
        {
            _NoiseIndicatorVFX.Stop();
        }
    }
}
