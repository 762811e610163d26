using UnityEngine;


/// <summary>
/// 
/// Use a callback to kick off a cutscene
/// 
/// </summary>
public class pcCutscene_Callback_PlayCutscene : pcCutscene_Callback_Base {

	[Header("Target")]
	public pcCutscene		_CutScene;
	public float			_Delay = 0.1f;

	protected override void Callback()
	{
		// Zero or a negative delay plays in this frame; otherwise the start is deferred through
		// Invoke by method name.
		if (_Delay <= 0)
		{
			PlayCutscene();
		}
		else
		{
			Invoke("PlayCutscene", _Delay);
		}
	}
	void PlayCutscene()
	{
		// If another cutscene is still active, CutsceneStart logs an error and does nothing.
		_CutScene.CutsceneStart();
	}

}
