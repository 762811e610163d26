/*
 * Turns a visibility-blocker object off while a Player-tagged collider is inside this trigger and
 * back on when it exits, and switches this component off at Start if no blocker is assigned.
 */
using UnityEngine;

public class pcCubeLand_MineCeilingTrigger : MonoBehaviour
{
    public bool HasPlayer { get; private set; }
    public GameObject _VisibilityBlocker;

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            _VisibilityBlocker.SetActive(false);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            _VisibilityBlocker.SetActive(true);
        }
    }

    void Start()
    {
        if (_VisibilityBlocker == null)
        {
            enabled = false;
        }
    }
}
