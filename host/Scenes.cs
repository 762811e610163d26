// The scenes of the build, built in code as their scene files would hold them. A scene without a builder loads empty.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const string cBootScene = "pcBoot";

	public static void RegisterAll()
	{
		Stub.RegisterScene(cBootScene, BuildBoot);
		Stub.RegisterScene("pcSplashScreens", BuildSplashScreens);
		Stub.RegisterScene("pcSceneLoader", BuildSceneLoader);
		Stub.RegisterScene("pcGameStart", BuildGameStart);
	}

	/// <summary>
	/// The boot scene: the persistent engine object with the managers that live on it, and the boot object
	/// that moves on to the splash screens.
	/// </summary>
	public static void BuildBoot()
	{
		GameObject engine = BuildEngineObject();
		engine.AddComponent<pcEventSystem>();
		engine.AddComponent<pcSoundManager>();
		engine.AddComponent<pcDLCManager>();
		pcLocalizer localizer = engine.AddComponent<pcLocalizer>();
		localizer._MasterCSVs = new TextAsset[0];
		localizer._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry>();
		engine.AddComponent<pcTextPreparer>();
		engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new TextAsset[0];
		engine.AddComponent<pcFontSwapLibrary>();
		engine.AddComponent<pcPersistentData>();
		engine.AddComponent<pcQuestPersistentData>();
		engine.AddComponent<pcSaveGameManager>();
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<pcBoot_Logic>();
	}

	public static GameObject BuildEngineObject()
	{
		GameObject engine = new GameObject("pcEngineObject");
		engine.AddComponent<pcEngineObject>();
		pcScenarioInfo_CU scenario = engine.AddComponent<pcScenarioInfo_CU>();
		scenario._ScenarioName = "CU";
		engine.AddComponent<pcConfig>();
		engine.AddComponent<pcScreenFader>();
		return engine;
	}

	/// <summary>
	/// The splash screens: a black fader panel over two logo screens, then the main menu through the loader.
	/// </summary>
	public static void BuildSplashScreens()
	{
		GameObject canvas = new GameObject("Canvas", typeof(Canvas));
		GameObject screens = new GameObject("Screens");
		screens.transform.SetParent(canvas.transform);
		new GameObject("Logo_Studio", typeof(Image)).transform.SetParent(screens.transform);
		new GameObject("Logo_Engine", typeof(Image)).transform.SetParent(screens.transform);
		GameObject panel = new GameObject("FaderPanel", typeof(Image));
		panel.transform.SetParent(canvas.transform);
		panel.SetActive(false);
		CSplashScreensFader fader = canvas.AddComponent<CSplashScreensFader>();
		fader._FaderPanel = panel.GetComponent<Image>();
		fader._ScreensList = screens;
		fader._FadeTime = 0.5f;
		fader._HoldTime = 1f;
		fader._NextSceneName = "pcMainMenu";
	}

	/// <summary>
	/// The loading screen: fill bar, percentage and "Loading" text while the next scene loads.
	/// </summary>
	public static void BuildSceneLoader()
	{
		GameObject canvas = new GameObject("Canvas", typeof(Canvas));
		pcSceneLoader loader = canvas.AddComponent<pcSceneLoader>();
		loader._LoadingFillImage = new GameObject("Fill", typeof(Image)).GetComponent<Image>();
		loader._LoadingFillImage.transform.SetParent(canvas.transform);
		loader._LoadPercentText = new GameObject("Percent", typeof(Text)).GetComponent<Text>();
		loader._LoadPercentText.transform.SetParent(canvas.transform);
		loader._UpdateText = new GameObject("Loading", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		loader._UpdateText.transform.SetParent(canvas.transform);
		loader._UpdateText.text = "Loading";
	}

	public static void BuildGameStart()
	{
		new GameObject("GameStart").AddComponent<pcGameStart_Logic>();
	}
}
