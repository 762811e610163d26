/*
 * Defines the speaker methods the cutscene players call, each an empty virtual for subclasses to
 * fill. _OnLineFinishedShowing is the event players listen to so they know when a line is fully
 * shown.
 */
using UnityEngine;
using UnityEngine.Events;

public class pcCutsceneSpeaker_Base : MonoBehaviour
{
	[HideInInspector]
	public CEvent _OnLineFinishedShowing = new CEvent();

	#region -------------------- INTERNAL --------------------
	[System.Serializable] public class CEvent : UnityEvent<pcCutsceneSpeaker_Base>{}
	#endregion ----------------- INTERNAL --------------------

	virtual public void SayLine(string inText){}
	virtual public void ShowCurrentLineFully(){}
	virtual public void ClearLine(){}
	virtual public void FadeIn(){}
	virtual public void FadeOut(){}
	virtual public void HideInstantly(){}
	virtual public void SetPortrait(Sprite inSprite){}
}
