/*
 * Deactivates the object in Awake when pcEngineObject.sIsSandboxMode does not match _ShowIn. The
 * execution order of -500 runs this before default-order scripts.
 */
using UnityEngine;


[DefaultExecutionOrder( -500 )]     //  Cos the pcEngineObject of some scenes have this prio
public class CSandboxModeSpecificObject : MonoBehaviour
{
	public	EType		_ShowIn;
	
	[System.Serializable]
	public	enum EType
	{
		SandboxMode,
		NotSandboxMode,
	}

	private void	Awake()
	{
		if( ( _ShowIn == EType.SandboxMode && !pcEngineObject.sIsSandboxMode ) || ( _ShowIn == EType.NotSandboxMode && pcEngineObject.sIsSandboxMode ) )
		{
			gameObject.SetActive( false );
			return;
		}
	}
}
