using UnityEngine;



/// <summary>
/// 
/// Call a given method with a given bool parameter
/// 
/// </summary>
public class pcCutscene_Callback_CallMethodBool : pcCutscene_Callback_Base {

	[Header("Target")]
	public GameObject 		_TargetObject;
	public string 			_MethodName;
	public bool				_BooleanParameter = true;


	protected override void Callback()
	{
		// Broadcasts to the object and all its children, passing the bool as the single argument.
		_TargetObject.BroadcastMessage( _MethodName, _BooleanParameter );
	}

}
