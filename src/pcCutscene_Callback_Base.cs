using UnityEngine;


/// <summary>
/// 
/// Base class of all callbacks that fire from pcCutscene hooks. This makes sure the Fire() message only gets called if the cutscene went according to the condition
/// 
/// </summary>
public class pcCutscene_Callback_Base : MonoBehaviour {

	[Header("Condition")]
	public bool 			_OnCutsceneStart;
	public bool				_OnCutsceneEnd = true;


	//If we happen to be an on-start callback, fire
	public void MsgCutsceneStart()
	{
		// Both flags may be set; the callback then fires once at start and once at end of the same
		// cutscene.
		if (_OnCutsceneStart)
		{
			FireCallback();
		}
	}

	//If we happen to be an on-end callback, fire
	public void MsgCutsceneEnd()
	{
		if (_OnCutsceneEnd)
		{
			FireCallback();
		}
	}

	[ContextMenu("Fire Callback")]
	void FireCallback()
	{
		Callback();
	}


	/// <summary>
	/// Empty by default, so a subclass that does not override this fires as a no-op under either
	/// condition.
	/// </summary>
	protected virtual void Callback() {}


}
