using UnityEngine;
using UnityEngine.EventSystems;
using PC;

/// <summary>
/// This script is for collectibles in levels and utilizes the event system.
/// </summary>
public class pcBonusCollectible : MonoBehaviour
{
    //Simple example using the Event System, use this for communication between scripts from code to
    //code that is loosely hinted towards subject - object relationship. 
    public interface ICollected : IEventSystemHandler
    {
        void OnBonusCollectibleCollected(pcBonusCollectible inGo);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.attachedRigidbody && other.attachedRigidbody.CompareTag("Player"))
        {
            Collect();
        } 
    }

    private void Collect()
    {
        pcLevelBonusSystem.Instance.IncurBonus();

        // The object is deactivated before listeners are notified, so a second trigger cannot
        // collect it twice.
        this.gameObject.SetActive(false);

        pcEventSystem.Execute<ICollected>((i, d) => i.OnBonusCollectibleCollected(this));
    }
}
