using UnityEngine;


/// <summary>
/// Runs early so the object is hidden before most other Awake calls see it.
/// </summary>
[DefaultExecutionOrder( -940 )]		//	Ideally would like this to run under pcEngineObject for the logging to work correctly.
public class CDemoSpecificObject : MonoBehaviour
{
	public	EShowWhen		_ShowIn;
	public	bool			_Destroy;

	[System.Serializable]
	public	enum EShowWhen
	{
		Demo,
		NotDemo,
	}

	private void	Awake()
	{
		bool	isDemoBuild = pcEngineObject.IsDemoBuild;
		if( ( ( _ShowIn == EShowWhen.Demo ) && !isDemoBuild ) || ( ( _ShowIn == EShowWhen.NotDemo ) && isDemoBuild ) )
		{
			gameObject.SetActive( false );
			if( _Destroy )
			{
				// Detached first so destroying it does not affect any parent during its Awake.
				gameObject.transform.SetParent( null );
				DestroyImmediate( gameObject );
			}
		}
	}
}
