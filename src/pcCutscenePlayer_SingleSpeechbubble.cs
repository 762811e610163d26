/*
 * Plays a cutscene in a speech bubble in three stages tracked by _Stage. ZoomIn brings the view to
 * the cutscene shot, DoingLines steps through the text, and ZoomOut returns the view and then ends
 * the cutscene. Start resolves the lines key, applying any platform override, and detects whether
 * the main camera is driven by Cinemachine, building a virtual camera from _ZoomInCam if needed.
 * PlayerStart freezes the main camera controller, records its pose and DOF, and enters ZoomIn;
 * Update moves between stages by comparing _StageTime with _CamZoomDuration. PlayerEnd hides the
 * bubble, restores the controller and DOF, and drops the virtual camera priority.
 */
using Cinemachine;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;


public class pcCutscenePlayer_SingleSpeechbubble : pcCutscenePlayer_Base
{
	[Header("Settings")]
	public pcCutsceneSpeaker_SpeechBubble _SpeechBubble;
	public Camera							_ZoomInCam;
	public CinemachineVirtualCamera			_VirtualCamera;
	public bool								_UseCustomFocusPoint;
	public GameObject						_CustomFocusPoint;

	[Header ("Content")]
	public string _LinesLibraryKey = "";
	protected List<string>	_Lines = new List<string> ();
	protected string		_LocalizationGroup = "Cutscene";
	public List<string> _PlaceholderLines = new List<string>();
	public float _CamZoomDuration = 1.0f;
	public float _CameraFocalLength = 10.0f;

	[Header("Callbacks")]
	public CLineStartedEvent		_OnLineStartedEvent = new CLineStartedEvent();

	protected bool	_WaitingForInput;
	/// <summary>
	/// Optional, taken from this GameObject in Awake; bounced on every AdvanceLine call.
	/// </summary>
	protected pcCutscene_MakeCharacterBounce _Bouncer;

	protected int	_CurrentLine = -1;
    protected float _SkipButtonStartTime = -1f;
	
	// Main Camera
	protected Camera _MainCam;
	protected PC.ICameraController _MainCamController;
	/// <summary>
	/// Pose captured in PlayerStart; the start point of the ZoomIn lerp and the end point of the
	/// ZoomOut lerp.
	/// </summary>
	protected Vector3 _MainCamStartPos;
	protected Vector3 _MainCamStartRot;
	protected float _MainCamDefaultDofFocalLength;
	protected float _MainCamDefaultDofDistance;

	// Stage timers
	protected EStage _Stage;
	/// <summary>
	/// Reset to 0 on each stage change, so it measures time spent in the current stage only.
	/// </summary>
	protected float _StageTime;
	protected float _LineTime;
	/// <summary>
	/// True when the main camera had a CinemachineBrain at Start; the stages then only wait out
	/// _CamZoomDuration and leave the blend to Cinemachine.
	/// </summary>
	private bool _IsCinemachine;

	//*****************************************************************************************************************
	// Code
	protected void Awake() {
		if (_ZoomInCam) {
			// Deactivated so it only serves as a pose target for the lerp and never renders
			// itself.
			_ZoomInCam.gameObject.SetActive (false);
		}

		_Bouncer = GetComponent<pcCutscene_MakeCharacterBounce> ();
	}

	public void Start() {

		// A non-empty platform override key replaces the inspector key before any lines are
		// loaded.
		pcCutscene_PlatformSpecificLibraryKeyOverrides overrides = GetComponent<pcCutscene_PlatformSpecificLibraryKeyOverrides>();
		if (overrides) {
			string overrideKey = overrides.GetOverrideKey();
			if (!string.IsNullOrEmpty(overrideKey)) {
				Debug.Log("Cutscene [" + _LinesLibraryKey + "] replaced with console override [" + overrideKey + "]");
				_LinesLibraryKey = overrideKey;
			}
		}

		if (!string.IsNullOrEmpty (_LinesLibraryKey)) {

			if (pcCutsceneLinesLibrary.Instance) {
				_Lines = pcCutsceneLinesLibrary.Instance.GetLines(_LinesLibraryKey);
				_LocalizationGroup = _LinesLibraryKey; // localize with the lines library key
			} else {
				Debug.LogError("pcCutscene [" + K.Unity.GetHierarchicalName(gameObject) + " trying to load from library with key [" + _LinesLibraryKey + "], but lines library instance doesn't exist");
			}

		} else {
			Debug.LogError ("pcCutscene [" + K.Unity.GetHierarchicalName (gameObject) + " has NO LinesLibraryKey!");
			_Lines = _PlaceholderLines;
		}


		// A missing Camera.main at Start counts as not Cinemachine, so the manual lerp path is
		// used.
		_IsCinemachine = Camera.main ? Camera.main.GetComponent<CinemachineBrain>() != null : false;

		if (_VirtualCamera == null) {
			_VirtualCamera = GetComponentInChildren<CinemachineVirtualCamera>();
		}

		// attempt to create virtual cam from old camera
		if (_IsCinemachine && _VirtualCamera == null && _ZoomInCam != null) {
			GameObject vGo = new GameObject ("Camera (Virtual)");
			vGo.transform.SetParent (transform);
			vGo.transform.SetPositionAndRotation (_ZoomInCam.transform.position, _ZoomInCam.transform.rotation);

			_VirtualCamera = vGo.AddComponent<CinemachineVirtualCamera> ();
			_VirtualCamera.Priority = 0;
			_VirtualCamera.m_Lens.FieldOfView = _ZoomInCam.fieldOfView;
		}
	}

