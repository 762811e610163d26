/*
 * Turns a gathered grime cluster from a spinning kinematic object into a falling physics body.
 * EnterRealMode stops the spin, gives control to gravity and pushes the cluster with an impulse of
 * 3 × forwardDirection. It relies on the components that Awake caches.
 */
using UnityEngine;
using Rewired.ComponentControls.Effects;

public class pcGrime_GatheredCluster : MonoBehaviour
{
    private Rigidbody _myRigidbody;
    private RotateAroundAxis _Rotate;

    private void Awake()
    {
        _myRigidbody = GetComponent<Rigidbody>();
        _Rotate = GetComponent<RotateAroundAxis>();
    }

    public void EnterRealMode(Vector3 forwardDirection)
    {
        _Rotate.enabled = false;

        _myRigidbody.isKinematic = false;
        _myRigidbody.useGravity = true;

        _myRigidbody.AddForce(forwardDirection * 3.0f, ForceMode.Impulse);

    }

}
