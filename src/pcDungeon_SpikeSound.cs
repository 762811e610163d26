/*
 * Plays the spike noise at this zone's position at most once per second, however many traps ask
 * for it.
 */
using UnityEngine;

public class pcDungeon_SpikeSound : MonoBehaviour
{
    public PC.CAudioClipList _SpikeNoiseSFX;

    float _SpikeNoiseCooldown = 1f;
    float _SpikeNoiseClock = 0f;

    void Update()
    {
        _SpikeNoiseClock -= Time.deltaTime;
    }

    public void PlaySpikeNoise()
    {
        if( _SpikeNoiseClock <= 0f )
        {
            _SpikeNoiseSFX.Play3D( transform.position );
            _SpikeNoiseClock = _SpikeNoiseCooldown;
        }
    }
}
