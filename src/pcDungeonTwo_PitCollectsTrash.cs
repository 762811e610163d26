/*
 * Removes any trash whose rigidbody enters this trigger by deactivating it and broadcasting a
 * collected event for listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PC.CleaningUp;

public class pcDungeonTwo_PitCollectsTrash : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // pcTrash is looked up on the body rather than on whichever child collider touched the
        // trigger.
        Rigidbody rigidbody = other.attachedRigidbody;
        if(rigidbody != null)
		{
            pcTrash trash = rigidbody.GetComponent<pcTrash>();
            if(trash)
			{
                CollectTrash(trash);
            }
		}
    }

    private void CollectTrash(pcTrash inTrash)
    {
        inTrash.gameObject.SetActive(false);

        // execute global event for others to listen to
        pcEventSystem.Execute<pcTrash.ICollected>((handler, eventData) => handler.OnTrashCollected(inTrash));
    }
}
