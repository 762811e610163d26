/*
 * Deactivates its GameObject when Unity first calls Awake on this component.
 */
using UnityEngine;



public class CDisableSelfOnAwake : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
