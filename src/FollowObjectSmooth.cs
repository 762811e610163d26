/*
 * Eases this object toward the target every frame, closing 99.9% of the gap per second.
 */
using UnityEngine;

public class FollowObjectSmooth : MonoBehaviour
{
    public Transform _ObjectToFollow;

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, _ObjectToFollow.position, 1f - Mathf.Pow(0.001f, Time.deltaTime));
    }
}
