/*
 * Small grime piece. _Lifetime counts up every frame. Each time the piece is enabled off layer 6,
 * its lifetime resets and it pops upward.
 */
using UnityEngine;

public class pcGrime_LittleSpawn : MonoBehaviour
{
    private Rigidbody _myRigidbody;

    [HideInInspector]
    public float _Lifetime = 0.0f;

    private void Awake()
    {
        _myRigidbody = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        // unless I'm on the unready layer, I'm being spawned, so randomize movement a bit
        if (gameObject.layer != 6)
        {
            _Lifetime = 0.0f;

            Vector3 randomOffset = Vector3.zero;
            randomOffset += Random.Range(-0.5f, 0.5f) * Vector3.forward;
            randomOffset += Random.Range(-0.5f, 0.5f) * Vector3.right;

            // The upward impulse is 4, plus up to ±0.5 on each horizontal axis.
            _myRigidbody.AddForce(Vector3.up * 4.0f + randomOffset, ForceMode.Impulse);
        }

    }

    private void Update()
    {
        _Lifetime += Time.deltaTime;
    }

    public void AddForceDirection(Vector3 direction)
    {

        // The direction is scaled by 30, so a unit vector gives an impulse of 30.
        _myRigidbody.AddForce(direction * 30.0f, ForceMode.Impulse);
    }
}
