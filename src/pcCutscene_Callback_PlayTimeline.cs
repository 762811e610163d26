/*
 * On its condition, starts the timeline player's cutscene after _Delay seconds, and fades out the
 * optional music player at once rather than after the delay.
 */
using UnityEngine;



/// <summary>
/// 
/// When ending a cutscene, start a timeline-powered cutscene
/// 
/// </summary>
public class pcCutscene_Callback_PlayTimeline : pcCutscene_Callback_Base {

	[Header("Target")]
	public pcCutscenePlayer_Timeline	_CutsceneTimeline;
	public float						_Delay = 0.1f;

	[Header("Optional Music Player To Stop")]
	public pcMusicPlayer				_MusicPlayer;

	protected override void Callback()
	{
		Invoke("PlayCutscene", _Delay);
		
		if (_MusicPlayer != null)
			_MusicPlayer.FadeOutAndStop();
	}
	void PlayCutscene()
	{
		// Starts through myCutscene, so the timeline player needs a pcCutscene found or passed to
		// it.
		_CutsceneTimeline.myCutscene.CutsceneStart();
	}

}
