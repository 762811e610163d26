/*
 * Deactivates each direct child during Awake; deeper descendants stay under their deactivated
 * parents.
 */
using UnityEngine;

public class CDisableChildrenOnAwake : MonoBehaviour
{
    void Awake()
    {
        // disable all immediate child gameobjects

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
