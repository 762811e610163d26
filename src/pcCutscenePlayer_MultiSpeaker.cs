using UnityEngine;
using System.Collections.Generic;
using Cinemachine;
using PC;


/// <summary>
/// 
/// MultiSpeaker Cutscene player
/// 
/// </summary>
public class pcCutscenePlayer_MultiSpeaker : pcCutscenePlayer_Base {

	//If set to true skip character dialog by pressing X
	public bool			_CanSkip = false;

	[Header("Auto-Play?")]
	public bool 		_AutoPlay = false;
	public float		_StartDelay = 1;
	public float		_AutoPlayWaitTime = 1;

	
	[System.Serializable]
	public class CCharacter {
		public string				_Name;
		public pcCutsceneSpeaker_Base	_Speaker;
		public PC.CAudioClipList	_SaySFX;
		public Animator				_CharacterAnimator;
	}

	//Anything that can switch between camera tracks by ID
	public interface ICameraTrackController
	{
		void SwitchTrack(string inID);
	}


	[Header("Characters")]
	public List<CCharacter>		_Characters;
	protected CCharacter		_CurrentCharacter;


	[Header("Camera Track (optional)")]
	public ICameraTrackController		_CameraTrackController;



	protected List<string>		_Lines;
	protected int				_CurrentLine = -1;

	protected bool				_HasStartedPlayback = false;
	protected bool				_WaitingForInput;



	[Header("Camera Settings")]
	public CinemachineVirtualCamera		_VirtualCamera;
	public bool							_UseCustomFocusPoint;
	public GameObject					_CustomFocusPoint;

	protected Camera					_MainCam;
	protected ICameraController			_MainCamController;
	protected float						_MainCamDefaultDofFocalLength;
	protected float						_MainCamDefaultDofDistance;

	/// <summary>
	/// Public but not used within this class.
	/// </summary>
	public float						_CameraFocalLength = 10;

	public override void PlayerStart(pcCutscene inCS)
	{
		base.PlayerStart(inCS);

		_CurrentLine = -1;
		
		//Track the current main camera so we can push down its priority (but remember it)
		_MainCam = Camera.main;
		// Throws if there is no camera tagged as main.
		_MainCamController = _MainCam.GetComponent<ICameraController>();
		if (_MainCamController != null && _MainCamController.GetDOF() != null)
		{
			_MainCamDefaultDofDistance = _MainCamController.GetDOF().focusDistance.value;
			_MainCamDefaultDofFocalLength = _MainCamController.GetDOF().focalLength.value;
		}


		//Push our priority up, so our virtual camera becomes finally active
		if (_VirtualCamera)
			_VirtualCamera.Priority = 1001;		//Has to be even just ONE HIGHER than the main camera, else it's not immediately active!


		//Load up our dialog lines
		_Lines = pcCutsceneLinesLibrary.Instance.GetLines( myCutscene._CutsceneLinesID );

		
		// Lines are shown only after _StartDelay seconds; input is ignored until then.
		Invoke("StartPlaybackActual", _StartDelay);
	}
	
	void StartPlaybackActual()
	{
		_HasStartedPlayback = true;

		AdvanceLine();
	}


	
	public override void PlayerEnd()
	{
		_HasStartedPlayback = false;
		
		//Pop our priority down so whatever camera is still live - probably the main camera - takes back over
		if (_VirtualCamera)
			_VirtualCamera.Priority = 0;
	}


	void Start()
	{
		//Start-translate any names to lower case
		bool	IsRTL = (pcFontSwapLibrary.sInstance) ? pcFontSwapLibrary.sInstance.IsCurrentLanguageRTL() : false;
		bool	IsRightAlign = (pcFontSwapLibrary.sInstance) ? pcFontSwapLibrary.sInstance.IsCurrentLanguageRightAlign() : false;
		for (int i = 0; i < _Characters.Count; i++)
		{
			// Names are normalised here and again in ChangeCharacter, so matching ignores case and
			// outer spaces.
			_Characters[i]._Name = _Characters[i]._Name.ToLower().Trim();
			
			//Watch for line end
			_Characters[i]._Speaker._OnLineFinishedShowing.AddListener( OnLineFinished );
		}


		//If someone didn't set a track controller, see if one is there
		if (_CameraTrackController == null)
			_CameraTrackController = gameObject.GetComponentInChildren<ICameraTrackController>();
	}


	
	void Update()
	{
		if (_HasStartedPlayback == false)
			return;


		//Abort if we have no active character
		if (_CurrentCharacter == null)
			return;

		//Proceed onw ith user navigation
		if (_AutoPlay == false)
		{
			// Acts on release, not press, so one press cannot both finish a line and advance past
			// it.
			if ( pcEngineObject.DefaultRewiredPlayer.GetButtonUp(pcCutsceneManager.Instance._ProceedButton) )
			{
				//If waiting, proceed!
				if (_WaitingForInput)
				{
					AdvanceLine();
				}
				//Else, tell this speaker to skip
				else if (_CurrentCharacter != null)
				{
					_CurrentCharacter._Speaker.ShowCurrentLineFully();
				}
			}

			else if (_CanSkip && pcEngineObject.DefaultRewiredPlayer.GetButtonUp(pcCutsceneManager.Instance._SkipButton))
			{
				CancelInvoke("AdvanceLine");
				myCutscene.CutsceneEnd();
			}
		}
	}


