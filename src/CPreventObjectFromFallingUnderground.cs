/*
 * Rescues an object that has fallen to _MinY or below. It raycasts down onto the Default layer,
 * places the object 5 units above the ground it finds and zeroes any Rigidbody motion.
 */
using UnityEngine;

public class CPreventObjectFromFallingUnderground : pcMonoBehaviour
{
    public float _MinY = -10;

    private static RaycastHit sHitInfo;

    public override void pcUpdate()
    {
        if (transform.position.y > _MinY)
            return;

        Ray ray = new Ray(new Vector3(transform.position.x, 100, transform.position.z), Vector3.down);
        // The ray starts at y 100 and spans 100 - _MinY, so it ends exactly at _MinY: with -10 it
        // covers 110 units.
        if (Physics.Raycast(ray, out sHitInfo, 100 - _MinY, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
        {
            transform.position = new Vector3(transform.position.x, sHitInfo.point.y + 5, transform.position.z);

            var rb= GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }

    }
}
