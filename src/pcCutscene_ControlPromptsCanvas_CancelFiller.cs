using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 
/// In the cutscene UI, the 'cancel' (skip) control prompt will have a filler attached to it. This operates that filler image graphic
/// 
/// </summary>
public class pcCutscene_ControlPromptsCanvas_CancelFiller : MonoBehaviour {

	public float			_FillTime = 1f;
	public Graphic			_FillerGraphic;
	public string			_CancelButton = "Cancel";

	/// <summary>
	/// A value of -1 or below zero means no skip hold is in progress.
	/// </summary>
	float					_SkipButtonStartTime = -1f;


	void Start() 
	{
		_FillerGraphic.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		// Re-enabling resets the hold, so a press held through a disable does not resume with a
		// stale start time.
		_SkipButtonStartTime = -1;
		_FillerGraphic.gameObject.SetActive(false);
	}
	

	void Update() 
	{
		//Start timer on cancel button press
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown(_CancelButton) && _SkipButtonStartTime <= 0)
		{
			_SkipButtonStartTime = Time.time;
		}

		//Stop/disable timer on cancel button release
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_CancelButton))
		{
			_SkipButtonStartTime = -1;
		}


		//If this isn't started, kill visibility of the filler
		if (_SkipButtonStartTime <= 0)
		{
			_FillerGraphic.gameObject.SetActive(false);
		}
		//Else, we have a timer going, and we need to animate the filler
		else
		{
			//Make visible
			_FillerGraphic.gameObject.SetActive(true);

			//Animate
			var anchorMax = _FillerGraphic.rectTransform.anchorMax;
			// The fill grows linearly to full over _FillTime seconds; e.g. 0.5 s held with
			// _FillTime 1 gives a half-filled bar.
			anchorMax.x = Mathf.Clamp01( (Time.time - _SkipButtonStartTime) / _FillTime );
			_FillerGraphic.rectTransform.anchorMax = anchorMax;
		}
	}

}