	public override void PlayerStart(pcCutscene inCS) {
		base.PlayerStart( inCS );

		_SpeechBubble.ClearLine();
		_SpeechBubble._OnLineFinishedShowing.AddListener(OnTextShowed);
		// Ties the bubble fade to the zoom duration, so the bubble fades in over the same span as
		// the camera move.
		_SpeechBubble._FadeTime = _CamZoomDuration;
		_SpeechBubble.FadeIn();

		_CurrentLine = -1;

		_Stage = EStage.ZoomIn;

		// Get main cam
		_MainCam = Camera.main;
		_MainCamController = _MainCam.GetComponent<PC.ICameraController>();
		if (_MainCamController != null)
		{
			// The controller stays frozen and disabled until PlayerEnd, while the non-Cinemachine
			// path writes the main camera transform directly in Update.
			_MainCamController.ToggleFreezeCameraMover(true);
			_MainCamController.ToggleEnabled(false);

			if (_MainCamController.GetDOF() != null)
			{
				_MainCamDefaultDofDistance = _MainCamController.GetDOF().focusDistance.value;
				_MainCamDefaultDofFocalLength = _MainCamController.GetDOF().focalLength.value;
			}
		}

		_MainCamStartPos = _MainCam.transform.position;
		_MainCamStartRot = _MainCam.transform.rotation.eulerAngles;

		_StageTime = 0f;

		_SkipButtonStartTime = -1f;

		if (myCutscene._Character && myCutscene._Character._StartSFX != null) {
			myCutscene._Character._StartSFX.Play();
		}

		if (_VirtualCamera) {
			_VirtualCamera.Priority = 1001;
		}
	}

	protected void OnTextShowed(pcCutsceneSpeaker_Base inSpeaker)
	{
		_WaitingForInput = true;
	}

	public override void PlayerEnd() {
		if (_SpeechBubble) {
			_SpeechBubble._OnLineFinishedShowing.RemoveListener(OnTextShowed);
			_SpeechBubble.HideInstantly();
		}

		if (_MainCamController != null)
		{
			_MainCamController.ToggleFreezeCameraMover(false);
			_MainCamController.ToggleEnabled(true);

			if (_MainCamController.GetDOF() != null)
			{
				_MainCamController.GetDOF().focusDistance.value = _MainCamDefaultDofDistance;
				_MainCamController.GetDOF().focalLength.value = _MainCamDefaultDofFocalLength;
			}
		}

		if (_VirtualCamera) {
			_VirtualCamera.Priority = 0;
		}
	}

