/*
 * Makes thrown trash settle when it hits something solid. A hit counts only while this object's
 * rigidbody uses gravity and the other body is not a gravity-driven rigidbody. With the config
 * flag on, the first such hit after MsgVacuumEjected zeroes the trash's velocity and spin. With
 * the flag off, each such hit puts back the layer recorded in Start. Start must run first, because
 * it reads the flag and caches the rigidbody and layer.
 */
using UnityEngine;

public class pcEjectedTrash : MonoBehaviour
{
    private Rigidbody _myRigidbody;
    private int _DefaultLayer;

    private bool _Optimize;
    public const string cOptimizeConfigKey = "opt.ejecttrashphysics";
    private bool _NeedsToStickAfterEjection;

    // Start is called before the first frame update
    void Start()
    {
        _Optimize = pcConfig.Instance.GetBool(cOptimizeConfigKey, false);

        _myRigidbody = GetComponent<Rigidbody>();
        _DefaultLayer = gameObject.layer;
    }

    private void MsgVacuumEjected()
    {
        _NeedsToStickAfterEjection = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!enabled)
        {
            return;
        }

        if (_myRigidbody && _myRigidbody.useGravity)
        {
            var rb = collision.rigidbody;
            // A rigidbody that uses gravity is ignored, so only static colliders or bodies without
            // gravity can settle the trash.
            if (rb != null && rb.useGravity)
            {
                return;
            }

            if (_Optimize)
            {
                // The flag is cleared at once, so only one hit per ejection stops the trash.
                if (_NeedsToStickAfterEjection)
                {
                    _NeedsToStickAfterEjection = false;

                    _myRigidbody.velocity = Vector3.zero;
                    _myRigidbody.angularVelocity = Vector3.zero;
                }
            }
            else
            {
                gameObject.layer = _DefaultLayer;
            }

        }
    }
}
