/*
 * Drives a text-only cutscene through one speaker. PlayerStart loads the line list, prepares the
 * speaker and main camera, raises the virtual camera's priority, and schedules DoDelayedStart
 * after _StartDelay seconds. The speaker reports each fully shown line through OnTextShowed, which
 * sets _WaitingForInput. Update turns the proceed input into either AdvanceLine or
 * ShowCurrentLineFully. AdvanceLine walks _CurrentLine through _Lines and ends the cutscene once
 * it passes the last entry, while a skip input held over one second ends it early; PlayerEnd
 * unhooks the listener and drops the camera priority.
 */
using Cinemachine;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;


public class pcCutscenePlayer_SingleSpeaker : pcCutscenePlayer_Base
{
	[Header("Settings")]
	public pcCutsceneSpeaker_Base	_Speaker;
	public CinemachineVirtualCamera	_VirtualCamera;
	public bool						_UseCustomFocusPoint;
	public GameObject				_CustomFocusPoint;
	public float					_StartDelay;

	[Header ("Content")]
	protected List<string> _Lines = new List<string> ();
	public List<string> _PlaceholderLines = new List<string>();
	public float _CameraFocalLength = 10.0f;

	[Header("Callbacks")]
	public CLineStartedEvent		_OnLineStartedEvent = new CLineStartedEvent();

	protected bool	_WaitingForInput;

	/// <summary>
	/// -1 means nothing shown yet; AdvanceLine increments before indexing, so its first call shows
	/// index 0.
	/// </summary>
	protected int	_CurrentLine = -1;
	/// <summary>
	/// Time.time at which the skip input went down, or -1 while it is not held; any value &lt;= 0
	/// counts as idle.
	/// </summary>
	protected float _SkipButtonStartTime = -1f;
	
	// Main Camera
	protected Camera _MainCam;
	protected PC.ICameraController _MainCamController;
	protected float _MainCamDefaultDofFocalLength;
	protected float _MainCamDefaultDofDistance;

	// Stage timers
	protected float _LineTime;

	//*****************************************************************************************************************
	// Code
	public void Start() {
		// Falls back to a virtual camera on a child object when none is assigned in the inspector.
		if (_VirtualCamera == null) {
			_VirtualCamera = GetComponentInChildren<CinemachineVirtualCamera>();
		}
	}

	public override void PlayerStart(pcCutscene inCS) {
		base.PlayerStart( inCS );

		// If a key is set but no library instance exists, _Lines keeps its previous contents,
		// which on a first play is the empty list, so the first AdvanceLine ends the cutscene at
		// once.
		if(!string.IsNullOrEmpty(myCutscene._CutsceneLinesID))
		{
			if (pcCutsceneLinesLibrary.Instance) {
				_Lines = pcCutsceneLinesLibrary.Instance.GetLines(myCutscene._CutsceneLinesID);
			}
			else
			{
				Debug.LogError("pcCutscene [" + K.Unity.GetHierarchicalName(gameObject) + " trying to load from library with key [" + myCutscene._CutsceneLinesID + "], but lines library instance doesn't exist");
			}
		}
		else
		{
			Debug.LogError("pcCutscene [" + K.Unity.GetHierarchicalName(gameObject) + " has NO LinesLibraryKey!");
			_Lines = _PlaceholderLines;
		}

		_Speaker.ClearLine();
		
		// set portrait from character asset
		_Speaker.SetPortrait(myCutscene._Character ? myCutscene._Character._Portrait : null);

		// Removed again in PlayerEnd, so each play adds exactly one listener.
		_Speaker._OnLineFinishedShowing.AddListener(OnTextShowed);
		_Speaker.FadeIn();

		_CurrentLine = -1;

		// Get main cam
		_MainCam = Camera.main;
		_MainCamController = _MainCam.GetComponent<PC.ICameraController>();


		if (_MainCamController != null && _MainCamController.GetDOF() != null)
		{
			_MainCamDefaultDofDistance = _MainCamController.GetDOF().focusDistance.value;
			_MainCamDefaultDofFocalLength = _MainCamController.GetDOF().focalLength.value;
		}

		_SkipButtonStartTime = -1f;

		if (myCutscene._Character && myCutscene._Character._StartSFX != null) {
			myCutscene._Character._StartSFX.Play();
		}

		if (_VirtualCamera) {
			_VirtualCamera.Priority = 1001;
		}

		// Invoke calls the method by name after _StartDelay seconds, so the first line only
		// appears after the delay and the string must match DoDelayedStart.
		Invoke("DoDelayedStart", _StartDelay);
	}

