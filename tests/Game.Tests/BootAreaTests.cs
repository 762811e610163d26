// Area 1 (boot): boot flow, splash, scene loader, game start, intro, reboot, main menu and credits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

public class BootAreaTests : EngineTest
{
	/// <summary>The persistent engine object with the boot scene's managers, as Scenes.BuildBoot adds them.</summary>
	static GameObject Engine()
	{
		// The engine object from Scenes plus the boot managers. The localizer and the cutscene
		// line library get empty asset arrays and an empty language list rather than unset fields.
		GameObject engine = Scenes.BuildEngineObject();
		engine.AddComponent<pcEventSystem>();
		pcLocalizer localizer = engine.AddComponent<pcLocalizer>();
		localizer._MasterCSVs = new TextAsset[0];
		localizer._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry>();
		engine.AddComponent<pcTextPreparer>();
		engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new TextAsset[0];
		engine.AddComponent<pcPersistentData>();
		engine.AddComponent<pcQuestPersistentData>();
		engine.AddComponent<pcSaveGameManager>();
		return engine;
	}

	static void Press(string inAction)
	{
		// The action is held for one step and released for one more, so code reading either the
		// press or the release sees it before Press returns.
		ReInput.players.GetPlayer(0).SetButton(inAction, true);
		Stub.Step();
		ReInput.players.GetPlayer(0).SetButton(inAction, false);
		Stub.Step();
	}

	static T Make<T>(string inName, Transform inParent = null) where T : Component
	{
		// The component is added together with the object; a null parent leaves the object at the
		// scene root.
		GameObject go = new GameObject(inName, typeof(T));
		go.transform.SetParent(inParent);
		return go.GetComponent<T>();
	}

	[Fact]
	public void HostBootRunsSplashAndLoaderIntoMainMenuWithCleanLog()
	{
		// The handler is subscribed before boot, so the list records every load in order, starting
		// with the boot scene itself.
		List<string> scenes = new List<string>();
		SceneManager.sceneLoaded += (s, m) => scenes.Add(s.name);
		Scenes.RegisterAll();
		Stub.Begin(Scenes.cBootScene);
		// The whole chain gets at most 600 steps to reach the main menu.
		for (int i = 0; i < 600 && ActiveScene != "pcMainMenu"; i++)
			Stub.Step();

		Assert.Equal(new[] { "pcBoot", "pcSplashScreens", "pcSceneLoader", "pcMainMenu" }, scenes);
		Assert.Empty(Errors);
		// Boot records its own scene name on the engine object and leaves the save manager,
		// persistent data and localizer ready.
		Assert.Equal("pcBoot", pcEngineObject.Instance.BootSceneName);
		Assert.True(pcSaveGameManager.Instance && pcPersistentData.Instance && pcLocalizer.IsReady());
	}

	[Fact]
	public void SplashFadesThroughEachScreenThenLoadsNextScene()
	{
		CSplashScreensFader fader = null;
		// Built from the Scenes splash setup; first and second are the first two children of the
		// screen list.
		Begin("pcSplashScreens", () => { Scenes.BuildEngineObject(); Scenes.BuildSplashScreens(); fader = UnityEngine.Object.FindObjectOfType<CSplashScreensFader>(); });
		GameObject first = fader._ScreensList.transform.GetChild(0).gameObject, second = fader._ScreensList.transform.GetChild(1).gameObject;
		// The asserts trace this timing: at step 45 the fader is clear over the first screen, at
		// step 150 it is fully black with the second screen switched on, and by step 370 the scene
		// loader is active.
		Stub.Step(45);
		Assert.Equal(0f, fader._FaderPanel.color.a);
		Assert.True(first.activeSelf && !second.activeSelf);
		Stub.Step(105);
		Assert.Equal(1f, fader._FaderPanel.color.a);
		Assert.True(!first.activeSelf && second.activeSelf);
		Stub.Step(220);
		Assert.Equal("pcSceneLoader", ActiveScene);

		// Here the screen list points at the fader's own object, which holds only the fader panel.
		// The fader logs No fading screens! and, with _UseSceneLoader off, goes straight to
		// pcMainMenu within 190 steps.
		Begin("pcSplashEmpty", () =>
		{
			fader = new GameObject("Splash", typeof(CSplashScreensFader)).GetComponent<CSplashScreensFader>();
			fader._FaderPanel = Make<Image>("Panel", fader.transform);
			fader._ScreensList = fader.gameObject;
			fader._FadeTime = 0.5f;
			fader._HoldTime = 1f;
			fader._NextSceneName = "pcMainMenu";
			fader._UseSceneLoader = false;
		});
		Stub.Step(190);
		Assert.Contains("No fading screens!", Errors);
		Assert.Equal("pcMainMenu", ActiveScene);
	}

