/*
 * In Awake, activates the GameObject assigned to the current platform's slot and deactivates the
 * objects in non-matching slots. Empty slots are skipped. If the current platform matches no slot,
 * every assigned object is deactivated. _WasAllowed handles an object placed in several slots:
 * once a matching slot activates it, no later slot can turn it off.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPlatformSpecificMultiSelector : MonoBehaviour
{
	public	bool		_Enable = true;
	
	[Header( "Allow this object on:" )]
	public	GameObject		_PC_Windows;
	public	GameObject		_PC_MAC;
	public	GameObject		_PC_Linux;
	public	GameObject		_WebGL;
	public	GameObject		_NintendoSwitch;
	public	GameObject		_XboxOne;
	public	GameObject		_PS4;
	public	GameObject		_Android;
	public	GameObject		_ApplePhone;

	/// <summary>
	/// Holds the objects that have been activated for the current platform, so later Check calls
	/// leave them alone.
	/// </summary>
	protected	List< GameObject >		_WasAllowed = new List< GameObject >();
	
	void	Awake()
	{
		if( !_Enable )
			return;
		
		pcEngineObject.EPlatform	kPlatform = pcEngineObject.GetPlatform();
			
		Check( _PC_Windows, kPlatform == pcEngineObject.EPlatform.PC_Win );
		Check( _PC_MAC, kPlatform == pcEngineObject.EPlatform.PC_Mac );
		Check( _PC_Linux, kPlatform == pcEngineObject.EPlatform.PC_Linux );
		Check( _WebGL, kPlatform == pcEngineObject.EPlatform.WebGL );
		Check( _NintendoSwitch, kPlatform == pcEngineObject.EPlatform.NintendoSwitch );
		// The newer consoles have no slot of their own and show their predecessor's object.
		Check( _XboxOne, kPlatform == pcEngineObject.EPlatform.XboxOne || kPlatform == pcEngineObject.EPlatform.XboxSeries );
		Check( _PS4, kPlatform == pcEngineObject.EPlatform.PS4 || kPlatform == pcEngineObject.EPlatform.PS5 );
		Check( _Android, kPlatform == pcEngineObject.EPlatform.Android );
		Check( _ApplePhone, kPlatform == pcEngineObject.EPlatform.ApplePhone );
	}
	
	/// <summary>
	/// Activates or deactivates inGO unless it is null or already allowed. Example: one object in
	/// both _PC_Windows and _PC_MAC, running on Mac. The Windows check deactivates it, then the Mac
	/// check activates it and records it. On Windows, the Windows check records it first and the
	/// Mac check is skipped.
	/// </summary>
	protected	void	Check( GameObject inGO, bool inIsAllowed )
	{
		if( inGO == null )
			return;

		if( _WasAllowed.Contains( inGO ) )
			return;
		
		if( inIsAllowed )
		{
			inGO.SetActive( true );
			_WasAllowed.Add( inGO );
		}
		else
		{
			inGO.SetActive( false );
		}
	}
}
