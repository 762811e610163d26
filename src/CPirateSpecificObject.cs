using UnityEngine;


[DefaultExecutionOrder( -500 )]     //  Cos the pcEngineObject of some scenes have this prio
public class CPirateSpecificObject : MonoBehaviour
{
	public	EType		_ShowIn;
	
	[System.Serializable]
	public	enum EType
	{
		NotPirate,
		Pirate,
	}

	/// <summary>
	/// Evaluated once at Awake; the object is only ever hidden, never shown.
	/// </summary>
	private void	Awake()
	{
		if( ( _ShowIn == EType.Pirate && !pcEngineObject.IsPirated() ) || ( _ShowIn == EType.NotPirate && pcEngineObject.IsPirated() ) )
		{
			gameObject.SetActive( false );
			return;
		}
	}
}