	[Fact]
	public void LoaderSceneLoadsTargetAsyncWaitsForInputOrLoadsDirectlyWhenOff()
	{
		Begin("pcBoot", () => Engine());
		Stub.RegisterScene("pcSceneLoader", Scenes.BuildSceneLoader);
		// After one step the loader scene is active while the target loads behind it.
		pcSceneLoader.LoadScene("pcDiner", true);
		Stub.Step();
		Assert.Equal("pcSceneLoader", ActiveScene);
		pcSceneLoader loader = UnityEngine.Object.FindObjectOfType<pcSceneLoader>();
		// The fill stalls at 0.9, shown as 90%, which is where Unity's async load progress stops
		// while scene activation is held back. The target becomes active only after Space is
		// pressed.
		Stub.Step(20);
		Assert.Equal(0.9f, loader._LoadingFillImage.fillAmount, 3);
		Assert.Equal("90%", loader._LoadPercentText.text);
		Assert.StartsWith("Loading", loader._UpdateText.text);
		Assert.Equal("pcSceneLoader", ActiveScene);
		Input.SetKey(KeyCode.Space, true);
		Stub.Step(2);
		Assert.Equal("pcDiner", ActiveScene);

		// With ENGINE.SceneLoadScreenEnable off in the config, LoadScene skips the loader, and the
		// target is active after a single step.
		pcConfig.Instance.SetBool("ENGINE.SceneLoadScreenEnable", false);
		pcSceneLoader.LoadScene("pcAirport");
		Stub.Step();
		Assert.Equal("pcAirport", ActiveScene);
		Assert.Empty(Errors);
	}

