using System;
using UnityEngine;
using Rewired;
using Steamworks;

/// <summary>
/// The persistent engine object of the boot scene. It holds the active scenario, the default Rewired
/// player, the platform and build flags, and routes scene changes through the screen fader.
/// Runs before the scene scripts so they can rely on it in their own Awake.
/// </summary>
[DefaultExecutionOrder(-1000)]
public class pcEngineObject : MonoBehaviour
{
	public enum EPlatform
	{
		PC_Win,
		PC_Mac,
		PC_Linux,
		XboxOne,
		XboxSeries,
		PS4,
		PS5,
		NintendoSwitch,
		ApplePhone,
		Android,
		WebGL
	}

	#region Members
	[Header("Content")]
	public bool _EnableUpdateA = true;

	[Header("Cheats")]
	/// <summary>
	/// Typing these keys in order pulses IsLevelSkipCodeSquenceActivated for one frame.
	/// </summary>
	public KeyCode[] _LevelSkipCodeSequence = { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

	[Header("Graphics")]
	/// <summary>
	/// Used when the config holds no GRAPHICS.FPSCap; 0 or less is uncapped.
	/// </summary>
	public int _DefaultFPSCap = 0;

	public static bool sIsSandboxMode = false;

	private const bool cIsDemoBuild = false;

	private static pcEngineObject sInstance;
	private pcScenarioInfo _ActiveScenario;
	private int _SkipCodeIndex = 0;
	private int _SkipCodeActivatedFrame = -1;
	#endregion

	#region Properties
	public static pcEngineObject Instance
	{
		get { return sInstance; }
	}

	public string BootSceneName { get; private set; }

	/// <summary>
	/// Set by whoever tears the whole game down on purpose, before the engine object is destroyed.
	/// </summary>
	public bool IsReadyToBeDestroyed { get; set; }

	public bool EnableUpdateA
	{
		get { return _EnableUpdateA; }
	}

	public static bool IsDemoBuild
	{
		get { return cIsDemoBuild; }
	}

	public static bool IsNewGamePlus
	{
		get { return pcPersistentData.Instance && pcPersistentData.Instance.IsNewGamePlus(); }
	}

	public static Player DefaultRewiredPlayer
	{
		get { return ReInput.isReady ? ReInput.players.GetPlayer(0) : null; }
	}

	/// <summary>
	/// True when the last controller the player used is a joystick.
	/// </summary>
	public bool ControllerActive
	{
		get
		{
			Player lPlayer = DefaultRewiredPlayer;
			Controller lController = lPlayer != null ? lPlayer.controllers.GetLastActiveController() : null;
			return lController != null && lController.type == ControllerType.Joystick;
		}
	}

	/// <summary>
	/// True for exactly the frame in which the last key of the skip code was typed.
	/// </summary>
	public bool IsLevelSkipCodeSquenceActivated
	{
		get { return _SkipCodeActivatedFrame == Time.frameCount; }
	}
	#endregion

	#region Unity Messages
	void Awake()
	{
		if (sInstance != null && sInstance != this)
		{
			Destroy(gameObject);
			return;
		}

		sInstance = this;
		BootSceneName = gameObject.scene.name;
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);

		_ActiveScenario = GetComponent<pcScenarioInfo>();

		Debug.Log("pcEngineObject Awakes in " + BootSceneName + " on " + GetPlatform() + ", scenario " + (_ActiveScenario ? _ActiveScenario._ScenarioName : "none"));
	}

	/// <summary>
	/// The config is loaded in its own Awake, so the saved graphics settings are applied here.
	/// </summary>
	void Start()
	{
		if (!pcConfig.Instance)
			return;

		QualitySettings.SetQualityLevel(pcConfig.Instance.GetInt("GRAPHICS.QualityLevel", QualitySettings.GetQualityLevel()));
		Screen.fullScreen = pcConfig.Instance.GetInt("QUALITY.Fullscreen", Screen.fullScreen ? 1 : 0) != 0;
		UpdateFPSCap();
	}

	void Update()
	{
		UpdateLevelSkipCode();
	}

