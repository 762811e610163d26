/*
 * Makes the zone's virtual camera the live one when the player enters the trigger.
 */
using Cinemachine;
using UnityEngine;

public class pcCameraZone : MonoBehaviour
{
    public CinemachineVirtualCamera _MyCam;

    private CinemachineVirtualCamera[] _Cams;

    void Start()
    {
        // The camera list is taken once, so virtual cameras created after Start are not included.
        _Cams = FindObjectsByType<CinemachineVirtualCamera>(FindObjectsSortMode.None);
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // Setting 9999 on this camera and 0 on all others makes this one the highest priority,
            // which Cinemachine shows.
            _MyCam.Priority = 9999;

            for(int c = 0; c < _Cams.Length; ++c)
            {
                if(_Cams[c] != _MyCam)
                {
                    _Cams[c].Priority = 0;
                }
            }
        }
    }
}
