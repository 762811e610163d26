using UnityEngine;



/// <summary>
/// 
/// Disable a pcCutsceneTrigger_PlayerAndRequiredItem object (as the result of being used
/// 
/// </summary>
public class pcCutscene_Callback_DisableTriggerItem : pcCutscene_Callback_Base {

	[Header("Target")]
	public pcCutsceneTrigger_PlayerAndRequiredItem _CutsceneTrigger;

	protected override void Callback()
	{
		// No null check: an unset trigger throws when the callback fires.
		_CutsceneTrigger.DisableTheObject();
	}

}
