using Febucci.UI;
using UnityEngine;
using UnityEngine.Playables;


/*
 * Pauses the timeline while the typewriter is showing text and resumes it after a delay once the text is shown
 */
public class CTimeline_PauseUntilTextAnimatorFinished : MonoBehaviour
{
	[Header("Auto-Find if not set")]
	public PlayableDirector _PlayableDirector;
	public TextAnimatorPlayer _myPlayer;
	public float _ResumeDelay = 1.0f;

	void Awake()
	{
		if (_PlayableDirector == null)
		{
			_PlayableDirector = this.GetComponentInParent<PlayableDirector>();
		}

		if (_myPlayer == null)
		{
			_myPlayer = this.GetComponent<TextAnimatorPlayer>();
		}

		_myPlayer.onTypewriterStart.AddListener(this.OnTypewriterStart);
		_myPlayer.onTextShowed.AddListener(this.OnTextShowed);
	}

	/// <summary>
	/// Each new typewriter run pauses the timeline.
	/// </summary>
	private void OnTypewriterStart()
	{
		this._PlayableDirector.Pause();
	}

	private void OnTextShowed()
	{
		// Waits _ResumeDelay seconds before resuming, giving time to read.
		Invoke(nameof(ResumeTimeline), _ResumeDelay);
	}

	void ResumeTimeline()
	{
		_PlayableDirector.Resume();
	}
}
