using UnityEngine;
using PC.Inventory;

// ScriptableObjects that are Definitions (Consts) for the Inventory Items

namespace PC.Inventory
{
    /// <summary>
    /// Shared base for item definitions; instances compare by reference to this asset.
    /// </summary>
    public class pcItem_Definition_Base : ScriptableObject
    {
        public string _DisplayName;
        /// <summary>
        /// Added once per item instance by GetTotalItemsWeight.
        /// </summary>
        public float _Weight = 1.0f;
    }
}
