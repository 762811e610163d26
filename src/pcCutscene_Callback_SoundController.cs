using UnityEngine;



/// <summary>
/// 
/// Play with or send messages to a SoundController
/// 
/// </summary>
public class pcCutscene_Callback_SoundController : pcCutscene_Callback_Base {

	public enum ESoundAction
	{
		/// <summary>
		/// Each action maps to exactly one controller call; a value outside these four does
		/// nothing.
		/// </summary>
		PlayAndFadeInFromZero,		//Begin from nothing
		Play,						//Attack
		FadeOut,					//Release
		Stop,						//Off
	}


	public pcAudioSourceController		_Controller;
	public ESoundAction					_Action;

	protected override void Callback()
	{
		switch (_Action)
		{
			case ESoundAction.PlayAndFadeInFromZero:
				_Controller.PlayAndFadeInFromZero();
				break;
			case ESoundAction.Play:
				_Controller.Play();
				break;
			case ESoundAction.FadeOut:
				_Controller.FadeOut();
				break;
			case ESoundAction.Stop:
				_Controller.Stop();
				break;
		}
	}

}
