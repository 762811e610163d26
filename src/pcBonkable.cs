/*
 * Pushes and spins this object's rigidbody when a Player-tagged body enters its trigger, with a
 * cooldown that OnLevelUpdate counts down.
 */
using UnityEngine;

public class pcBonkable : pcLevelMonoBehavior
{
    public float _PlayerCollisionForceUp = 5.0f;
    public float _PlayerCollisionForceFoward = 3.0f;
    public float _Cooldown = 0.5f;

    private Rigidbody _myRigidbody;

    private float _CooldownClock;

    void Start()
    {
        _myRigidbody = GetComponent<Rigidbody>();
    }

    void OnTriggerEnter(Collider other)
    {
        // The clock starts at 0 and the test is strict, so the first bonk waits for at least one
        // level update. After each bonk the next one waits _Cooldown seconds.
        if (other.attachedRigidbody != null && _CooldownClock < 0)
        {
            GameObject owner = other.attachedRigidbody.gameObject;
            if (owner.CompareTag("Player"))
            {
                _myRigidbody.AddForce((Vector3.up * _PlayerCollisionForceUp + owner.transform.forward * _PlayerCollisionForceFoward), ForceMode.Impulse);
                _myRigidbody.AddTorque(owner.transform.right * 360);
                _CooldownClock = _Cooldown;
            }
        }
    }

    public override void OnLevelUpdate()
    {
        _CooldownClock -= Time.deltaTime;
    }
}
