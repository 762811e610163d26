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
            // Passes the entering player as activator, so the note hides once the player walks away.
            _Note.InteractStart(other.gameObject);
            _Triggered = true;
        }
    }
}
