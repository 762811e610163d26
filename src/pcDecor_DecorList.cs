using System.Collections.Generic;
using UnityEngine;

public class pcDecor_DecorList : MonoBehaviour 
{
	public Transform 										_HatRoot;

  	public List<pcDecor_HatDefinition>						_Hats = new List<pcDecor_HatDefinition>();	// possible hat assets, forming a rotary list like a combination lock
	public List<pcDecor_SkinDefinitionScriptableObject>		_Skins= new List<pcDecor_SkinDefinitionScriptableObject>();	// changing colors of golem body 

	/// <summary>
	/// Hats are the direct children of _HatRoot, kept in hierarchy order. Children without a hat
	/// definition are skipped.
	/// </summary>
	public void RefreshHatList() {

		// Clear the hats to repopulate
		_Hats.Clear();

		    // Loop through all transform children of our hat root
		    for(int i = 0; i < _HatRoot.childCount; i++)
		    {
		    		Transform hat = _HatRoot.GetChild(i);
		      // If one of our hat types... add it to the array |
		      pcDecor_HatDefinition possibleHatToAdd = hat.GetComponent<pcDecor_HatDefinition>();
		      if(possibleHatToAdd != null)
		      {		      		
		        _Hats.Add(possibleHatToAdd);
		      }
		      else
		      {
		      	Debug.LogError("Decor: Hat [" + hat.name + "] has NO pcDecor_HatDefinition script. Skipping!");
		      }
		    }
	}
}