	[Fact]
	public void LoadingQuoteShowsOneOfTheQuoteLines()
	{
		TextMeshProUGUI text = null;
		Begin("pcSceneLoader", () =>
		{
			// A CSV with a Key column and an english column, with both rows under the
			// pcLoading_Quotes key; the quote component fills its child TextMeshProUGUI with one
			// of them.
			Engine().GetComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset("Key,english\npcLoading_Quotes,Dust never sleeps\npcLoading_Quotes,Mop it up") };
			GameObject quote = new GameObject("Quote", typeof(pcSceneLoader_RandomQuote));
			text = Make<TextMeshProUGUI>("Text", quote.transform);
		});
		Stub.Step();
		Assert.Contains(text.text, new[] { "Dust never sleeps", "Mop it up" });
	}

	[Fact]
	public void GameStartGoesToTutorialUntilDoneThenToScenarioOverworld()
	{
		Begin("pcBoot", () => Engine());
		// The first load goes to the tutorial. Once _HasCompletedTutorial is set, the same scene
		// sends the game to pcOverworld.
		Stub.RegisterScene("pcGameStart", Scenes.BuildGameStart);
		SceneManager.LoadScene("pcGameStart");
		Stub.Step(2);
		Assert.Equal("pcTutorial_01", ActiveScene);

		pcPersistentData.Instance._HasCompletedTutorial = true;
		SceneManager.LoadScene("pcGameStart");
		Stub.Step(2);
		Assert.Equal("pcOverworld", ActiveScene);
	}

	[Fact]
	public void IntroPlaysTimelinePausesUntilSubmitAndSkipsOnHeldCancel()
	{
		PlayableDirector director = null;
		pcCinematic_Intro_AppInstall_TimelineStopAndResume stop = null;
		Begin("pcIntro", () =>
		{
			Engine();
			director = Make<PlayableDirector>("Intro");
			TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
			// A 60 second timeline that the director must not start on its own, so only the intro
			// logic can start it.
			timeline.fixedDuration = 60;
			director.playableAsset = timeline;
			director.playOnAwake = false;
			director.gameObject.AddComponent<pcCinematic_Intro_AppInstall_Logic>()._PlayableDirector = director;
			stop = Make<pcCinematic_Intro_AppInstall_TimelineStopAndResume>("Stop", director.transform);
			stop._PauseOnStartDelay = 3f;
		});
		// The director is not yet playing at step 60 but is by step 150. The stop helper then
		// pauses it after its 3 second delay, and it stays paused 60 steps later until UISubmit
		// resumes it.
		Stub.Step(60);
		Assert.NotEqual(PlayState.Playing, director.state);
		Stub.Step(90);
		Assert.Equal(PlayState.Playing, director.state);
		Stub.Step(60);
		Assert.True(stop.IsPaused);
		Assert.Equal(PlayState.Paused, director.state);
		Stub.Step(60);
		Press("UISubmit");
		Assert.Equal(PlayState.Playing, director.state);

		// UICancel stays held from here on: after 50 steps the intro is still running, and after
		// 65 the game has moved to the tutorial, so the skip needs a held button.
		ReInput.players.GetPlayer(0).SetButton("UICancel", true);
		Stub.Step(50);
		Assert.Equal("pcIntro", ActiveScene);
		Stub.Step(15);
		Assert.Equal("pcTutorial_01", ActiveScene);
	}

	[Fact]
	public void IntroTypingSoundPlaysAtMostOncePerCooldown()
	{
		pcCinematic_Intro_AppInstall_TypingTextHelper typing = null;
		// A one second clip, 44100 samples at 44100 Hz.
		AudioClip clip = AudioClip.Create("Type", 44100, 1, 44100, false);
		Begin("pcIntro", () =>
		{
			Engine().AddComponent<pcSoundManager>();
			typing = Make<pcCinematic_Intro_AppInstall_TypingTextHelper>("Typing");
			typing._TypingSFX = new PC.CAudioClipList { _Clips = new[] { clip } };
		});
		Stub.Step(10);
		// Thirty character events, one per step, yield only 4 or 5 sources holding the clip, so
		// most calls fall inside the cooldown.
		for (int i = 0; i < 30; i++)
		{
			typing.OnCharacterShow();
			Stub.Step();
		}
		int plays = UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == clip);
		Assert.InRange(plays, 4, 5);
	}

	[Fact]
	public void TeardownDestroysAllButKeptObjectsAndRebootsToBootScene()
	{
		GameObject keep = null, junk = null, child = null;
		Begin("pcBoot", () => Engine());
		Stub.RegisterScene("pcReboot", () =>
		{
			keep = new GameObject("Keep");
			junk = new GameObject("Junk");
			CDeleteEverythingAndRebootSceneLogic logic = Make<CDeleteEverythingAndRebootSceneLogic>("Reboot");
			// Objects named in _IgnoreObjectNames survive, as do the logic's own children.
			// Everything else goes within two steps of the load, the engine object included.
			logic._IgnoreObjectNames = new List<string> { "Keep" };
			logic._RebootWait = 1f;
			child = new GameObject("Child");
			child.transform.SetParent(logic.transform);
		});
		SceneManager.LoadScene("pcReboot");
		Stub.Step(2);
		Assert.True(keep && child && !junk);
		Assert.False(pcEngineObject.Instance);
		// The 1 second _RebootWait ends between steps 52 and 67 of the scene. The boot scene is
		// then loaded and builds a new engine object.
		Stub.Step(50);
		Assert.Equal("pcReboot", ActiveScene);
		Stub.Step(15);
		Assert.Equal("pcBoot", ActiveScene);
		Assert.True(pcEngineObject.Instance);
		Assert.Empty(Errors);
	}

	[Fact]
	public void LabelsShowGameVersionWithScenarioAndUserName()
	{
		// The version text v{0} is filled with the version lowercased and, with
		// _IncludeScnarioInfo, gets the suffix | CU 1, giving v1.2.3-beta | CU 1.
		Application.version = "1.2.3-Beta";
		TextMeshProUGUI version = null, user = null;
		Begin("pcMainMenu", () =>
		{
			Engine();
			version = Make<TextMeshProUGUI>("Version");
			version.text = "v{0}";
			CReplaceTextWithGameVersion replace = version.gameObject.AddComponent<CReplaceTextWithGameVersion>();
			replace._ParseToken = true;
			replace._IncludeScnarioInfo = true;
			user = Make<TextMeshProUGUI>("User");
			user.text = "User: {0}";
			// The user label's {0} token is filled with the system user name on start.
			user.gameObject.AddComponent<pcMainMenu_Settings_UserUI>()._txtUserName = user;
		});
		Stub.Step();
		Assert.Equal("v1.2.3-beta | CU 1", version.text);
		Assert.Equal("User: " + Environment.UserName, user.text);

		// The text is overwritten with one that has no token. Yet the display-info broadcast still
		// yields User: plus the name, so the component reuses the format it read at start rather
		// than the current text.
		user.text = "stale";
		pcEventSystem.Execute<IXboxOneUserDisplayInfoChangedChanged>((h, d) => h.OnXboxOneUserDisplayInfoChangedChanged());
		Assert.Equal("User: " + Environment.UserName, user.text);
	}

	[Fact]
	public void SceneStartFadesScreenInFromBlack()
	{
		CanvasGroup black = null;
		Begin("pcLevel", () =>
		{
			black = Make<CanvasGroup>("Black");
			// The CanvasGroup built here replaces the screen fader's own fade group. After one
			// step it is near black (alpha 0.9 to 1), and by step 31 it is fully clear.
			Scenes.BuildEngineObject().GetComponent<pcScreenFader>()._FadeCanvasGroup = black;
			new GameObject("FadeIn", typeof(pcMakeScreenFaderFadeFromBlackOnStart));
		});
		Stub.Step();
		Assert.InRange(black.alpha, 0.9f, 1f);
		Stub.Step(30);
		Assert.Equal(0f, black.alpha);
	}

	/// <summary>
	/// Counts the show and hide messages sent to the settings window. The methods are private, so
	/// they can only be reached by message name.
	/// </summary>
	class SettingsProbe : MonoBehaviour
	{
		public int _Shown, _Hidden;
		void OnSettingsShow() => _Shown++;
		void OnSettingsHide() => _Hidden++;
	}

	static pcMainMenu_SettingsToggler MainMenu()
	{
		Engine();
		new GameObject("EventSystem", typeof(EventSystem));
		pcMainMenu_SettingsToggler toggler = Make<pcMainMenu_SettingsToggler>("Menu");
		toggler.gameObject.AddComponent<Animator>();
		toggler._MainMenuWindow = new GameObject("Main");
		// Each window gets one button, and the assertions below expect the selection to land on it
		// when that window is shown.
		Make<Button>("Play", toggler._MainMenuWindow.transform);
		toggler._SettingsWindow = new GameObject("Settings", typeof(SettingsProbe));
		Make<Button>("Back", toggler._SettingsWindow.transform);
		toggler._pnlDeleteSaveDataConfirmWindow = Make<CanvasGroup>("Prompt");
		Make<Button>("Yes", toggler._pnlDeleteSaveDataConfirmWindow.transform);
		return toggler;
	}

	[Fact]
	public void SettingsWindowSwapsWithMenuAndClosesOnCancelSavingConfig()
	{
		pcMainMenu_SettingsToggler menu = null;
		Begin("pcMainMenu", () => menu = MainMenu());
		Stub.Step();
		// Play is selected before the swap so the test can check that closing the settings returns
		// the selection to it.
		EventSystem.current.SetSelectedGameObject(GameObject.Find("Play"));
		menu.ShowSettingsMenu();
		Assert.True(!menu._MainMenuWindow.activeSelf && menu._SettingsWindow.activeSelf);
		Assert.Equal("Back", EventSystem.current.currentSelectedGameObject.name);
		Assert.True(menu.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));

		// An FPSCap changed while the settings are open is applied to Application.targetFrameRate
		// and written to config.cfg when UICancel closes them.
		pcConfig.Instance.SetInt("GRAPHICS.FPSCap", 30);
		Press("UICancel");
		Assert.True(menu._MainMenuWindow.activeSelf && !menu._SettingsWindow.activeSelf);
		Assert.Equal("Play", EventSystem.current.currentSelectedGameObject.name);
		Assert.True(menu.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hide"));
		SettingsProbe probe = menu._SettingsWindow.GetComponent<SettingsProbe>();
		// The show and the hide each send one message to the settings window.
		Assert.Equal((1, 1), (probe._Shown, probe._Hidden));
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Contains("FPSCap = 30", File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.cfg")));
	}

	[Fact]
	public void DeleteSaveDataPromptCancelsOrWipesProgressAndRestartsSplash()
	{
		pcMainMenu_SettingsToggler menu = null;
		Begin("pcMainMenu", () => menu = MainMenu());
		Stub.Step();
		// Progress is changed first so that the wipe shows in the save file.
		pcPersistentData.Instance._Cash = 500;
		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		menu.ShowSettingsMenu();
		// The prompt replaces the settings window and selects its Yes button; UICancel brings the
		// settings back.
		menu.OnDeleteSaveDataClick();
		Assert.True(menu._pnlDeleteSaveDataConfirmWindow.gameObject.activeSelf && !menu._SettingsWindow.activeSelf);
		Assert.Equal("Yes", EventSystem.current.currentSelectedGameObject.name);
		Press("UICancel");
		Assert.True(!menu._pnlDeleteSaveDataConfirmWindow.gameObject.activeSelf && menu._SettingsWindow.activeSelf);

		menu.OnDeleteSaveDataClick();
		// Time is frozen first to show that confirming restores timeScale to 1 and then loads the
		// splash screens.
		Time.timeScale = 0f;
		menu.OnDeleteSaveDataPrompt_Yes();
		Stub.Step();
		Assert.Equal("pcSplashScreens", ActiveScene);
		Assert.Equal(1f, Time.timeScale);
		// The rewritten save slot holds zero cash and no quests, and the config gets EnablePet =
		// False.
		string save = File.ReadAllText(Path.Combine(Application.persistentDataPath, "saves", "slot_main.sav"));
		Assert.Contains("\"_Cash\":0", save);
		Assert.Contains("\"_Quests\":[]", save);
		Assert.Contains("EnablePet = False", File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.cfg")));
	}

	[Fact]
	public void SkipCodeOnMainMenuBeatsGameAndReloadsMenu()
	{
		Button play = null;
		int loads = 0;
		Begin("pcMainMenu", () =>
		{
			Engine();
			new GameObject("Cheat", typeof(pcMainMenu_BeatGameCheat));
			play = Make<Button>("Play");
		});
		// first holds the Play button from the first menu load, so the assertion after the reload
		// still reads that instance.
		Button first = play;
		SceneManager.sceneLoaded += (s, m) => loads++;
		// The sequence is set to the single key F9 once the scene is built; holding F9 for one
		// step completes it.
		pcEngineObject.Instance._LevelSkipCodeSequence = new[] { KeyCode.F9 };
		Input.SetKey(KeyCode.F9, true);
		Stub.Step();

		pcPersistentData data = pcPersistentData.Instance;
		// The cheat marks the tutorial and the game as done, unlocks sprayer, mop and air
		// freshener, and sets cash to 10000. It also disables the old Play button and reloads the
		// menu exactly once.
		Assert.True(data._HasCompletedTutorial && data._HasBeatenGame);
		Assert.True(data._Tools._SprayerUnlocked && data._Tools._MopUnlocked && data._Tools._AirFreshenerUnlocked);
		Assert.Equal(10000, data._Cash);
		Assert.False(first.interactable);
		Assert.Equal(1, loads);
		Assert.Equal("pcMainMenu", ActiveScene);
	}

	[Fact]
	public void MenuDecorationsBounceAndBobAroundTheirStart()
	{
		RectTransform bounce = null;
		Transform bob = null;
		Begin("pcMainMenu", () =>
		{
			bounce = Make<RectTransform>("Toolbox");
			bounce.gameObject.AddComponent<pcMainMenu_BackgroundBounce>();
			bob = new GameObject("Bob").transform;
			bob.position = new Vector3(0f, 2f, 0f);
			bob.gameObject.AddComponent<pcMainMenu_Bob>()._Magnitude = 1f;
		});
		// Samples each value once per step for 120 steps.
		List<float> scales = new List<float>(), angles = new List<float>(), heights = new List<float>();
		for (int i = 0; i < 120; i++)
		{
			Stub.Step();
			scales.Add(bounce.localScale.x);
			// DeltaAngle turns the stored 0 to 360 angle into a signed one, so 350 degrees reads
			// as -10.
			angles.Add(Mathf.DeltaAngle(0f, bounce.localEulerAngles.z));
			heights.Add(bob.position.y);
		}
		Assert.All(scales, s => Assert.InRange(s, 1f, 1.1f));
		Assert.All(angles, a => Assert.InRange(a, -10f, 10f));
		// More than 60 distinct values out of 120 show the bounce keeps moving. The bob starts at
		// y 2 with magnitude 1, stays between 1 and 2, and spans more than 0.3.
		Assert.True(scales.Distinct().Count() > 60 && angles.Distinct().Count() > 60);
		Assert.All(heights, y => Assert.InRange(y, 1f, 2f));
		Assert.True(heights.Max() - heights.Min() > 0.3f);
	}

	[Fact]
	public void CreditsSpawnLettersPerHeadingAndMakeBigOnesSprayable()
	{
		pcCredits_Logic credits = null;
		Material h1 = new Material((Shader)null) { name = "H1" }, h3 = new Material((Shader)null) { name = "H3" };
		Begin("pcCredits", () =>
		{
			credits = Make<pcCredits_Logic>("Credits");
			// The ### line spawns big letters and the # line small ones, and lowercase letters use
			// the uppercase prefabs. The parenthesised part spawns nothing, although an H prefab
			// exists for its h.
			credits._CreditsFile = new TextAsset("### WOM\n# Mo (http://x)");
			// Each prefab needs a MeshRenderer and a Rigidbody, because material and mass are set
			// on them.
			credits._LetterPrefabs = "WOMH".Select(c => { GameObject p = Stub.Prefab("alp_" + c); p.AddComponent<MeshRenderer>(); p.AddComponent<Rigidbody>(); return p; }).ToList();
			credits._StartPoint = new GameObject("Start");
			credits._LettersContainer = new GameObject("Letters");
			credits._LetterMaterialH1 = h1;
			credits._LetterMaterialH3 = h3;
			credits._OverrideLetterMass = true;
			credits._GenerateLettersOnStart = true;
			credits._FontLicenseScreen = new GameObject("FontLicenses");
		});
		List<Transform> letters = Enumerable.Range(0, credits._LettersContainer.transform.childCount).Select(credits._LettersContainer.transform.GetChild).ToList();
		// W, O and M from the ### line get the H1 material, mass 15, scale 3 (checked on W) and a
		// pcSprayable. M and O from the # line get H3 and mass 10, with no pcSprayable.
		Assert.Equal(new[] { "alp_W", "alp_O", "alp_M", "alp_M", "alp_O" }, letters.Select(l => l.name.Replace("(Clone)", "")));
		Assert.Equal(new[] { 15f, 15f, 15f, 10f, 10f }, letters.Select(l => l.GetComponent<Rigidbody>().mass));
		Assert.Equal(new[] { "H1", "H1", "H1", "H3", "H3" }, letters.Select(l => l.GetComponent<MeshRenderer>().sharedMaterial.name));
		Assert.Equal(new[] { true, true, true, false, false }, letters.Select(l => (bool)l.GetComponent<pcSprayable>()));
		Assert.Equal(3f, letters[0].localScale.x);

		Assert.False(credits._FontLicenseScreen.activeSelf);
		credits.ShowFontLicenseScreen();
		Assert.True(credits._FontLicenseScreen.activeSelf);
	}

	[Fact]
	public void FontLicenceScreenHoldsPlayerScrollsFromTopAndClosesOnButton()
	{
		pcCredits_FontLicensesCanvas screen = null;
		pcPlayer_MoverBase mover = null;
		ScrollRect scroll = null;
		TextMeshProUGUI text = null;
		Begin("pcCredits", () =>
		{
			// A player whose mover the screen turns off while it is open and back on when it
			// closes.
			mover = new GameObject("Player", typeof(CapsuleCollider), typeof(pcPlayer_MoverBase), typeof(pcPlayer_ToolManager), typeof(pcPlayer)).GetComponent<pcPlayer_MoverBase>();
			screen = Make<pcCredits_FontLicensesCanvas>("FontLicenses");
			screen.gameObject.SetActive(false);
			screen._SourceAsset = new TextAsset("Open Font License");
			screen._CloseButtonNames = new List<string> { "UICancel" };
			// The view is 100 by 100 and the content 1000 high, so 900 units are hidden;
			// verticalNormalizedPosition 1 shows the top.
			scroll = Make<ScrollRect>("Scroll", screen.transform);
			((RectTransform)scroll.transform).sizeDelta = new Vector2(100f, 100f);
			scroll.content = Make<RectTransform>("Content", scroll.transform);
			scroll.content.sizeDelta = new Vector2(100f, 1000f);
			text = Make<TextMeshProUGUI>("Text", scroll.content);
			screen._TextElement = text;
		});
		// The screen is opened twice to check that it starts again at the top, with its text set,
		// each time it opens.
		for (int open = 0; open < 2; open++)
		{
			screen.gameObject.SetActive(true);
			Assert.Equal("Open Font License", text.text);
			Assert.False(mover.enabled);
			Assert.Equal(1f, scroll.verticalNormalizedPosition, 3);
			ReInput.players.GetPlayer(0).SetAxis("Move Vertical", -1f);
			// Thirty steps of downward input scroll to 0.95, that is 0.05 of 900, or 45 units.
			Stub.Step(30);
			ReInput.players.GetPlayer(0).SetAxis("Move Vertical", 0f);
			Assert.Equal(0.95f, scroll.verticalNormalizedPosition, 2);
			// A UICancel 30 steps after opening leaves the screen up. One 30 steps later closes it
			// and gives the player back its movement.
			Press("UICancel");
			Assert.True(screen.gameObject.activeSelf);
			Stub.Step(30);
			Press("UICancel");
			Assert.False(screen.gameObject.activeSelf);
			Assert.True(mover.enabled);
		}
		Assert.Empty(Errors);
	}
}
