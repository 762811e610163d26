/*
 * Removes the pcTrash component from any body that touches or sits inside this boundary, whether
 * through a collision or a trigger.
 */
using PC.CleaningUp;
using UnityEngine;

public class pcBoundary : MonoBehaviour
{
    void OnCollisionStay(Collision collision)
    {
        pcTrash t = collision.rigidbody.GetComponent<pcTrash>();
        if(t != null)
        {
            // Only the pcTrash component is destroyed; the object it was on stays in the scene.
            Destroy(t);
        }
    }

    void OnTriggerStay(Collider other)
    {
        pcTrash t = other.GetComponent<pcTrash>();
        if(t != null)
        {
            Destroy(t);
        }
    }
}
