/*
 * Trades items in the interacting object's inventory. If it holds every required count, those
 * items are removed and the created item is added, with success text and sound; otherwise only the
 * failure text and sound play.
 */
using PC.Inventory;
using System.Collections.Generic;
using UnityEngine;

public class pcInteractable_Action_ItemTransmutator : pcInteractable_Action_Base
{
    [System.Serializable]
    public class CItemInfo
    {
        public pcItem_Definition_Base _ItemDefinition;
        public int _Count = 1;
    }

    public List<CItemInfo> _RequiredItems = new List<CItemInfo>();
    public CItemInfo _CreatedItem = new CItemInfo();

    [Header("Success")]
    public string _SuccessText = "Success";
    public PC.CAudioClipList _SuccessSFX;
    public ParticleSystem _mySuccessVFX;

    [Header("Failure")]
    public string _FailureText = "Failure";
    public PC.CAudioClipList _FailureSFX;

    
    public void Start()
    {
    }

    public override void InteractStart(GameObject inObject)
    {
        pcItemInventory playerInventory = inObject.GetComponent<pcItemInventory>();
        if (playerInventory == null)
        {
            Debug.LogError(K.Unity.GetHierarchicalName(gameObject) + ": Interacting Object doesn't have an inventory: " + K.Unity.GetHierarchicalName(inObject));
            return;
        }

        // The floating text is searched on the object and its children and may be missing, in
        // which case messages are skipped.
        pcPlayer_FloatingText pcFloatText = inObject.GetComponentInChildren<pcPlayer_FloatingText>();

        bool foundAllRequiredItems = true;
        // All counts are checked before anything is removed, so a failure leaves the inventory
        // untouched: needing 2 wood and 1 stone while holding 2 wood and no stone removes nothing.
        // An empty list always succeeds.
        for (int i = 0; i < _RequiredItems.Count; i++)
        {
            CItemInfo reqItem = _RequiredItems[i];
            if (playerInventory.GetCountOfItemsOfDefinition(reqItem._ItemDefinition) < reqItem._Count)
            {
                foundAllRequiredItems = false;
                break;
            }
        }

        if (foundAllRequiredItems)
        {
            // Remove Items
            for (int i = 0; i < _RequiredItems.Count; i++)
            {
                CItemInfo reqItem = _RequiredItems[i];
                playerInventory.RemoveItemsOfDefinition(reqItem._ItemDefinition, reqItem._Count);
            }

            // Add new/created items
            for (int i = 0; i < _CreatedItem._Count; i++)
            {
                playerInventory.AddItemFromDefinition(_CreatedItem._ItemDefinition, 1);
            }

            // Floating Text
            if (pcFloatText)
                pcFloatText.Say(_SuccessText);
            _SuccessSFX.Play();
        }
        else
        {
            if (pcFloatText)
                pcFloatText.Say(_FailureText);
            _FailureSFX.Play();
        }

        base.InteractStart(inObject);
    }
}
