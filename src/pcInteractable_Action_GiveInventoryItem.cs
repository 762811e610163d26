/*
 * Adds configured items to the interacting object's pcItemInventory and optionally shows their
 * names as floating text.
 */
using System.Collections.Generic;
using PC.Inventory;
using UnityEngine;

public class pcInteractable_Action_GiveInventoryItem : pcInteractable_Action_Base
{
	//-----------------------------------------------------------------------------
	[System.Serializable]
	public class CItemInfo
	{
		public pcItem_Definition_Base _Definition;
		public int _Count = 1;
	}

	//-----------------------------------------------------------------------------
	[Header( "Items" )]
	public List<CItemInfo> _Items = new List<CItemInfo>();

	[Header("Feedback")]
	public bool _ShowFloatingText = true;
	public string _FloatingText = "Picked Up: {0}";



	//-----------------------------------------------------------------------------
	public void Start()
	{
	}

	//-----------------------------------------------------------------------------
	public override void InteractStart( GameObject inObject )
	{
		// Without an inventory it returns before base.InteractStart, so the object is not
		// deactivated or disabled.
		pcItemInventory lInventory = inObject.GetComponent<pcItemInventory>();
		if ( lInventory == null )
		{
			Debug.LogError( gameObject.GetHierarchicalName() + ": Interacting Object doesn't have an inventory: " + inObject.GetHierarchicalName() );
			return;
		}

		string lItemNames = "";
		for ( int i = 0; i < _Items.Count; ++i )
		{
			for ( int j = 0; j < _Items[i]._Count; ++j )
			{
				// Added one at a time, _Count times per entry.
				lInventory.AddItemFromDefinition( _Items[i]._Definition, 1 );
			}
			if ( i > 0 )
			{
				lItemNames += ", ";
			}
			// Each entry's name appears once whatever its count; for example, Key and Coin give
			// "Picked Up: Key, Coin".
			lItemNames += _Items[i]._Definition._DisplayName;
		}

		if ( _ShowFloatingText )
		{
			pcPlayer_FloatingText pft = inObject.GetComponent<pcPlayer_FloatingText>();
			if ( pft )
			{
				pft.Say( _FloatingText.Replace( "{0}", lItemNames ) );
			}
		}

		// Called last so any deactivation happens after the items are given.
		base.InteractStart( inObject );
	}
}
