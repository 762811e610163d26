/*
 * When a zombie enters, the zone counts a penalty, resets the zombie's walker, plays its effects
 * and sends the zombie running to _RunToPoint. The zombie is deactivated 15 seconds later, unless
 * something deactivated it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class pcZombieEscapeZone : MonoBehaviour
{
    public Transform _RunToPoint;
    

    // JUICE
    public ParticleSystem _EscapeVFX;
    public PC.CAudioClipList _EscapeSFX;

    

    void OnTriggerEnter(Collider other)
    {
        var zombie = other.GetComponent<pcZombie>();
        if (zombie)
        {
            Debug.Log("Zombie penalty!!");
            pcLevelPenaltySystem.Instance.IncurPenalty();
            zombie.ResetWalkerVelocity();

            // This clip is played without a world position, unlike the Play3D calls in the other
            // zones.
            _EscapeSFX.Play();
            if (_EscapeVFX != null)
            {
                _EscapeVFX.Play();
            }

            zombie.RunToPoint(_RunToPoint.position);
            // Each entry starts its own countdown, so a zombie that enters twice has two. The
            // first one to finish deactivates it. The coroutine belongs to this zone and stops if
            // the zone is disabled.
            StartCoroutine(CountdownToZombieDeactivate(zombie));
            
        }
    }

    private IEnumerator CountdownToZombieDeactivate(pcZombie zombie)
    {
        float remaining = 15.0f;
        while (remaining > 0.0f)
        {
            // A zombie despawned during the countdown may be reused by the pool, so stop here.
            if (!zombie.gameObject.activeSelf)
            {
                yield break;
            }
            remaining -= Time.deltaTime;
            yield return null;
        }

        zombie.ResetWalkerVelocity();
        zombie.gameObject.SetActive(false);
    }
}
