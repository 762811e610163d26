using UnityEngine;



/// <summary>
/// 
/// Call Method
/// 
/// Calls the designated function on every behavior in the designated GameObject
/// 
/// </summary>
public class pcCutscene_Callback_CallMethod : pcCutscene_Callback_Base {

	public GameObject 		_GameObject;
	public string 			_MethodName;

	protected override void Callback()
	{
		// Reaches every component on the object and its children; a missing receiver logs an
		// error, and a null object throws.
		_GameObject.BroadcastMessage( _MethodName );
	}

}
