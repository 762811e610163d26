/*
 * Shows content only for the matching control scheme, which is read from the "GAME.SimpleControls"
 * config bool. By default, Start deactivates the object once if the scheme does not match. With
 * _RealtimeUpdateForUI set, Start instead collects the child UI Graphics, and Update toggles their
 * enabled flags whenever the setting changes, leaving the object itself active.
 */
using UnityEngine;

public class CControlModeSpecificObject : MonoBehaviour
{
	public	EType		_ShowFor;
	public	bool		_RealtimeUpdateForUI;

	UnityEngine.UI.Graphic[]	_Graphics;
	bool	_LastWasSimple;
	bool	_GraphicsApplied;

	[System.Serializable]
	public	enum EType
	{
		TwinStick,
		Simple,
	}

	void	Start()
	{
		if( _RealtimeUpdateForUI )
		{
			_Graphics = GetComponentsInChildren< UnityEngine.UI.Graphic >();
			return;
		}

		bool	isSimpleSetup = pcConfig.Instance.GetBool( "GAME.SimpleControls", false );

		if( ( _ShowFor == EType.Simple && !isSimpleSetup ) || ( _ShowFor == EType.TwinStick && isSimpleSetup ) )
		{
			gameObject.SetActive( false );
		}
	}
	
	void	Update()
	{
		if( _RealtimeUpdateForUI )
		{
			// Passing _LastWasSimple as the default means a missing key keeps the last known value
			// instead of forcing a change.
			bool	isSimpleSetup = pcConfig.Instance.GetBool( "GAME.SimpleControls", _LastWasSimple );

			// Graphics are set on the first frame and then only touched when the setting changes.
			if( !_GraphicsApplied || isSimpleSetup != _LastWasSimple )
			{
				_GraphicsApplied = true;
				_LastWasSimple = isSimpleSetup;
				
				bool	isShow = ( _ShowFor == EType.Simple && isSimpleSetup ) || ( _ShowFor == EType.TwinStick && !isSimpleSetup );
				
				for( int i = 0; i < _Graphics.Length; i ++ )
					_Graphics[ i ].enabled = isShow;
			}
		}
	}
	
	

}
