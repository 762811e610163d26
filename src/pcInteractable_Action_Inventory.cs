/*
 * On interaction, moves every item from this object's inventory into the interacting object's
 * inventory. Before that, it shows a pickup message listing the items through that object's
 * floating text.
 */
using PC.Inventory;
using UnityEngine;

public class pcInteractable_Action_Inventory : pcInteractable_Action_Base
{
    public bool _ShowFloatingText = true;
    public string _FloatingText = "Picked Up: {0}";

    private pcItemInventory _myInventory;

    public void Start()
    {
        _myInventory = GetComponent<pcItemInventory>();
    }

    public override void InteractStart(GameObject inObject)
    {
        pcItemInventory go = inObject.GetComponent<pcItemInventory>();
        // Without a target inventory nothing moves, and the base interaction does not run.
        if (go == null)
        {
            Debug.LogError(K.Unity.GetHierarchicalName(gameObject) + ": Interacting Object doesn't have an inventory: " + K.Unity.GetHierarchicalName(inObject));
            return;
        }

        // Floating Text
        if (_ShowFloatingText)
        {
            // Names are joined with commas, so "Key, Coin" gives "Picked Up: Key, Coin"; an empty
            // inventory gives an empty list.
            string name = "";
            for (int i = 0; i < _myInventory._Inventory._Items.Count; i++)
            {
                if (i > 0)
                    name += ", ";
                name += _myInventory._Inventory._Items[i]._Definition._DisplayName;
            }

            pcPlayer_FloatingText pcFloatText = inObject.GetComponent<pcPlayer_FloatingText>();
            if (pcFloatText)
                pcFloatText.Say(_FloatingText.Replace("{0}", name));
        }

        _myInventory.MoveAllItemsTo(go);
        base.InteractStart(inObject);
    }
}