	public void Update() {
		if (myCutscene == null || !myCutscene.IsPlaying) return;

		// update timer
		_StageTime += Time.deltaTime;
		_LineTime += Time.deltaTime;

		// set DOF
		float focalDistance = 0;
		// Without a custom focus point, the focus follows the bubble's distance from the camera.
		if (_UseCustomFocusPoint && _CustomFocusPoint) {
			focalDistance = (_CustomFocusPoint.transform.position - _MainCam.transform.position).magnitude;
		} else {
			focalDistance = (_SpeechBubble.transform.position - _MainCam.transform.position).magnitude;
		}
		if (_MainCamController != null && _MainCamController.GetDOF() != null) {
			_MainCamController.GetDOF().focusDistance.value = focalDistance;
			_MainCamController.GetDOF().focalLength.value = _CameraFocalLength;
		}
		

		// The skip hold is timed in every stage but only acted on in DoingLines, so a hold begun
		// during ZoomIn takes effect once lines start.
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonDown(SkipButton))
		{
			if (_SkipButtonStartTime <= 0f)
			{
				_SkipButtonStartTime = Time.time;
			}
		}
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(SkipButton)) {
			_SkipButtonStartTime = -1f;
		}
		
		if (_Stage == EStage.ZoomIn) {
			bool fin = false;

			// The priority is reapplied on every ZoomIn frame; the stage ends once _StageTime
			// reaches _CamZoomDuration.
			if (_IsCinemachine) {
				if (_StageTime >= _CamZoomDuration) {
					fin = true;
				}

				if (_VirtualCamera) {
					_VirtualCamera.Priority = 1001;
				}
			}
			else if (_ZoomInCam) {

				// Example: with _CamZoomDuration 1.0 and _StageTime 0.25, the fraction is 0.25 and
				// the camera sits a quarter of the way along the path and rotation.
				float fraction = Mathf.Clamp01 (_StageTime / _CamZoomDuration);

				_MainCam.transform.position = Vector3.Lerp (_MainCamStartPos, _ZoomInCam.transform.position, fraction);

				// LerpAngle takes the shorter way around, so going from 350 to 10 degrees passes
				// through 0 rather than sweeping back through 180.
				Vector3 eulers;
				eulers.x = Mathf.LerpAngle (_MainCamStartRot.x, _ZoomInCam.transform.rotation.eulerAngles.x, fraction); // lerp between the euler angles
				eulers.y = Mathf.LerpAngle (_MainCamStartRot.y, _ZoomInCam.transform.rotation.eulerAngles.y, fraction);
				eulers.z = Mathf.LerpAngle (_MainCamStartRot.z, _ZoomInCam.transform.rotation.eulerAngles.z, fraction);
				_MainCam.transform.rotation = Quaternion.Euler (eulers);

				if (fraction >= 1.0f) {
					fin = true;
				}
			} else {
				// With neither Cinemachine nor a zoom camera, ZoomIn finishes on its first frame.
				fin = true;
			}

			// Entering DoingLines and showing the first line happen in the same frame.
			if (fin) {
				_StageTime = 0f;
				_Stage = EStage.DoingLines;
				AdvanceLine ();
			}
		}
		// Doing lines
		else if (_Stage == EStage.DoingLines) {
			if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(ProceedButton)) {
				if (_WaitingForInput) {
					AdvanceLine ();
				} else {
					_SpeechBubble.ShowCurrentLineFully ();
				}
			}
			// A completed skip takes the same route as running out of lines: fade the bubble, drop
			// the priority, and zoom out before ending.
			if (_SkipButtonStartTime > 0f && Time.time - _SkipButtonStartTime > 1f) {
				_SkipButtonStartTime = -1f;
				_SpeechBubble.FadeOut();

				_Stage = EStage.ZoomOut;
				_StageTime = 0f;

				if (_VirtualCamera != null) {
					_VirtualCamera.Priority = 0;
				}
			}
		}
		// Zooming out
		else if (_Stage == EStage.ZoomOut) {
			
			bool fin = false;

			if (_IsCinemachine) {
				if (_StageTime >= _CamZoomDuration) {
					fin = true;
				}
			}
			else if(_ZoomInCam) {
				float fraction = Mathf.Clamp01 (_StageTime / _CamZoomDuration);

				// Mirrors ZoomIn, moving from the zoom camera's pose back to the pose recorded in
				// PlayerStart.
				_MainCam.transform.position = Vector3.Lerp (_ZoomInCam.transform.position, _MainCamStartPos, fraction);
				
				Vector3 eulers;
				eulers.x = Mathf.LerpAngle (_ZoomInCam.transform.rotation.eulerAngles.x, _MainCamStartRot.x, fraction); // lerp between the euler angles
				eulers.y = Mathf.LerpAngle (_ZoomInCam.transform.rotation.eulerAngles.y, _MainCamStartRot.y, fraction);
				eulers.z = Mathf.LerpAngle (_ZoomInCam.transform.rotation.eulerAngles.z, _MainCamStartRot.z, fraction);
				_MainCam.transform.rotation = Quaternion.Euler (eulers);

				if (fraction >= 0.999f) {
					fin = true;
				}
			} else {
				// Without a zoom camera, the bubble is faded here and the cutscene ends on the
				// first ZoomOut frame.
				_SpeechBubble.FadeOut();
				fin = true;
			}

			if (fin) {
				_StageTime = 0f;

				// The end is called from ZoomOut, so the camera has returned before the cutscene
				// ends.
				myCutscene.CutsceneEnd ();
			}
		}
	}

	/// <summary>
	/// Past the last line this switches to ZoomOut instead of ending directly, and
	/// _OnLineStartedEvent then receives _Lines.Count.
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

			_SpeechBubble.SayLine (nextLine);
		} else {
			// End of cutscene!
			_SpeechBubble.FadeOut();

			_Stage = EStage.ZoomOut;
			_StageTime = 0f;

			if (_VirtualCamera != null) {
				_VirtualCamera.Priority = 0;
			}
		}

		if (_OnLineStartedEvent != null) {
			_OnLineStartedEvent.Invoke (_CurrentLine);
		}

		// make the character bounce
		if (_Bouncer) {
			_Bouncer.Bounce();
		}
	}

	[ContextMenu ("Log Placeholder Lines")]
	public void LogPlaceholderLines()
	{
		string logString = _LinesLibraryKey + "\n\n";
		foreach (string line in _PlaceholderLines) {
			logString += line + "\n";
		}

		Debug.Log (logString);
	}

	#region -------------------- INTERNAL --------------------

	/// <summary>
	/// Stages run in declaration order; _Stage only moves forward from ZoomIn to DoingLines to
	/// ZoomOut.
	/// </summary>
	protected enum EStage {
		ZoomIn,
		DoingLines,
		ZoomOut
	}

	[System.Serializable] public class CLineStartedEvent : UnityEvent<int> { }

	#endregion ----------------- INTERNAL --------------------
}
