/*
 * On player entry, calls the player mover's TakeDamageAndLaunch and launches the character along
 * _ForceDirection at _ForceMagnitude.
 */
using UnityEngine;
using ECM2;

public class pcSpikePlayerZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _ForceDirection = _ForceDirection.normalized;

            ECM2.Character tCharacter = other.attachedRigidbody.GetComponent<ECM2.Character>();
            if (tCharacter != null)
            {
                other.attachedRigidbody.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();

                // Zeroing the velocity first makes the launch speed exactly _ForceMagnitude along
                // the normalized direction, whatever the player was doing.
                tCharacter.SetVelocity(Vector3.zero);
                tCharacter.AddForce(_ForceDirection * _ForceMagnitude, ForceMode.VelocityChange);
            }
        }
    }

    public Vector3 _ForceDirection = Vector3.up;
    public float _ForceMagnitude = 10.0f;
}
