/*
 * On interaction, activates a list of objects, which are hidden on Awake by default;
 * base.InteractStart runs first, but the objects are enabled even if it deactivated this
 * GameObject.
 */
using UnityEngine;

public class pcInteractable_Action_EnableGameObject : pcInteractable_Action_Base
{
	public GameObject[] _Objects;
	public bool _DisableObjectsOnAwake = true;

	//-----------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		if ( _DisableObjectsOnAwake )
		{
			ToggleObjects( false );
		}
	}

	//-----------------------------------------------------------------------------
	private void ToggleObjects( bool inEnable )
	{
		for ( int i = 0; i < _Objects.Length; ++i )
		{
			// Empty slots in the array are skipped.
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
		ToggleObjects( true );
	}
}
