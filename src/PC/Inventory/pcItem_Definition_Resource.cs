/*
 * Item definition asset for crafting resources, adding a resource category on top of the base
 * display name and weight.
 */
using UnityEngine;
using PC.Inventory;

// ScriptableObjects that are Definitions (Consts) for the Inventory Items

namespace PC.Inventory
{
    [CreateAssetMenu(fileName = "pcItem_Res_", menuName = "PC/Inventory/Item Def - Resource", order = 1)]
    public class pcItem_Definition_Resource : pcItem_Definition_Base
    {
        [System.Serializable]
        public enum EType
        {
            None,
            Wood,
            Metal,
            Chemical,
            Fuel
        }
        /// <summary>
        /// None is the default until the category is set on the asset.
        /// </summary>
        public EType _Type = EType.None;
    }
}
