/*
 * Unity component that holds a CItemInventory and forwards each call to it, so scene objects can
 * own an inventory.
 */
using UnityEngine;
using PC.Inventory;

// Items, Inventories and PC Containers! Including the Inventory Screen and Interactions with containers and workbenches

namespace PC.Inventory
{
    public class pcItemInventory : MonoBehaviour
    {
        /// <summary>
        /// Serializable, so its items can be set in the inspector and saved with the scene.
        /// </summary>
        public CItemInventory _Inventory = new CItemInventory();

        void Start()
        {

        }

        public void RemoveItem(CItemInstance inItem) { _Inventory.RemoveItem(inItem); }
        public void AddItem(CItemInstance inItem) { _Inventory.AddItem(inItem); }
        public void AddItemDuplicated(CItemInstance inItem) { _Inventory.AddItemDuplicated(inItem); }
        public void AddItemFromDefinition(pcItem_Definition_Base inDef, int inDurability = 1) { _Inventory.AddItemFromDefinition(inDef, inDurability); }
        /// <summary>
        /// Moves item references into the other component's inventory and leaves this one empty.
        /// </summary>
        public void MoveAllItemsTo(pcItemInventory inDestination) { MoveAllItemsTo(inDestination._Inventory); }
        public void MoveAllItemsTo(CItemInventory inDestination) { _Inventory.MoveAllItemsTo(inDestination); }

        public bool HasItemOfDefinition(pcItem_Definition_Base inDef) { return _Inventory.HasItemOfDefinition(inDef); }
        public CItemInstance GetItemOfDefinition(pcItem_Definition_Base inDef) { return _Inventory.GetItemOfDefinition(inDef); }
        public int GetCountOfItemsOfDefinition(pcItem_Definition_Base inDef) { return _Inventory.GetCountOfItemsOfDefinition(inDef); }
        public void RemoveItemsOfDefinition(pcItem_Definition_Base inDef, int inCount = 1) { _Inventory.RemoveItemsOfDefinition(inDef,inCount); }
    }
}