	void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}
	#endregion

	#region Scenario and Platform
	public pcScenarioInfo GetActiveScenario()
	{
		return _ActiveScenario;
	}

	public static EPlatform GetPlatform()
	{
		switch (Application.platform)
		{
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXEditor:
				return EPlatform.PC_Mac;
			case RuntimePlatform.LinuxPlayer:
			case RuntimePlatform.LinuxEditor:
				return EPlatform.PC_Linux;
			case RuntimePlatform.XboxOne:
			case RuntimePlatform.GameCoreXboxOne:
				return EPlatform.XboxOne;
			case RuntimePlatform.GameCoreXboxSeries:
				return EPlatform.XboxSeries;
			case RuntimePlatform.PS4:
				return EPlatform.PS4;
			case RuntimePlatform.PS5:
				return EPlatform.PS5;
			case RuntimePlatform.Switch:
				return EPlatform.NintendoSwitch;
			case RuntimePlatform.IPhonePlayer:
				return EPlatform.ApplePhone;
			case RuntimePlatform.Android:
				return EPlatform.Android;
			case RuntimePlatform.WebGLPlayer:
				return EPlatform.WebGL;
			default:
				return EPlatform.PC_Win;
		}
	}

	public static bool IsPlatformPC()
	{
		EPlatform lPlatform = GetPlatform();
		return lPlatform == EPlatform.PC_Win || lPlatform == EPlatform.PC_Mac || lPlatform == EPlatform.PC_Linux;
	}

	/// <summary>
	/// Cheats are for development builds only.
	/// </summary>
	public static bool ShouldAllowCheats()
	{
		return Debug.isDebugBuild;
	}

	/// <summary>
	/// The game counts as not owned unless the platform confirms ownership: on PC, Steam's subscription answer.
	/// </summary>
	public static bool IsPirated()
	{
		bool lOwned = IsPlatformPC() && sInstance && sInstance.IsSteamAndRunning() && SteamApps.BIsSubscribed();
		return !lOwned;
	}

	public bool IsSteamAndRunning()
	{
		return SteamManager.Initialized && SteamAPI.IsSteamRunning();
	}

	public string GetPlayerUserName()
	{
		if (IsSteamAndRunning())
			return SteamFriends.GetPersonaName();
		return Environment.UserName;
	}
	#endregion

	#region Scene Changes
	/// <summary>
	/// Fades to black through the screen fader when there is one, then loads the scene through the scene loader.
	/// </summary>
	public static void FadeOutAndChangeScene(string inSceneName, bool inSkipLoader = false)
	{
		if (pcScreenFader.Instance)
		{
			pcScreenFader.Instance.FadeOutAndChangeScene(inSceneName, inSkipLoader);
			return;
		}

		if (inSkipLoader)
			pcSceneLoader.LoadScene_SkipLoader(inSceneName);
		else
			pcSceneLoader.LoadScene(inSceneName);
	}

	public static void FadeInFromBlack()
	{
		if (pcScreenFader.Instance)
			pcScreenFader.Instance.FadeFromBlack();
	}
	#endregion

	#region Settings
	/// <summary>
	/// Applies GRAPHICS.FPSCap from the config; 0 or less leaves the frame rate uncapped.
	/// </summary>
	public static void UpdateFPSCap()
	{
		int lCap = sInstance ? sInstance._DefaultFPSCap : 0;
		if (pcConfig.Instance)
			lCap = pcConfig.Instance.GetInt("GRAPHICS.FPSCap", lCap);
		Application.targetFrameRate = lCap > 0 ? lCap : -1;
	}
	#endregion

	#region Cheats
	private void UpdateLevelSkipCode()
	{
		if (_LevelSkipCodeSequence == null || _LevelSkipCodeSequence.Length == 0 || !Input.anyKeyDown)
			return;

		if (Input.GetKeyDown(_LevelSkipCodeSequence[_SkipCodeIndex]))
			_SkipCodeIndex++;
		else
			_SkipCodeIndex = Input.GetKeyDown(_LevelSkipCodeSequence[0]) ? 1 : 0;

		if (_SkipCodeIndex >= _LevelSkipCodeSequence.Length)
		{
			_SkipCodeIndex = 0;
			_SkipCodeActivatedFrame = Time.frameCount;
			Debug.Log("pcEngineObject: level skip code entered");
		}
	}
	#endregion
}
