/*
 * A heavy object that suction pulls toward the player and that sprayer blobs knock away. Pressure
 * plates only accept objects whose _KeyValue matches their own.
 */
using UnityEngine;

public class pcSuckable_HeavyObject : pcVacuum_Suckable
{
    private void Start()
    {
        _Player = FindFirstObjectByType<pcPlayer>();
        _myRigidbody = GetComponent<Rigidbody>();
    }

    public override void ApplySuck()
    {
        Vector3 playerDist = _Player.transform.position - transform.position;

        if (_FlatSuck)
        {
            playerDist.y = 0;
        }

        float playerDistMag = playerDist.magnitude;

        playerDist = playerDist.normalized;
        // After normalizing, the vertical pull is amplified, e.g. (0.6, 0.8, 0) becomes (0.6, 3.2,
        // 0). A downward component is dropped, so suction can lift but never press down.
        playerDist.y *= _yVelocityMultiplier;
        if(playerDist.y <= 0)
        {
            playerDist.y = 0.0f;
        }



        // The 1/distance factor is capped at 1: full force within one unit, a quarter of it at
        // four units.
        _myRigidbody.AddForce(playerDist * _SuckForce * Mathf.Clamp(1.0f / playerDistMag, 0.0f, 1.0f), ForceMode.Acceleration);
        _myRigidbody.velocity = Vector3.ClampMagnitude(_myRigidbody.velocity, _MaxVelocity);
    }

    private void OnTriggerEnter(Collider other)
    {
        pcPlayer_Tool_Sprayer_Blob blob = other.GetComponent<pcPlayer_Tool_Sprayer_Blob>();

        if(blob!=null)
        {
            OnHitByCleaningBlob();
        }
    }

    public void OnHitByCleaningBlob()
    {
        Vector3 forceDirection = transform.position - _Player.transform.position;
        forceDirection.y = 0.0f;
        forceDirection = forceDirection.normalized;
        // A small upward bias lifts the object slightly. With the default knockback of 5 and the
        // player directly along -X, the impulse is (5, 0.5, 0).
        Vector3 tup = Vector3.up * 0.1f;
        forceDirection += tup;

        _myRigidbody.AddForce(forceDirection * _WaterKnockback, ForceMode.Impulse);
    }

    private pcPlayer _Player;
    private Rigidbody _myRigidbody;

    public float _SuckForce = 1.0f;
    public float _MaxVelocity = 5.0f;
    public float _WaterKnockback = 5;
    public float _yVelocityMultiplier = 4;


    [Tooltip("Can be used to make specific items trigger specific things, like pressure plates with symbols")]
    public int _KeyValue = 0;

    public bool _FlatSuck = false;
}
