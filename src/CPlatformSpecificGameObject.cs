/*
 * In Awake, compares pcEngineObject.GetPlatform() against per-platform allow flags. If the current
 * platform's flag is cleared, the object is destroyed at once or deactivated, depending on
 * _DestroySelf. Platforms with no flag here are never blocked, and with _Enable off nothing is
 * checked. Execution order -950 runs this ahead of default-order scripts.
 */
using UnityEngine;

[DefaultExecutionOrder( -950 )]
public class CPlatformSpecificGameObject : MonoBehaviour
{
	public	bool		_Enable = true;
	
	[Header("If true, destroy self, otherwise just disabled")]
	public	bool		_DestroySelf;

	[Header( "Allow this object on:" )]
	public	bool		_PC_Windows = true;
	public	bool		_PC_MAC = true;
	public	bool		_PC_Linux = true;
	public	bool		_WebGL = true;
	public	bool		_NintendoSwitch = true;
	public	bool		_XboxOne = true;
	public	bool		_PS4 = true;
	public	bool		_PS5 = true;

	void	Awake()
	{
		if( !_Enable )
			return;

		// At most one check below can match, because each compares against a different platform
		// value. The first match returns.
		pcEngineObject.EPlatform	kPlatform = pcEngineObject.GetPlatform();
			
		if( !_PC_Windows && ( kPlatform == pcEngineObject.EPlatform.PC_Win ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_PC_MAC && ( kPlatform == pcEngineObject.EPlatform.PC_Mac ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_PC_Linux && ( kPlatform == pcEngineObject.EPlatform.PC_Linux ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_WebGL && ( kPlatform == pcEngineObject.EPlatform.WebGL ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_NintendoSwitch && ( kPlatform == pcEngineObject.EPlatform.NintendoSwitch ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_XboxOne && ( kPlatform == pcEngineObject.EPlatform.XboxOne ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_PS4 && ( kPlatform == pcEngineObject.EPlatform.PS4 ) )
		{
			DoNotAllowMe();
			return;
		}
		
		if( !_PS5 && ( kPlatform == pcEngineObject.EPlatform.PS5 ) )
		{
			DoNotAllowMe();
			return;
		}
	}
	
	protected	void	DoNotAllowMe()
	{
		if( _DestroySelf )
		{
			// DestroyImmediate removes the object during this Awake instead of at the end of the
			// frame.
			DestroyImmediate( gameObject );
		}
		else
		{
			gameObject.SetActive( false );
		}
	}
}
