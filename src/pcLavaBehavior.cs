/*
 * Deactivates its GameObject three seconds after each enable, and restarts the countdown every
 * time it is enabled again.
 */
using UnityEngine;


public class pcLavaBehavior : MonoBehaviour
{
    private float _DeactivateTime = 3.0f;

    private float _DeactivateClock;

    private void OnEnable()
    {
        _DeactivateClock = _DeactivateTime;
    }

    void Update()
    {
        _DeactivateClock -= Time.deltaTime;

        if (_DeactivateClock <= 0.0f)
            gameObject.SetActive(false);
    }
}
