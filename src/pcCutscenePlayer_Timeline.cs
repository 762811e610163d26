/*
 * Wraps a PlayableDirector timeline as a cutscene. PlayerStart sets the manager's skip prompt or
 * hides the controls, then plays the director. Update keeps the cutscene's playing state in step
 * with the director on every frame. A skip input held for more than one second stops the director
 * and ends the cutscene, but only when _CanBeSkipped is set. PlayerEnd activates the listed
 * objects and deactivates the director's GameObject.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.EventSystems;
using Rewired;

public class pcCutscenePlayer_Timeline : pcCutscenePlayer_Base
{
	public PlayableDirector _PlayableDirector;

	public bool _CanBeSkipped;

	public GameObject[] _ObjectsToEnableAfterTimeline;

	protected float _SkipButtonStartTime = -1f;

	public void Start()
	{
		if (_PlayableDirector == null)
		{
			_PlayableDirector = GetComponent<PlayableDirector>();
			if (_PlayableDirector == null)
			{
				Debug.LogError("No PlayableDirector found on pcCutscene_Timeline");
			}
		}
	}

	public void Update()
	{
		// This also starts the cutscene when the director was started from elsewhere.
		if (!myCutscene.IsPlaying && _PlayableDirector.state == PlayState.Playing)
		{
			myCutscene.CutsceneStart();
		}
		// Ends the cutscene as soon as the director stops playing, for example when the timeline
		// runs out.
		if (myCutscene.IsPlaying && _PlayableDirector.state != PlayState.Playing)
		{
			myCutscene.CutsceneEnd();
		}


		if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown(SkipButton))
		{
			if (_SkipButtonStartTime <= 0f)
			{
				_SkipButtonStartTime = Time.time;
			}
		}
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(SkipButton))
		{
			_SkipButtonStartTime = -1f;
		}
		// _CanBeSkipped is checked only here, so the hold timer still runs for cutscenes that
		// cannot be skipped.
		if (_SkipButtonStartTime > 0f && Time.time - _SkipButtonStartTime > 1f && _CanBeSkipped)
		{
			_SkipButtonStartTime = -1f;
			_PlayableDirector.Stop();
			myCutscene.CutsceneEnd();
		}
	}

	public override void PlayerStart(pcCutscene inCS)
	{
		base.PlayerStart(inCS);

		if (_CanBeSkipped)
		{
			// Tells the cutscene manager whether to show a skip prompt or hide the cutscene controls.
			pcCutsceneManager.Instance.OnMakeTimelineCutsceneSkippable(true);
		}
		else
		{
			pcCutsceneManager.Instance.OnMakeControlsHidden();
		}

		_PlayableDirector.Play();

		_SkipButtonStartTime = -1;
	}

	public override void PlayerEnd()
	{
		for(int i = 0; i < _ObjectsToEnableAfterTimeline.Length; i++)
		{
			_ObjectsToEnableAfterTimeline[i].SetActive(true);
		}

		// If the director was found on this GameObject by the Start fallback, this deactivates
		// this component as well.
		_PlayableDirector.gameObject.SetActive(false);
	}

}
