/*
 * A vacuum-suckable version for the pet that pulls it toward the player, weaker with distance and
 * under a speed cap, and knocks it away from the player when a sprayer blob hits it.
 */
using UnityEngine;

public class pcPlayerPet_Suckable : pcVacuum_Suckable
{
    public float _SuckForce = 1f;
    public float _MaxVelocity = 5f;
    public float _yVelocityMultiplier = 1f;

    [Header("Sprayer Knockback")]
    public float _SprayerKnockbackForce = 1f;
    public ForceMode _SprayerKnockbackForceMode;

    pcPlayer _Player;
    Rigidbody _myRigidbody;
    public bool _FlatSuck;

    void Start()
    {
        _Player = FindFirstObjectByType<pcPlayer>();
        _myRigidbody = GetComponent<Rigidbody>();
    }

	public override void ApplySuck()
    {
        Vector3 dirToPlayer = _Player.transform.position - transform.position;
        // Flat suck drops the height difference from both the direction and the distance falloff.
        if(_FlatSuck)
		{
            dirToPlayer.y = 0;
		}
        float distToPlayer = dirToPlayer.magnitude;

        dirToPlayer = dirToPlayer.normalized;
        // Vertical pull is scaled by _yVelocityMultiplier and is never downward, so the vacuum can
        // lift the pet but never press it down.
        dirToPlayer.y *= _yVelocityMultiplier;
        if(dirToPlayer.y <= 0f)
		{
            dirToPlayer.y = 0;
		}

        // Force falls off as 1/distance beyond 1 unit and is at full strength within it; e.g. at 4
        // units a suck force of 1 gives 0.25. Velocity is then capped at _MaxVelocity.
        _myRigidbody.AddForce(dirToPlayer * _SuckForce * Mathf.Clamp(1f / distToPlayer, 0f, 1f), ForceMode.Acceleration);
        _myRigidbody.velocity = Vector3.ClampMagnitude(_myRigidbody.velocity, _MaxVelocity);
    }

    private void OnTriggerEnter(Collider other)
	{
        if (other.gameObject.GetComponent<pcPlayer_Tool_Sprayer_Blob>() != null)
        {
            OnHitByCleaningBlob();
        }
    }

    public void OnHitByCleaningBlob()
	{
        Vector3 dirFromPlayer = transform.position - _Player.transform.position;
        dirFromPlayer.y = 0f;
        dirFromPlayer = dirFromPlayer.normalized;
        // Adds 0.1 up to the flattened unit direction, so the knockback lifts the pet slightly.
        dirFromPlayer += Vector3.up * 0.1f;

        _myRigidbody.AddForce(dirFromPlayer * _SprayerKnockbackForce, _SprayerKnockbackForceMode);
    }
}
