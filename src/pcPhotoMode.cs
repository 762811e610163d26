/*
 * Runs a single photo mode for the level. Pressing the toggle button pauses game time, hides the
 * other UI canvases and the camera's usual drivers, then lets the player fly the main camera or
 * move the object tagged Player, set depth-of-field focus and capture screenshots. Update either
 * enters the mode or sends each frame to UpdateDefault or UpdateMovePlayer based on _Mode. Those
 * handlers only raise request flags for capture and exit, which LateUpdate consumes later in the
 * same frame. EnterPhotoMode saves camera pose, focus distance, time scale, cursor state and
 * player pose into fields, and ExitPhotoMode restores each from them, so the two must stay paired.
 */
using System;
using Cinemachine;
using Rewired;
using Rewired.Integration.UnityUI;
using Steamworks;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class pcPhotoMode : pcLevelMonoBehavior {
	/// <summary>
	/// Set by the first instance to wake. A later duplicate destroys its own GameObject, and only
	/// the owning instance clears this in OnDestroy.
	/// </summary>
	protected static pcPhotoMode sInstance;
	
	#region Inspector values
	[Header("Player Input")]
	public string _ButtonToggle = "Photomode Toggle";
	public string _ButtonTakePhoto = "Confirm";
	public string _ButtonSwitchMode = "Select";
	public string _ButtonFocus = "Use";
	public string _AxisLookHorizontal = "Photomode Look Horizontal";
	public string _AxisLookVertical = "Photomode Look Verical";
	public string _ButtonExit = "Pause";
	
	/// <summary>
	/// Layers the default-mode focus raycast can hit.
	/// </summary>
	public LayerMask _FocusMask;
	
	[Header("Controls and Movement")]
	public float _MoveSpeed = 5f;
	public float _HorAngularSpeed = 180f;
	public float _VerAngularSpeed = 180f;
	/// <summary>
	/// Scales the raw mouse axes, which replace the look axes on PC when no controller is active.
	/// </summary>
	public float _MouseAngularSpeedMul = 0.25f;
	/// <summary>
	/// Local-space offset from the player, turned by the player's rotation and scale as a
	/// direction, used as the focus target in MovePlayer mode.
	/// </summary>
	public Vector3 _FocusOnPlayerOffset = Vector3.zero;
	
	[Header("Photo Canvas")]
	public Canvas _PhotoCanvas;
	/// <summary>
	/// Seconds the prompt stays fully shown after entering. Later input resets the delay to
	/// _PhotoCanvasShowDuration, and the fade then takes _PhotoCanvasFadeOutDuration seconds from
	/// alpha 1 to 0.
	/// </summary>
	public float _PhotoCanvasInitialShowDuration = 2f;
	public float _PhotoCanvasShowDuration = 1f;
	public float _PhotoCanvasFadeOutDuration = 1f;
	[Header("Photo Canvas")]
	public GameObject _DefaultModeCanvasInstructions;
	public GameObject _MovePlayerModeCanvasInstructions;
	
	[Header("Take Screenshot")]
	public bool _TakeScreenshotWhiteoutShow = true;
	/// <summary>
	/// Seconds for the whiteout to fall from alpha 1 to 0. At 0.2 it loses 5 alpha per second,
	/// about 12 frames at 60 fps.
	/// </summary>
	public float _TakeScreenshotWhiteoutFadeOut = 0.2f;
	public CanvasGroup _TakeScreenshotWhiteout;
	
	[Header("Juice")]
	public AudioClip _EnterSFX;
	public AudioClip _ExitSFX;
	public AudioClip _TakeScreenshotSFX;
	public AudioClip _FocusSFX;
	public AudioClip _ChangeModeSFX;
	public float _EnterSFXVolume = 1f;
	public float _ExitSFXVolume = 1f;
	public float _TakeScreenshotSFXVolume = 1f;
	public float _FocusSFXVolume = 1f;
	public float _ChangeModeSFXVolume = 1f;
	
	#endregion
	#region Internal values
	
	public static pcPhotoMode Instance { get { return sInstance; } }
	
	/// <summary>
	/// Chooses which per-frame handler Update calls while the mode is active.
	/// </summary>
	protected EMode _Mode;
	protected bool _IsPhotoModeActive;
	/// <summary>
	/// Uses unscaled time because the mode sets the time scale to zero.
	/// </summary>
	protected float _EnteredPhotoModeTime;
	/// <summary>
	/// Request flags: screenshot and exit are consumed in LateUpdate, and the whiteout flag on the
	/// next UpdateDefault.
	/// </summary>
	protected bool _WantsToTakeScreenshot;
	protected bool _WantsToShowWhiteOut;
	protected bool _WantsToExit;
	
	protected Camera _MainCamera;
	protected PC.ICameraController _CameraController;
	protected CinemachineBrain _CameraCinemachineBrain;
	protected DepthOfField _CameraDOF;
	/// <summary>
	/// Focus distance at entry, restored on exit.
	/// </summary>
	private float _OrgDofDistance;
	
	protected Player _RewiredPlayer;
	/// <summary>
	/// Time scale at entry, so a slowed game resumes at its earlier speed rather than at 1.
	/// </summary>
	protected float _OriginalTimeScale = 1f;
	/// <summary>
	/// Reused for both the file name and the log line.
	/// </summary>
	protected StringBuilder _ScreenshotPathStringBuilder = new StringBuilder();
	
	protected Vector3 _OriginalCameraPos;
	protected Quaternion _OriginalCameraRot;
	
	protected GameObject _PlayerGO;
	protected Vector3 _PlayerOrgPos;
	protected Quaternion _PlayerOrgRot;
	
	protected static string sScreenshotPath;
	/// <summary>
	/// Built on first use and cached. Ends in a slash, and Path.Combine appends the file name.
	/// </summary>
	protected static string ScreenshotsPath {
		get {
			if (sScreenshotPath == null) {
				sScreenshotPath = Application.persistentDataPath + "/Screenshots/";
			}
			return sScreenshotPath;
		}
	}
	
	protected CanvasGroup _PhotoCanvasGroup;
	/// <summary>
	/// Unscaled seconds left before the prompt starts fading.
	/// </summary>
	protected float _CanvasFadeOutDelay;
	/// <summary>
	/// Toggled by F4 and forces the prompt hidden in default mode.
	/// </summary>
	protected bool _ShouldHidePhotoCanvas;
	
	/// <summary>
	/// Holds only canvases this class switched off, so exit re-enables those and leaves
	/// already-hidden canvases alone.
	/// </summary>
	protected System.Collections.Generic.List<Canvas> _DisabledCanvases = new System.Collections.Generic.List<Canvas>();
	
	/// <summary>
	/// Kept in a field so the Steam registration stays referenced while the component lives.
	/// </summary>
	protected Callback<ScreenshotReady_t> _SteamScreenshotReadyCallback;
	
	/// <summary>
	/// Captured on entry on PC only and restored on exit.
	/// </summary>
	protected bool _PreviousMouseInputEnabled;
	protected CursorLockMode _PreviousCursorLockMode;
	
	/// <summary>
	/// Reset on enter and exit.
	/// </summary>
	protected int _FaceIndex = -1;
	protected bool _FaceHasCustom;
	protected bool _NeedsToRefreshCloudAvatar;
	
	#endregion
	#region Methods
	
	
	protected void Awake() {
		// Destroying the duplicate triggers its OnDestroy, which returns without touching
		// sInstance.
		if(sInstance && sInstance != this) {
			Debug.LogError("Duplicate PhotoMode! Destroying...");
			Destroy(this.gameObject);
			return;
		}
		sInstance = this;
		_RewiredPlayer = ReInput.players.GetPlayer(0);
		if(_PhotoCanvas) {
			_PhotoCanvasGroup = _PhotoCanvas.GetComponent<CanvasGroup>();
			_PhotoCanvas.gameObject.SetActive(false);
		}
		
		// Screenshots are written only on PC, so the folder is created only there.
		if(pcEngineObject.IsPlatformPC() && !Directory.Exists(ScreenshotsPath)) {
			Directory.CreateDirectory(ScreenshotsPath);
		}
		
		if(pcEngineObject.Instance.IsSteamAndRunning()) {
			_SteamScreenshotReadyCallback = Callback<ScreenshotReady_t>.Create(OnSteamScreenshotReady);
		}
	}
	
	protected void OnDestroy() {
		// Exiting here restores the time scale, canvases and cursor even when the object is
		// destroyed mid-mode.
		if(_IsPhotoModeActive) {
			ExitPhotoMode();
		}
		if(sInstance != this) {
			// This is not the main instance, return.
			return;
		}
		sInstance = null;
	}
	
	/// <summary>
	/// Both instruction objects must be assigned; they are toggled so exactly one matches the new
	/// mode.
	/// </summary>
	private void ChangeMode(EMode inMode) {
		_Mode = inMode;
		_DefaultModeCanvasInstructions.SetActive(inMode == EMode.Default);
		_MovePlayerModeCanvasInstructions.SetActive(inMode == EMode.MovePlayer);
		if(_ChangeModeSFX) {
			pcSoundManager.PlaySFX(_ChangeModeSFX, _ChangeModeSFXVolume);
		}
	}
	
	public void EnterPhotoMode() {
		Debug.Log("Entering PhotoMode...");
		if(_IsPhotoModeActive) {
			return;
		}
		
		// Recorded before the camera check, so the one-second screenshot guard in TakeScreenshot
		// always counts from the latest attempt.
		_EnteredPhotoModeTime = Time.unscaledTime;
		ChangeMode(EMode.Default);
		
		_MainCamera = Camera.main;
		// Without a main camera the mode stays inactive, though the mode-change sound has already
		// played.
		if(_MainCamera == null) {
			return;
		}
		_CameraController = _MainCamera.GetComponent<PC.ICameraController>();
		if(_CameraController != null) {
			_CameraController.ToggleFreezeCameraMover(true);
			_CameraDOF = _CameraController.GetDOF();
		}
		_CameraCinemachineBrain = _MainCamera.GetComponent<CinemachineBrain>();
		// Disabled so Cinemachine does not overwrite the manually driven camera transform each
		// frame.
		if(_CameraCinemachineBrain) {
			_CameraCinemachineBrain.enabled = false;
		}
		
		Canvas[] canvasObjects = FindObjectsOfType<Canvas>();
		foreach(Canvas canvas in canvasObjects) {
			// Make sure to not edit our component and ignore the touch controls layer
			if(canvas.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast") || _TakeScreenshotWhiteout.gameObject == canvas.gameObject) {
				continue;
			}
			// Only canvases that are enabled and active are turned off and recorded, so exit never
			// enables one that was hidden before.
			if(canvas.enabled && canvas.gameObject.activeSelf) {
				canvas.enabled = false;
				_DisabledCanvases.Add(canvas);
			}
		}
		
		_OriginalCameraPos = _MainCamera.transform.position;
		_OriginalCameraRot = _MainCamera.transform.rotation;
		if(_CameraDOF) {
			_OrgDofDistance = _CameraDOF.focusDistance.value;
		}
		_OriginalTimeScale = Time.timeScale;
		// A zero time scale freezes scaled time, which is why every timer in this mode uses
		// unscaled time.
		Time.timeScale = 0f;
		if(_PhotoCanvas) {
			_PhotoCanvas.gameObject.SetActive(true);
			_PhotoCanvasGroup.alpha = 1f;
			// The first prompt gets the longer initial delay; later input resets it to the shorter
			// show duration.
			_CanvasFadeOutDelay = _PhotoCanvasInitialShowDuration;
		}
		
		if(_EnterSFX) {
			pcSoundManager.PlaySFX(_EnterSFX, _EnterSFXVolume);
		}
		
		if(pcEngineObject.IsPlatformPC()) {
			if(FindObjectOfType<RewiredStandaloneInputModule>() is RewiredStandaloneInputModule rewired_input_module) {
				_PreviousMouseInputEnabled = rewired_input_module.allowMouseInput;
				rewired_input_module.allowMouseInput = true;
			}
			_PreviousCursorLockMode = Cursor.lockState;
			// Locks the cursor so mouse movement drives the look axes.
			Cursor.lockState = CursorLockMode.Locked;
		}
		
		// The object tagged Player, if any, has its pose stored so exit can return the character
		// to it.
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
		if(_PlayerGO) {
			_PlayerOrgPos = _PlayerGO.transform.position;
			_PlayerOrgRot = _PlayerGO.transform.rotation;
		}
		
		_FaceIndex = -1;
		_WantsToExit = false;
		// Set last, so an early return above leaves the mode inactive.
		_IsPhotoModeActive = true;
	}
	
	public void ExitPhotoMode() {
		Debug.Log("Exiting PhotoMode...");
		if(_IsPhotoModeActive == false) {
			return;
		}
		// Restoring runs roughly in reverse of entry, ending with the camera and player poses
		// saved on entry or by F5.
		Time.timeScale = _OriginalTimeScale;
		
		if(pcEngineObject.IsPlatformPC()) {
			if(FindObjectOfType<RewiredStandaloneInputModule>() is RewiredStandaloneInputModule rewired_input_module) {
				rewired_input_module.allowMouseInput = _PreviousMouseInputEnabled;
			}
			Cursor.lockState = _PreviousCursorLockMode;
		}
		
		if(_CameraCinemachineBrain) {
			_CameraCinemachineBrain.enabled = true;
		}
		if(_CameraController != null) {
			_CameraController.ToggleFreezeCameraMover(false);
		}
		if(_PhotoCanvas) {
			_PhotoCanvas.gameObject.SetActive(false);
		}
		if(_TakeScreenshotWhiteout) {
			_TakeScreenshotWhiteout.alpha = 0f;
		}
		// Re-enables only the canvases recorded on entry, then clears the list for the next
		// session.
		for(int i = 0; i < _DisabledCanvases.Count; i++) {
			_DisabledCanvases[i].enabled = true;
		}
		_DisabledCanvases.Clear();
		
		// Relies on _MainCamera having been set, since the active flag is only raised after that
		// check passes.
		_MainCamera.transform.position = _OriginalCameraPos;
		_MainCamera.transform.rotation = _OriginalCameraRot;
		if(_CameraDOF) {
			_CameraDOF.focusDistance.value = _OrgDofDistance;
		}
		
		if(_PlayerGO) {
			_PlayerGO.transform.position = _PlayerOrgPos;
			_PlayerGO.transform.rotation = _PlayerOrgRot;
		}
		
		if(_ExitSFX) {
			pcSoundManager.PlaySFX(_ExitSFX, _ExitSFXVolume);
		}
		
		_FaceIndex = -1;
		_IsPhotoModeActive = false;
	}
	
	public void TakeScreenshot() {
		// This needs to be a delay here to prevent accidental double-inputs
		if(Time.unscaledTime - _EnteredPhotoModeTime > 1f) {
			if(pcEngineObject.IsPlatformPC()) {
				_ScreenshotPathStringBuilder.Clear();
				_ScreenshotPathStringBuilder.Append("Screenshot_");
				// The name has one-second resolution, for example
				// Screenshot_05-03-2024-14-07-09.png.
				_ScreenshotPathStringBuilder.Append(DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss"));
				_ScreenshotPathStringBuilder.Append(".png");
				string screenshotPath = Path.Combine(ScreenshotsPath, _ScreenshotPathStringBuilder.ToString());
				// Unity writes the file at the end of the frame, after the prompt was hidden in
				// UpdateDefault.
				ScreenCapture.CaptureScreenshot(screenshotPath);
				
				_ScreenshotPathStringBuilder.Clear();
				_ScreenshotPathStringBuilder.Append("pcPhotoMode saved screenshot: ");
				_ScreenshotPathStringBuilder.Append(screenshotPath);
				Debug.Log(_ScreenshotPathStringBuilder.ToString());
				
				bool was_steam_initialized = false;
				// When Steam runs, the sound and whiteout wait for OnSteamScreenshotReady;
				// otherwise they run at once below.
				if(pcEngineObject.Instance.IsSteamAndRunning()) {
					Debug.Log("Steam::TriggerScreenshot()");
					SteamScreenshots.TriggerScreenshot();
					was_steam_initialized = true;
				}
				
				if(was_steam_initialized == false) {
					OnScreenshotTakeCompleted();
				}
			}
		}
	}
	
	public void OnSteamScreenshotReady(ScreenshotReady_t inCallback) {
		// A failed result is logged, but the feedback still plays.
		if(inCallback.m_eResult != EResult.k_EResultOK) {
			Debug.LogError("OnSteamScreenshotReady returned: " + inCallback.m_eResult.ToString());
		} else {
			Debug.Log("OnSteamScreenshotReady() called!");
		}
		OnScreenshotTakeCompleted();
	}
	
	protected void OnScreenshotTakeCompleted() {
		if(_TakeScreenshotSFX) {
			pcSoundManager.PlaySFX(_TakeScreenshotSFX, _TakeScreenshotSFXVolume);
		}
		// Only raises a flag; UpdateDefault sets the alpha on its next run.
		if(_TakeScreenshotWhiteoutShow && _TakeScreenshotWhiteout) {
			_WantsToShowWhiteOut = true;
		}
	}
	
	public void Update() {
		if(_IsPhotoModeActive == false) {
			// Entering requires level logic to be running and time not already paused, so it
			// cannot start from a paused state. The release of the same button on a later frame is
			// what exits.
			if(ShouldLevelLogicUpdate() && Time.timeScale > 0f && _RewiredPlayer.GetButtonUp(_ButtonToggle)) {
				EnterPhotoMode();
			}
			return;
		}
		// Each handler also raises the flags that LateUpdate acts on.
		switch(_Mode) {
			case EMode.Default:			UpdateDefault();		break;
			case EMode.MovePlayer:		UpdateMovePlayer();		break;
		}
	}
	
	public void LateUpdate() {
		// Runs after Update, so the prompt hidden this frame is already gone when the capture is
		// made.
		if(_WantsToTakeScreenshot) {
			_WantsToTakeScreenshot = false;
			TakeScreenshot();
		}
		if(_WantsToExit) {
			_WantsToExit = false;
			ExitPhotoMode();
		}
	}
	
	public void UpdateDefault() {
		// Checks run in priority order, and each early return skips focus, movement and prompt
		// updates that frame.
		if(_RewiredPlayer.GetButtonUp(_ButtonToggle) || _RewiredPlayer.GetButtonUp(_ButtonExit)) {
			_WantsToExit = true;
			return;
		}
		
		if(_RewiredPlayer.GetButtonUp(_ButtonTakePhoto)) {
			_PhotoCanvasGroup.alpha = 0f; // Hide prompt to not be in the screenshot :)
			_WantsToTakeScreenshot = true;
			return;
		}
		
		if(_RewiredPlayer.GetButtonUp(_ButtonSwitchMode)) {
			ChangeMode(EMode.MovePlayer);
			return;
		}
		
		UpdateFocusInput();
		
		#region Controls and update
		float dt = Time.unscaledDeltaTime;
		
		// Whiteout
		if(_WantsToShowWhiteOut && _TakeScreenshotWhiteout) {
			_TakeScreenshotWhiteout.alpha = 1f;
			_WantsToShowWhiteOut = false;
		} else if(_TakeScreenshotWhiteout && _TakeScreenshotWhiteoutShow && _TakeScreenshotWhiteout.alpha > 0f) {
			_TakeScreenshotWhiteout.alpha = Mathf.Max(0f, _TakeScreenshotWhiteout.alpha - (dt / _TakeScreenshotWhiteoutFadeOut));
		}
		
		// Angular motion
		float hor_rot = _RewiredPlayer.GetAxis(_AxisLookHorizontal);
		float ver_rot = _RewiredPlayer.GetAxis(_AxisLookVertical);
		if(pcEngineObject.IsPlatformPC() && pcEngineObject.Instance.ControllerActive == false) {
			hor_rot = Input.GetAxis("Mouse X") * _MouseAngularSpeedMul;
			ver_rot = Input.GetAxis("Mouse Y") * _MouseAngularSpeedMul;
		}
		// x holds yaw and y holds pitch. Positive vertical input lowers the pitch angle, which
		// looks up.
		float x = _MainCamera.transform.localEulerAngles.y + (hor_rot * dt * _HorAngularSpeed);
		float y = _MainCamera.transform.localEulerAngles.x - (ver_rot * dt * _VerAngularSpeed);
		// Euler pitch runs 0 to 360, with looking down from 0 to 89 and looking up from 360 down
		// to 271. Example: 85 plus 6 gives 91, clamped to 89; 275 minus 6 gives 269, clamped to
		// 271. A negative value such as -3 is wrapped by Unity to 357.
		if(y >= 89f && y <= 180f) {
			y = 89f;
		} else if(y <= 271f && y >= 180f) {
			y = 271f;
		}
		_MainCamera.transform.localEulerAngles = new Vector3(y, x, 0f);
		
		// Lateral motion
		float x_axis_input = _RewiredPlayer.GetAxis("Move Horizontal");
		float z_axis_input = _RewiredPlayer.GetAxis("Move Vertical");
		Vector3 translation = new Vector3(0f, 0f, 0f);
		Vector3 camera_plane_right = _MainCamera.transform.right;
		// Right is flattened to the horizontal plane, but forward is not, so forward input flies
		// along the view direction, including up and down.
		camera_plane_right.y = 0f;
		camera_plane_right.Normalize();
		Vector3 camera_plane_fwd = _MainCamera.transform.forward;
		camera_plane_fwd.Normalize();
		translation = (camera_plane_right * x_axis_input) + (camera_plane_fwd * z_axis_input);
		_MainCamera.transform.position += (translation * _MoveSpeed * dt);
		
		if(_PhotoCanvasGroup) {
			// F4 hiding wins. Otherwise any input shows the prompt and restarts the delay.
			// Example: with a show duration of 1 and a fade duration of 1, the prompt stays full
			// for one idle second, then fades out over the next second.
			if(_ShouldHidePhotoCanvas) {
				_PhotoCanvasGroup.alpha = 0f;
			} else if(_RewiredPlayer.GetAnyButton() || ver_rot != 0f || hor_rot != 0f || z_axis_input != 0f || x_axis_input != 0f) {
				_CanvasFadeOutDelay = _PhotoCanvasShowDuration;
				_PhotoCanvasGroup.alpha = 1f;
			} else  if(_PhotoCanvasGroup.alpha > 0f) {
				_CanvasFadeOutDelay -= dt;
				if(_CanvasFadeOutDelay < 0f) {
					_PhotoCanvasGroup.alpha = Mathf.Clamp01(_PhotoCanvasGroup.alpha - (dt / _PhotoCanvasFadeOutDuration));
				}
			}
		}
		#endregion
		
		UpdateCloudFace();
		UpdatePCCheatControls();
	}
	
	public void UpdateMovePlayer() {
		// Here only the toggle button exits; the exit button returns to default mode instead.
		if(_RewiredPlayer.GetButtonUp(_ButtonToggle)) {
			_WantsToExit = true;
			return;
		}
		if(_RewiredPlayer.GetButtonUp(_ButtonSwitchMode) || _RewiredPlayer.GetButtonUp(_ButtonExit)) {
			ChangeMode(EMode.Default);
			return;
		}
		
		// In this mode focus targets the player instead of using the raycast.
		UpdateFocusInput(inFocusOnCloud:true);

		#region Controls and update
		float dt = Time.unscaledDeltaTime;
		// Without an active player nothing moves, and the prompt alpha is left as it is.
		if(_PlayerGO == null || _PlayerGO.activeSelf == false) {
			return;
		}
		
		// Angular motion
		float hor_rot = _RewiredPlayer.GetAxis(_AxisLookHorizontal);
		float ver_rot = _RewiredPlayer.GetAxis(_AxisLookVertical);
		if(pcEngineObject.IsPlatformPC() && pcEngineObject.Instance.ControllerActive == false) {
			hor_rot = Input.GetAxis("Mouse X") * _MouseAngularSpeedMul;
			ver_rot = Input.GetAxis("Mouse Y") * _MouseAngularSpeedMul;
		}
		// Only yaw is applied to the player; its pitch and roll are kept.
		float x = _PlayerGO.transform.localEulerAngles.y + (hor_rot * dt * _HorAngularSpeed);
		_PlayerGO.transform.localEulerAngles = new Vector3(_PlayerGO.transform.localEulerAngles.x, x, _PlayerGO.transform.localEulerAngles.z);
		
		// Lateral motion
		float x_axis_input = _RewiredPlayer.GetAxis("Move Horizontal");
		float z_axis_input = _RewiredPlayer.GetAxis("Move Vertical");
		// DPad Up takes precedence over DPad Down. These buttons come from
		// pcEngineObject.DefaultRewiredPlayer rather than _RewiredPlayer.
		float y_axis_input = pcEngineObject.DefaultRewiredPlayer.GetButton("DPad Up") ? 1 : (pcEngineObject.DefaultRewiredPlayer.GetButton("DPad Down") ? -1 : 0);
		Vector3 translation = new Vector3(0f, 0f, 0f);
		Vector3 camera_plane_right = _MainCamera.transform.right;
		camera_plane_right.y = 0f;
		camera_plane_right.Normalize();
		Vector3 camera_plane_fwd = _MainCamera.transform.forward;
		// Unlike default mode, forward is flattened here, so height changes only through the DPad
		// and are also scaled by _MoveSpeed.
		camera_plane_fwd.y = 0f;
		camera_plane_fwd.Normalize();
		translation = (camera_plane_right * x_axis_input) + (camera_plane_fwd * z_axis_input);
		translation.y = y_axis_input;
		_PlayerGO.transform.position += (translation * _MoveSpeed * dt);
		
		if(_PhotoCanvasGroup) {
			_PhotoCanvasGroup.alpha = 1f;
		}
		#endregion
		
		UpdateCloudFace();
		UpdatePCCheatControls();
	}
	
	private void UpdateFocusInput(bool inFocusOnCloud = false) {
		// Focus only reacts on the release of the focus button, and only when the camera has depth
		// of field.
		if(_CameraDOF == null || !_RewiredPlayer.GetButtonUp(_ButtonFocus)) { 
			return;
		}
		Debug.Log("Updating focus...");
		
		if(inFocusOnCloud) {
			if(_PlayerGO) {
				Vector3 target_pos = _PlayerGO.transform.position + _PlayerGO.transform.localToWorldMatrix.MultiplyVector(_FocusOnPlayerOffset);
				// The distance is measured from the camera controller's transform, not from
				// _MainCamera.
				_CameraDOF.focusDistance.value = (_CameraController.GetTransform().position - target_pos).magnitude;
				Debug.Log("DOF set to player");
				if(_FocusSFX) {
					pcSoundManager.PlaySFX(_FocusSFX, _FocusSFXVolume);
				}
			}
			return;
		}
		
		RaycastHit[] hits = new RaycastHit[32];
		// Up to 32 hits within 1000 units. RaycastNonAlloc does not sort its hits, so the loop
		// below finds the nearest one.
		int hit_count = Physics.RaycastNonAlloc(new Ray(_MainCamera.transform.position, _MainCamera.transform.forward), hits, 1000f, _FocusMask, QueryTriggerInteraction.Ignore);
		
		if(hit_count > 0) {
			float nearest_dist = 9999f;
			for(int i = 0; i < hit_count; i++) {
				MeshRenderer mr = hits[i].collider.gameObject.GetComponent<MeshRenderer>();
				// Hits on objects whose MeshRenderer is disabled are skipped; objects with no
				// MeshRenderer still count.
				if(mr && mr.enabled == false) {
					continue;
				}
				if(hits[i].distance < nearest_dist) {
					nearest_dist = hits[i].distance;
				}
			}
			// If every hit was skipped, the focus becomes 9999. With no hits at all, the focus and
			// sound are left unchanged.
			_CameraDOF.focusDistance.value = nearest_dist;
			if(_FocusSFX) {
				pcSoundManager.PlaySFX(_FocusSFX, _FocusSFXVolume);
			}
		}
	}
	
	private void UpdateCloudFace() {
	}
	
	private void UpdatePCCheatControls() {
		if(pcEngineObject.IsPlatformPC() == false) {
			return;
		}
		if(Input.GetKeyUp(KeyCode.F5)) {
			// F5 makes the current camera and player poses the ones restored on exit.
			_OriginalCameraPos = _MainCamera.transform.position;
			_OriginalCameraRot = _MainCamera.transform.rotation;
			_PlayerOrgPos = _PlayerGO.transform.position;
			_PlayerOrgRot = _PlayerGO.transform.rotation;
		}
		if(Input.GetKeyUp(KeyCode.F4)) {
			_ShouldHidePhotoCanvas = !_ShouldHidePhotoCanvas;
		}
		if(Input.GetKeyUp(KeyCode.F2)) {
			// Each step changes speed by 10% within 1 to 30, for example 5 to 4.5 or 5 to 5.5. F2
			// wins when both keys are released in the same frame.
			_MoveSpeed = Mathf.Max(1f, _MoveSpeed * 0.9f);
			Debug.Log("Move Speed set to " + _MoveSpeed);
		} else if(Input.GetKeyUp(KeyCode.F3)) {
			_MoveSpeed = Mathf.Min(30f, _MoveSpeed * 1.1f);
			Debug.Log("Move Speed set to " + _MoveSpeed);
		}
	}
	
	
	#region Statics
	/// <summary>
	/// False when no instance exists.
	/// </summary>
	public static bool IsPhotomodeActive { get { return sInstance != null && sInstance._IsPhotoModeActive; } }
	
	public void ChangeCloudyFace() {
	}
	
	public static void OpenPhotoFolder() {
		if(pcEngineObject.IsPlatformPC()) {
			// Hands a file URL to the operating system so it opens the folder.
			Application.OpenURL("file://" + ScreenshotsPath);
		} else {
			Debug.LogError("pcPhotoMode::OpenPhotoFolder() called on non-PC platform.");
		}
	}
	
	public static bool HasAnyPhotos() {
		if(pcEngineObject.IsPlatformPC()) {
			DirectoryInfo dir_info = new DirectoryInfo(ScreenshotsPath);
			// Counts any .png in the folder, not only those written by TakeScreenshot.
			return dir_info != null && dir_info.GetFiles("*.png").Length > 0;
		} else {
			Debug.LogError("pcPhotoMode::HasAnyPhotos() called on non-PC platform.");
		}
		return false;
	}
	#endregion
	#endregion
	#region Inner classes and enums
	
	[Serializable]
	public enum EMode {
		Default,
		MovePlayer
	}
	
	#endregion
}
