/*
 * At Start, decides between joystick and keyboard/mouse from the default Rewired player's last
 * active controller, and deactivates the object when that does not match _ShowFor.
 */
using UnityEngine;
using Rewired;


public class CJoystickSpecificObject : MonoBehaviour
{
	public	EType		_ShowFor;

	[System.Serializable]
	public	enum EType
	{
		Joystick,
		NotJoystick,
	}

	private void	Start()
	{
		// With no controller information the device counts as not a joystick, so Joystick objects
		// hide and NotJoystick objects stay.
		bool	isJoystickActive = false;
		if( ( pcEngineObject.DefaultRewiredPlayer.controllers != null ) &&
			( pcEngineObject.DefaultRewiredPlayer.controllers.GetLastActiveController() != null ) )
		{
			var	controller = pcEngineObject.DefaultRewiredPlayer.controllers.GetLastActiveController();
			if( controller != null )
			{
				string	hardwareName = controller.hardwareName.ToLower();
				// Any hardware name containing "keyboard" or "mouse", ignoring case, counts as
				// non-joystick; every other name counts as a joystick.
				if( hardwareName.IndexOf( "keyboard", System.StringComparison.CurrentCultureIgnoreCase ) >= 0 || hardwareName.IndexOf( "mouse", System.StringComparison.CurrentCultureIgnoreCase ) >= 0 )
				{
					isJoystickActive = false;
				}
				else
				{
					isJoystickActive = true;
				}
			}
		}


		if( ( _ShowFor == EType.Joystick && !isJoystickActive )
			|| ( _ShowFor == EType.NotJoystick && isJoystickActive ) )
		{
			gameObject.SetActive( false );
		}
	}
}
