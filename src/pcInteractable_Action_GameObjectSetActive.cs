/*
 * On interaction, sets every non-null listed object active or inactive according to _SetActive;
 * the objects are not changed on Awake.
 */
using UnityEngine;

public class pcInteractable_Action_GameObjectSetActive : pcInteractable_Action_Base
{
	public GameObject[] _Objects;
	public bool _SetActive = true;

	//-----------------------------------------------------------------------------
	private void ToggleObjects( bool inEnable )
	{
		for ( int i = 0; i < _Objects.Length; ++i )
		{
			if ( _Objects[i] )
			{
				_Objects[i].SetActive( inEnable );
			}
		}
	}

	//-----------------------------------------------------------------------------
	public override void InteractStart( GameObject inObject )
	{
		base.InteractStart( inObject );
		ToggleObjects( _SetActive );
	}
}
