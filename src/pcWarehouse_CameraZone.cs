/*
 * Gives a Cinemachine virtual camera priority 100 while the player is inside this trigger and
 * priority 0 after the player leaves.
 */
using UnityEngine;
using Cinemachine;

public class pcWarehouse_CameraZone : MonoBehaviour
{
    /// <summary>
    /// Player-tagged enters minus exits, so several player colliders switch priority only on the
    /// first enter and once the count reaches zero or below.
    /// </summary>
    private int _TriggerCounter;

    public CinemachineVirtualCamera _VirtualCamera;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _TriggerCounter++;
            if (_TriggerCounter == 1)
            {
                _VirtualCamera.Priority = 100;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _TriggerCounter--;
            if (_TriggerCounter <= 0)
            {
                _VirtualCamera.Priority = 0;
            }
        }
    }
}
