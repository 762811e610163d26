/*
 * Confines the cursor to the game window once, on Start.
 */
using UnityEngine;

public class pcMouseBehavior : MonoBehaviour
{
    void Start()
    {
        Cursor.lockState = CursorLockMode.Confined;
    }
}
