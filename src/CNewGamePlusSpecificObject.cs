/*
 * Deactivates the object in Awake when pcEngineObject.IsNewGamePlus does not match _ShowIn. The
 * execution order of -500 runs this before default-order scripts.
 */
using UnityEngine;


[DefaultExecutionOrder( -500 )]     //  Cos the pcEngineObject of some scenes have this prio
public class CNewGamePlusSpecificObject : MonoBehaviour
{
	public	EType		_ShowIn;
	
	[System.Serializable]
	public	enum EType
	{
		NewGamePlus,
		NotNewGamePlus,
	}

	private void	Awake()
	{
		if( ( _ShowIn == EType.NewGamePlus && !pcEngineObject.IsNewGamePlus ) || ( _ShowIn == EType.NotNewGamePlus && pcEngineObject.IsNewGamePlus ) )
		{
			gameObject.SetActive( false );
			return;
		}
	}
}