	//Called when we need to cause the next character to appear on screen
	void ChangeCharacter(string inName)
	{
		//Clear whoever was currently talking
		if (_CurrentCharacter != null)
		{
			_CurrentCharacter._Speaker.ClearLine();
		}

		//Find the right character
		_CurrentCharacter = null;
		inName = inName.ToLower().Trim();
		for (int i = 0; i < _Characters.Count; i++)
		{
			if (_Characters[i]._Name == inName)
			{
				_CurrentCharacter = _Characters[i];
				break;
			}
		}

		if (_CurrentCharacter == null)
		{
			Debug.LogError("pcCutscenePlayer_MultiSpeaker failed to find character named: " + inName);
		}
	}



	/// <summary>
	/// Command lines recurse immediately into the next line, so a long run of commands is processed
	/// in a single call.
	/// </summary>
	void AdvanceLine()
	{
		_WaitingForInput = false;
		_CurrentLine++;
		if (_CurrentLine < _Lines.Count)
		{
			string		line = _Lines[_CurrentLine];

			if (line.StartsWith("#"))
			{
				//Switch character
				if (line.StartsWith("#speaker "))
				{
					// Commands need a single space after the keyword; "#speaker" without the space
					// falls through as an unknown command.
					string	name = line.Substring ("#speaker ".Length);
					ChangeCharacter( name );
					
					Debug.Log("pcCutscenePlayer_MultiSpeaker changing character: " + name);
					AdvanceLine();
				}
				//Switch current camera track
				else if (line.StartsWith("#camera "))
				{
					string	cameraID = line.Substring ("#camera ".Length);
					Debug.Log("pcCutscenePlayer_MultiSpeaker switching camera track: " + cameraID);
					if (_CameraTrackController != null)
						_CameraTrackController.SwitchTrack( cameraID );
					
					AdvanceLine();
				}
				//Wait for
				else if (line.StartsWith("#wait "))
				{
					string	time = line.Substring ("#wait ".Length);
					Debug.Log("pcCutscenePlayer_MultiSpeaker waiting for: " + time);
					// Parsed with the invariant culture, so "1.5" works in every locale; a
					// malformed number throws.
					float	flt = float.Parse(time, System.Globalization.CultureInfo.InvariantCulture);
					// No input is accepted during the wait, since _WaitingForInput stays false
					// until a spoken line finishes.
					Invoke("AdvanceLine", flt);
				}
				else
				{
					Debug.LogError("pcCutscenePlayer_MultiSpeaker  [" + myCutscene._CutsceneLinesID + "] has unknown command [" + _CurrentLine + "]: " + line);
					AdvanceLine();
				}
			}
			else
			{
				// Empty lines become a single space so the speaker still runs and raises its
				// finished event.
				if (string.IsNullOrEmpty(line)) 
					line = " ";

				// With no valid speaker, the line is dropped and playback moves on to the next line.
				if (_CurrentCharacter != null)
				{
					//Main line precede
					_CurrentCharacter._Speaker.SayLine(line);


					//SFX precede
					if (_CurrentCharacter._SaySFX != null)
						_CurrentCharacter._SaySFX.Play();
					

					//Have this character animate?
					if (_CurrentCharacter._CharacterAnimator)
						_CurrentCharacter._CharacterAnimator.CrossFade("Speak", 0.1f);
				}
				else
				{
					AdvanceLine();
				}
			}
		}
		//End of lines
		else
		{
			// Past the last line, the speech is cleared and the player ends the cutscene itself.
			if (_CurrentCharacter != null)
				_CurrentCharacter._Speaker.ClearLine();
			_CurrentCharacter = null;
			myCutscene.CutsceneEnd();
		}
	}



	//Listen for character finishing
	public void OnLineFinished(pcCutsceneSpeaker_Base inSpeaker)
	{
		_WaitingForInput = true;

		if (_AutoPlay)
		{
			// Each finished line schedules exactly one advance after _AutoPlayWaitTime seconds.
			Invoke("AutoPlayGoToNext", _AutoPlayWaitTime);
		}
	}
	void AutoPlayGoToNext()
	{
		AdvanceLine();
	}
	
}