	private void DoDelayedStart()
	{
		AdvanceLine();
	}

	protected void OnTextShowed(pcCutsceneSpeaker_Base inSpeaker)
	{
		_WaitingForInput = true;
	}

	public override void PlayerEnd() {
		if (_Speaker) {
			_Speaker._OnLineFinishedShowing.RemoveListener(OnTextShowed);
			_Speaker.FadeOut();
		}

		if (_VirtualCamera) {
			_VirtualCamera.Priority = 0;
		}
	}
	
	public void Update() {
		if (myCutscene == null || !myCutscene.IsPlaying) return;

		// update timer
		_LineTime += Time.deltaTime;

		// set DOF
		float focalDistance = 0;
		// Without an active custom focus point, the focus distance written below is 0 on every
		// frame.
		if (_UseCustomFocusPoint && _CustomFocusPoint)
		{
			focalDistance = (_CustomFocusPoint.transform.position - _MainCam.transform.position).magnitude;
		}

		if (_MainCamController != null && _MainCamController.GetDOF() != null)
		{
			_MainCamController.GetDOF().focusDistance.value = focalDistance;
			_MainCamController.GetDOF().focalLength.value = _CameraFocalLength;
		}

		// Skip is a hold: pressing starts the timer only if it is not already running, and
		// releasing resets it. With mouse control enabled, the right button acts as skip and the
		// left button as proceed.
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown(SkipButton) || 
			(pcCutsceneManager.Instance._ControlWithMouseClicks && Input.GetMouseButtonDown(1)))
		{
			if (_SkipButtonStartTime <= 0f) {
				_SkipButtonStartTime = Time.time;
			}
		}
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(SkipButton) || 
			(pcCutsceneManager.Instance._ControlWithMouseClicks && Input.GetMouseButtonUp(1)))
		{
			_SkipButtonStartTime = -1f;
		}
		// Proceed acts on release: first it completes a line that is still revealing, then once
		// the speaker has reported the line shown, it moves to the next one.
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(ProceedButton) || 
			(pcCutsceneManager.Instance._ControlWithMouseClicks && Input.GetMouseButtonUp(0)))
		{
			if (_WaitingForInput) {
				AdvanceLine();
			} else {
				_Speaker.ShowCurrentLineFully ();
			}
		}
		// Example: skip pressed at Time.time 10.0 fires on the first frame where Time.time exceeds
		// 11.0, provided it was not released in between.
		if (_SkipButtonStartTime > 0f && Time.time - _SkipButtonStartTime > 1f) {
			Debug.Log ("Cutscene skipping");
			_SkipButtonStartTime = -1f;
			_Speaker.FadeOut ();
			myCutscene.CutsceneEnd ();

			if (_VirtualCamera != null) {
				_VirtualCamera.Priority = 0;
			}
		}
	}

	/// <summary>
	/// Past the last line the index still moves on, so on the final call _OnLineStartedEvent
	/// receives _Lines.Count rather than a valid index.
	/// </summary>
	protected void AdvanceLine() {
		_CurrentLine++;
		_WaitingForInput = false;
		_LineTime = 0f;

		if (_CurrentLine < _Lines.Count) {
			string nextLine = _Lines [_CurrentLine];

			// play voice over sound?
			if (_CurrentLine > 0 && myCutscene._Character != null && myCutscene._Character._SayLineSFX != null) {
				myCutscene._Character._SayLineSFX.Play ();
			}

			_Speaker.SayLine (nextLine);
		} else {
			// End of cutscene!
			_Speaker.FadeOut();

			myCutscene.CutsceneEnd();
		}

		if (_OnLineStartedEvent != null) {
			_OnLineStartedEvent.Invoke (_CurrentLine);
		}
	}

	[ContextMenu ("Log Placeholder Lines")]
	public void LogPlaceholderLines()
	{
		string logString = myCutscene._CutsceneLinesID + "\n\n";
		foreach (string line in _PlaceholderLines) {
			logString += line + "\n";
		}

		Debug.Log (logString);
	}

	#region -------------------- INTERNAL --------------------

	[System.Serializable] public class CLineStartedEvent : UnityEvent<int> { }

	#endregion ----------------- INTERNAL --------------------
}
