/*
 * Plain serializable data for the inventory: an item instance pairs a definition asset with a
 * durability, and an inventory is a list of these with add, remove, search and transfer helpers.
 * Item identity is by reference, while searches match by definition, so two instances of one
 * definition stay separate entries.
 */
using System.Collections.Generic;
using UnityEngine;
using PC.Inventory;

// data structs and enums to use with the inventory systems

namespace PC.Inventory
{
    /// <summary>
    /// Class type, so lists hold references and Contains and Remove match the same object, not an
    /// equal-looking one.
    /// </summary>
    [System.Serializable] 
    public class CItemInstance
    {
        public pcItem_Definition_Base _Definition;
        public float _Durability = 1.0f;
    }

    [System.Serializable]
    public class CItemInventory
    {
        public List<CItemInstance> _Items = new List<CItemInstance>(); //sounds better than collection or vector, List is built in (must import System.Collections.Generic)

        public void AddItem(CItemInstance inItem)
        {
            // No duplicate check; the same instance can be added twice.
            _Items.Add(inItem);
        }

        //This should be a feature of resources only, not something we do on bluprints, but...
        public void AddItemDuplicated(CItemInstance inItem)  
        {
            CItemInstance newItem = new CItemInstance();
            newItem._Definition = inItem._Definition;
            // Copies only the definition; durability resets to 1 rather than copying the source's
            // value.
            newItem._Durability = 1;
            
            _Items.Add(newItem);
        }

        public void AddItemFromDefinition(pcItem_Definition_Base inDef, int inDurability = 1)  
        {
            CItemInstance newItem = new CItemInstance();
            newItem._Definition = inDef;
            // The int durability becomes a float, so only whole values can be set through this
            // path.
            newItem._Durability = inDurability;
            
            _Items.Add(newItem);
        }

        public void RemoveItem(CItemInstance inItem)
        {
            if(_Items.Contains(inItem))
            {
                // Removes the first occurrence only; an instance added twice stays once.
                _Items.Remove(inItem);
            }
            else
            {
                Debug.LogError("Inventory: Can't remove Item, item isn't contained inside us: " + inItem._Definition);
            }
        }

        //custom functions to work with bigger vectors (container inventories, etc)

        public float GetTotalItemsWeight()
        {
            float count = 0;
            for(int i = 0; i < _Items.Count; i++)
            {
                // Sums definition weights, one per entry; durability does not scale it, and each
                // item needs a non-null definition.
                count += _Items[i]._Definition._Weight;
            }

            return count;
        }

        public void MoveAllItemsTo(CItemInventory inDestination)
        {
            for(int i = 0; i < _Items.Count; i++)
            {
                inDestination.AddItem(_Items[i]);
            }
            // Cleared after copying the references, so the destination now owns the same instance
            // objects.
            _Items.Clear();
        }

        // specific shorthanded things we need

        public CItemInstance GetItemOfDefinition(pcItem_Definition_Base inDef)
        {
            // Linear search returning the first match, or null when none is found.
            for(int i = 0; i < _Items.Count; i++)
            {
                if(_Items[i]._Definition == inDef)
                {
                    return _Items[i];
                }
            }
            return null;
        }

        public bool HasItemOfDefinition(pcItem_Definition_Base inDef)
        {
            for(int i = 0; i < _Items.Count; i++)
            {
                if(_Items[i]._Definition == inDef)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetCountOfItemsOfDefinition(pcItem_Definition_Base inDef)
        {
            int count = 0;
             for(int i = 0; i < _Items.Count; i++)
            {
                if(_Items[i]._Definition == inDef)
                {
                    count += 1;
                }
            }
            return count;
        }

        public void RemoveItemsOfDefinition(pcItem_Definition_Base inDef, int inCount = 1)
        {
            // A zero or negative count is rejected with an error before anything is removed.
            if(inCount <= 0)
            {
                Debug.LogError("Inventory Calling RemoveItemsOfDefinition with inCount <= 0. Value is " + inCount);
                return;
            }

            int i = 0;
            while(i < _Items.Count)
            {
                if(_Items[i]._Definition == inDef)
                {
                    // RemoveAt shifts later items down, so i only advances when nothing was
                    // removed. For [A, B, A, A] with a count of 2: index 0 is removed, leaving [B,
                    // A, A]; B moves i to 1; that A is removed and the method returns with [B, A].
                    // If fewer matches exist than requested, all matches go and the method returns
                    // without any error.
                    _Items.RemoveAt(i);

                    inCount--; //when we've removed as many as we can without going into the negatives, we can end the loop
                    if(inCount<=0)
                    {
                        return;
                    }
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
