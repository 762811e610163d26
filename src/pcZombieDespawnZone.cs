/*
 * A trigger zone that removes zombies. A collider whose own object carries pcZombie has its walker
 * reset and is deactivated, then the zone plays its despawn VFX and sound.
 */
using UnityEngine;
using UnityEngine.AI;

public class pcZombieDespawnZone : MonoBehaviour
{
    [Header("Juice")]
    public ParticleSystem _DespawnVFX;
    public PC.CAudioClipList _DespawnSFX;

    private void OnTriggerEnter(Collider other)
    {
        var foe = other.GetComponent<pcZombie>();

        if (foe)
        {
            foe.ResetWalkerVelocity();
            foe.gameObject.SetActive(false);

            if (_DespawnVFX != null)
            {
                _DespawnVFX.Play();
            }

            _DespawnSFX.Play3D(transform.position);
        }
    }
}
