// The scenes of the build, built in code as their scene files would hold them. A scene without a builder loads empty.
using System;
using System.Collections.Generic;
using System.IO;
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
	/// The boot scene: the persistent engine object with the managers that live on it (event bus, config and game
	/// settings, sound and music, localisation and line libraries fed with the shipped data, save store, DLC and
	/// decor), and the boot object that moves on to the splash screens. The update managers are not on it: the
	/// first pcMonoBehaviour or pcLevelMonoBehavior of a scene makes them, and they go with that scene.
	/// </summary>
	public static void BuildBoot()
	{
		GameObject engine = BuildEngineObject();
		engine.AddComponent<pcEventSystem>();
		engine.AddComponent<pcGameSettings>();
		engine.AddComponent<pcSoundManager>();
		engine.AddComponent<pcDLCManager>();
		pcLocalizer localizer = engine.AddComponent<pcLocalizer>();
		localizer._MasterCSVs = new[] { LoadData("Localization.csv") };
		localizer._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry> { new pcLocalizer.CLanguageEntry { _Language = "french", _DisplayName = "Français" } };
		engine.AddComponent<pcTextPreparer>();
		engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { LoadData("CutsceneLines.csv") };
		engine.AddComponent<pcSubtitleLinesLibrary>()._DefaultSourceAsset = LoadData("Subtitles.csv");
		engine.AddComponent<pcFontSwapLibrary>()._LangaugeInfo.Add(new pcFontSwapLibrary.CLanguageSection { _Language = "french" });
		engine.AddComponent<pcPersistentData>();
		engine.AddComponent<pcQuestPersistentData>();
		engine.AddComponent<pcSaveGameManager>();
		BuildDecorManager(engine);
		Child(engine, "MusicPlayer").AddComponent<pcMusicPlayer>()._AudioClip = AudioClip.Create("MenuMusic", 44100 * 60, 2, 44100, false);
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<pcBoot_Logic>();
	}

	/// <summary>
	/// The decor manager on the engine object: a decor list with two hats and two skins, and the unlock screen
	/// (a canvas with its Animator and the name, description and preview children).
	/// </summary>
	static void BuildDecorManager(GameObject inEngine)
	{
		pcDecorManager decor = inEngine.AddComponent<pcDecorManager>();
		decor._DecorList = Child(inEngine, "DecorList").AddComponent<pcDecor_DecorList>();
		decor._DecorList._HatRoot = Child(decor._DecorList.gameObject, "Hats").transform;
		Child(decor._DecorList._HatRoot.gameObject, "TopHat").AddComponent<pcDecor_HatDefinition>()._Cost = 50;
		Child(decor._DecorList._HatRoot.gameObject, "Cap").AddComponent<pcDecor_HatDefinition>();
		foreach (string name in new[] { "Gold", "Mint" })
		{
			pcDecor_SkinDefinitionScriptableObject skin = ScriptableObject.CreateInstance<pcDecor_SkinDefinitionScriptableObject>();
			skin.name = name;
			skin._Material = new Material(Shader.Find("Standard")) { name = name };
			decor._DecorList._Skins.Add(skin);
		}
		GameObject screen = Child(inEngine, "DecorUnlockCanvas", typeof(Canvas), typeof(Animator));
		Child(screen, "DecorName", typeof(TextMeshProUGUI));
		Child(screen, "DecorDesc", typeof(TextMeshProUGUI));
		Child(screen, "DecorSprite", typeof(Image));
		decor._myDecorUnlockScreen = screen.GetComponent<Canvas>();
		decor._UnlockDecorFanfare2._Clip = AudioClip.Create("DecorFanfare", 44100 * 2, 2, 44100, false);
	}

	/// <summary>A data file that ships with the game (src/Data, copied next to the program), as the TextAsset a scene hands on.</summary>
	public static TextAsset LoadData(string inFileName)
	{
		string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", inFileName));
		return new TextAsset(text) { name = Path.GetFileNameWithoutExtension(inFileName) };
	}

	static GameObject Child(GameObject inParent, string inName, params Type[] inTypes)
	{
		GameObject go = new GameObject(inName, inTypes);
		go.transform.SetParent(inParent.transform);
		return go;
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
