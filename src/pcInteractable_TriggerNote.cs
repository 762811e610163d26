using UnityEngine;

/// <summary>
/// Opens the linked note the first time a Player-tagged collider enters, then never again.
/// </summary>
public class pcInteractable_TriggerNote : MonoBehaviour
{
    private bool _Triggered;
    public pcInteractable_Action_ShowNote _Note;

    void OnTriggerEnter(Collider other)
    {
        if (!_Triggered && other.gameObject.CompareTag("Player"))
        {
            // Passes the note itself as activator, so the hide-by-distance check measures from the
            // note to itself.
            _Note.InteractStart(_Note.gameObject);
            _Triggered = true;
        }
    }
}
