// Area 16: level logic, scoring, HUD, pause menu, level end, tutorial and tool-unlock levels, on the pcDiner level built as its scene file holds it.
using System;
using System.Collections.Generic;
using Cinemachine;
using PC;
using PC.CleaningUp;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CutsceneTests;

public class LevelTests : EngineTest
{
	public LevelTests() => Listen();
	/// <summary>
	/// The object the UI event system currently has selected, used to check which button a menu
	/// focuses.
	/// </summary>
	static GameObject Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

	/// <summary>
	/// On construction it registers with pcEventSystem for six event interfaces. Each callback
	/// appends a tag to Got, so tests can assert both which events fired and in what order.
	/// </summary>
	sealed class Heard : ILevelEndingEvent, pcLevelPenaltySystem.IPenaltyIncurred, pcLevelBonusSystem.IBonusIncurred, pcBonusCollectible.ICollected, pcGrowingPlant.IGrown, ILevelPauseMenu
	{
		public readonly List<string> Got = new List<string>();
		public Heard()
		{
			pcEventSystem.Register<ILevelEndingEvent>(this); pcEventSystem.Register<pcLevelPenaltySystem.IPenaltyIncurred>(this);
			pcEventSystem.Register<pcLevelBonusSystem.IBonusIncurred>(this); pcEventSystem.Register<pcBonusCollectible.ICollected>(this);
			pcEventSystem.Register<pcGrowingPlant.IGrown>(this); pcEventSystem.Register<ILevelPauseMenu>(this);
		}
		public void OnLevelEnding() => Got.Add("End");
		public void OnPenaltyIncurred() => Got.Add("Penalty");
		public void OnBonusIncurred() => Got.Add("Bonus");
		public void OnBonusCollectibleCollected(pcBonusCollectible inGo) => Got.Add("Collected");
		public void OnPlantGrown(pcGrowingPlant inPlant) => Got.Add("Grown");
		public void OnLevelPauseMenu(bool inIsShowing) => Got.Add("Pause " + inIsShowing);
	}

	/// <summary>
	/// The ID is set before inSet runs, so a caller may still override it.
	/// </summary>
	static pcLevelDefinition Def(Action<pcLevelDefinition> inSet = null)
	{
		pcLevelDefinition d = ScriptableObject.CreateInstance<pcLevelDefinition>();
		d._LevelID = "pcDiner";
		inSet?.Invoke(d);
		return d;
	}

	/// <summary>The level: settings with its definition, logic, stats, penalties, bonuses, grime and trash. Scenes load without the loading screen.</summary>
	static pcLevelLogic_CU Level(pcLevelDefinition inDef = null, string inLines = "", Action<GameObject> inMore = null)
	{
		Begin("pcDiner", () =>
		{
			Managers(inLines);
			GameObject level = new GameObject("Level");
			Add<pcLevelSettings_CU>(level)._LevelDefinition = inDef ?? Def();
			Add<pcLevelLogic_CU>(level);
			Add<pcLevelStats>(level); Add<pcLevelPenaltySystem>(level); Add<pcLevelBonusSystem>(level);
			// One spawned grime unit gives the grime system a single thing to clean. Setting
			// _GrimeCleaned to 1 later finishes it.
			Add<pcGrimeSystem>(level)._GrimeSpawned = 1;
			Add<pcTrashSystem>(level);
			inMore?.Invoke(level);
		});
		pcConfig.Instance.SetBool("ENGINE.SceneLoadScreenEnable", false);
		return pcLevelLogic_CU.InstanceCU;
	}

	[Fact]
	public void SettingsGiveTheSceneAsIDAndLocalizedNameAndStartCountsPotentialStars()
	{
		// Localization lines are "key,text" pairs, giving the level name and description for
		// pcDiner.
		pcLevelLogic_CU logic = Level(null, "pcDiner_Name,Diner\npcDiner_Desc,Greasy spoon\n", l => Add<pcAirFreshenerSystem>(l));
		logic._UseLowGravity = true;
		Stub.Step();
		pcLevelDefinition def = pcLevelSettings.Instance._LevelDefinition;
		Assert.Equal(("pcDiner", "Diner", "Greasy spoon"), (pcLevelSettings.Instance.LevelID, def.GetNameLocalized(), def.GetDescriptionLocalized()));
		Assert.Contains("Log: Starting Level with potential max stars: 2", Log);
		// Looked up with the upper-cased ID, the persistent data returns the same level-data
		// object the logic holds.
		Assert.Same(logic.LevelData, pcPersistentData.Instance.GetLevelData("PCDINER"));
		Assert.Equal(-4f, Physics.gravity.y);
		// Loading another scene sets gravity back from the low-gravity -4 to the usual -9.81.
		Begin("pcOverworld");
		Assert.Equal(-9.81f, Physics.gravity.y, 2);
	}

	[Fact]
	public void CleaningEverySystemEndsTheLevelOnceWithStarsCashAndProgress()
	{
		pcLevelLogic_CU logic = Level(null, "", l => Add<pcLevelEndConditionsChecker>(l));
		Heard heard = new Heard();
		Stub.Step(2);
		pcLevelPenaltySystem.Instance.IncurPenalty();
		pcLevelBonusSystem.Instance.IncurBonus();
		pcLevelBonusSystem.Instance.IncurBonus();
		// With grime cleaned but trash left, the level must not end yet.
		pcGrimeSystem.Instance._GrimeCleaned = 1;
		Stub.Step();
		Assert.False(logic.IsLevelEnding);
		pcTrashSystem.Instance.InstantClean();
		// Holding Use Tool keeps the level from ending even after all trash is cleaned; releasing
		// it lets the end go ahead.
		Pad.SetButton("Use Tool", true);
		Stub.Step(2);
		Assert.False(logic.IsLevelEnding);
		Pad.SetButton("Use Tool", false);
		Stub.Step();
		Assert.True(logic.IsLevelBeaten);
		// Two bonuses and one penalty, at the ±$10 each that the summary test shows, give 50 + 10
		// + 10 − 10 = 60 against 50.
		Assert.Contains("Log: Ending Level [Beaten!] with Stars: 2/2, Penalties 1, Bonuses 2, Cash: 60/50", Log);
		CLevelData data = logic.LevelData;
		Assert.Equal((true, false, 1, 2, 2), (data._IsBeaten, data._IsTutorial, data._PlayedTimesCount, data._StarsEarned, data._StarsAvailable));
		// A second end request changes nothing: cash stays 60 and "End" is heard only once.
		logic.TriggerLevelEnd(false);
		Assert.Equal(60, pcPersistentData.Instance._Cash);
		Assert.Equal(new[] { "Penalty", "Bonus", "Bonus", "End" }, heard.Got);
		Stub.Step(40);
		Assert.Equal("pcOverworld", ActiveScene);
	}

	[Fact]
	public void NextSceneFollowsTheDefinitionsEndBehaviourAndBeatenOverride()
	{
		pcLevelDefinition def = Def();
		pcLevelLogic_CU logic = Level(def);
		Stub.Step();
		// Sets the end behaviour, requests the transition, and checks the scene named in the log.
		void Next(pcLevelDefinition.ELevelEndBehavior inEnd, string inExpected)
		{
			def._OnLevelEnd = inEnd;
			logic.TransitionToNextScene();
			Assert.Contains("Log: pcLevelLogic_CU: Transitioning to next scene: " + inExpected, Log);
		}
		// Nothing logs an empty target.
		Next(pcLevelDefinition.ELevelEndBehavior.Nothing, "");
		(def._LevelEndGoToCustomSceneIfBeaten, def._LevelEndCustomSceneIfBeaten) = (true, "pcTutorialEnd");
		// While the level is not beaten, CustomScene goes to pcPrototypeEndScreen even though a
		// scene for the beaten case is set.
		Next(pcLevelDefinition.ELevelEndBehavior.CustomScene, "pcPrototypeEndScreen");
		logic.MarkLevelBeaten();
		// Once the level is beaten, the override picks pcTutorialEnd.
		Next(pcLevelDefinition.ELevelEndBehavior.CustomScene, "pcTutorialEnd");
		def._LevelEndGoToCustomSceneIfBeaten = false;
		Next(pcLevelDefinition.ELevelEndBehavior.ReturnToMainMenu, "pcMainMenu");
		Stub.Step(40);
		// The scene that actually loads is the first one requested. The later transition requests
		// do not replace it.
		Assert.Equal("pcPrototypeEndScreen", ActiveScene);
	}

	[Fact]
	public void PressingF4FiveTimesInARowBeatsTheLevelWithCashNotBelowZero()
	{
		pcLevelLogic_CU logic = Level();
		pcLevelPenaltySystem.Instance.IncurPenalty();
		// Each tap is one frame down and one frame up, so every press is a separate key-down.
		void Tap(KeyCode inKey, int inTimes) { for (int i = 0; i < inTimes; i++) { Input.SetKey(inKey, true); Stub.Step(); Input.SetKey(inKey, false); Stub.Step(); } }
		Tap(KeyCode.F4, 4);
		// A different key breaks the F4 run, so the next four F4 taps start a new count and do not
		// reach five.
		Tap(KeyCode.A, 1);
		Tap(KeyCode.F4, 4);
		Assert.False(logic.IsLevelEnding);
		// The fifth F4 in a row beats the level. Cash reads 0/0 despite the penalty, so it does
		// not drop below zero.
		Tap(KeyCode.F4, 1);
		Assert.Contains("Log: CHEAT Beating level!", Log);
		Assert.Contains("Log: Ending Level [Beaten!] with Stars: 0/2, Penalties 1, Bonuses 0, Cash: 0/0", Log);
		Assert.True(logic.IsLevelEnding && logic.LevelData._IsBeaten);
	}

	[Fact]
	public void IntroCutscenePlaysOnceAfterDelayUntilTheLevelIsBeaten()
	{
		pcLevelDefinition def = Def(d => d._IntroCutsceneID = "pcdiner_intro");
		pcCutscenePlayer_SingleSpeaker player = null;
		Action<GameObject> scene = l => { Add<pcLevelLogic_IntroCutsceneController>(l); player = C<pcCutscenePlayer_SingleSpeaker>(l, "Dialogue"); player._Speaker = Speaker(player.gameObject); };
		Level(def, "pcdiner_intro,Welcome\n", scene);
		// After 80 frames the intro has not started; by 120 it is playing with the localized line.
		Stub.Step(80);
		Assert.False(pcCutscene.IsCutscenePlaying);
		Stub.Step(40);
		Assert.Equal("Intro Cutscene [False]", pcCutscene.ActiveCutscene.name);
		Assert.Equal("Welcome", Said(player._Speaker));
		pcCutscene.ActiveCutscene.CutsceneEnd();
		Stub.Step(200);
		Assert.False(pcCutscene.IsCutscenePlaying);

		// Once the level is marked beaten, the rebuilt level plays no intro within 120 frames.
		pcPersistentData.Instance.GetLevelData("pcDiner")._IsBeaten = true;
		Level(def, "", scene);
		Stub.Step(120);
		Assert.Null(GameObject.Find("Intro Cutscene [True]"));
	}

	[Fact]
	public void PenaltiesAndBonusesCountAndAnnounceThemselves()
	{
		pcBonusCollectible coin = null;
		pcGrowingPlant plant = null;
		Level(null, "", l =>
		{
			coin = C<pcBonusCollectible>(l, "Coin", typeof(SphereCollider));
			coin.GetComponent<SphereCollider>().isTrigger = true;
			coin.transform.position = new Vector3(5f, 0f, 0f);
			plant = C<pcGrowingPlant>(l, "Plant");
			// The player carries the Player tag and a rigidbody without gravity, so it stays where
			// it is moved and can set off the coin's trigger.
			new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider)) { tag = "Player" }.GetComponent<Rigidbody>().useGravity = false;
		});
		Heard heard = new Heard();
		Stub.Step(2);
		pcLevelPenaltySystem.Instance.IncurPenalty();
		pcConfig.Instance.SetBool("GAME.PenaltiesEnabled", false);
		// With penalties disabled in config, this second penalty is not counted.
		pcLevelPenaltySystem.Instance.IncurPenalty();
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		// Moving the player onto the coin collects it and hides it. That counts as a bonus and
		// raises a Collected event.
		GameObject.Find("Player").transform.position = new Vector3(5f, 0f, 0f);
		Stub.Step(3);
		Assert.False(coin.gameObject.activeSelf);
		GameObject blob = new GameObject("Blob");
		// The blob is kept inactive, so the component added to it does not run Awake or Update.
		blob.SetActive(false);
		plant.SendMessage("MsgHitBySprayBlob", blob.AddComponent<pcPlayer_Tool_Sprayer_Blob>());
		// Hitting the plant twice yields one bonus and one Grown event. The bonus count of 2
		// covers the coin and the plant.
		plant.SendMessage("MsgHitBySprayBlob", blob.GetComponent<pcPlayer_Tool_Sprayer_Blob>());
		Assert.Equal(2, pcLevelBonusSystem.Instance._BonusCount);
		Assert.Equal(new[] { "Penalty", "Bonus", "Collected", "Bonus", "Grown" }, heard.Got);
	}

	/// <summary>The level-end prefab: the zoom-and-spin celebration with its face, and the summary canvas with three stars and a quote; a chair to wiggle.</summary>
	static GameObject EndPrefab(GameObject inLevel)
	{
		pcLevelEndSequence seq = C<pcLevelEndSequence>(inLevel, "LevelEnd");
		GameObject end = seq.gameObject;
		seq._VirtualCamera = C<CinemachineVirtualCamera>(end, "EndCam");
		seq._CameraAnchor = Child(end, "Anchor").transform;
		seq._CleanParticleHolder = seq._CameraCelebrationParticleHolder = Child(end, "Sparkles").transform;
		seq._CelebrationParticleHolder = C<ParticleSystem>(end, "Firecracker").transform;
		(seq._RightEye, seq._LeftEye, seq._Mouth) = (C<Image>(end, "RightEye").rectTransform, C<Image>(end, "LeftEye").rectTransform, C<Image>(end, "Mouth").rectTransform);
		seq._FaceTextCanvasGroup = C<CanvasGroup>(end, "Face");
		seq._FaceTextAnimator = C<Febucci.UI.TextAnimatorPlayer>(seq._FaceTextCanvasGroup.gameObject, "Text", typeof(TextMeshProUGUI));
		seq._FaceTextMeshPro = seq._FaceTextAnimator.GetComponent<TextMeshProUGUI>();
		seq._FaceTextMeshPro.text = "Well done!";
		seq._ScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Add<pcLevelEndStyle_ZoomAndSpin>(end)._EaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		C<pcLevelEnd_ObjectWiggle>(inLevel, "Chair").transform.position = new Vector3(3f, 0f, 4f);

		pcLevelEndCanvas canvas = C<pcLevelEndCanvas>(end, "EndCanvas");
		GameObject c = Child(canvas.gameObject, "Canvas", typeof(Canvas));
		canvas._pnlSummaryScreen = C<Image>(c, "Summary");
		canvas._SummaryScreenFirstButton = Child(c, "Continue", typeof(Button));
		(canvas._txtPlayTime, canvas._txtCashReward) = (C<TextMeshProUGUI>(c, "PlayTime"), C<TextMeshProUGUI>(c, "Cash"));
		canvas._StarsContainer = Child(c, "Stars").transform;
		// Three stars, each a Star object with a Fill image child. The summary test checks the
		// Fill of the first two and the third Star itself.
		for (int i = 0; i < 3; i++) C<Image>(Child(canvas._StarsContainer.gameObject, "Star"), "Fill");
		pcLevelEndCanvas_CharacterQuote quote = Add<pcLevelEndCanvas_CharacterQuote>(canvas.gameObject);
		quote._CharaterContrainer = Child(c, "Quote");
		(quote._txtSayText, quote._imgCharacterSprite) = (C<TextMeshProUGUI>(quote._CharaterContrainer, "Say"), C<Image>(quote._CharaterContrainer, "Portrait"));
		return end;
	}

	[Fact]
	public void EndCelebrationSpinsZoomsWigglesThenFaceSaysOutroLinesBeforeTheSummary()
	{
		GameObject end = null;
		Level(Def(d => d._OutroFaceCutsceneID = "outro"), "outro,Great job!\noutro,See you\n", l => end = EndPrefab(l));
		pcLevelEndSequence seq = end.GetComponent<pcLevelEndSequence>();
		GameObject summary = end.GetComponentInChildren<Canvas>(true).gameObject;
		Stub.Step();
		// Timeline after the end is triggered: camera priority 1000 at 60 frames; anchor turned
		// about 180° at 255; FOV 30 and the chair wiggled at 540; at 880 the face speaks the first
		// outro line.
		pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(false);
		Stub.Step(60);
		Assert.Equal(1000, seq._VirtualCamera.Priority);
		Stub.Step(195);
		Assert.InRange(seq._CameraAnchor.localEulerAngles.y, 170f, 190f);
		Stub.Step(285);
		Assert.Equal(30f, seq._VirtualCamera.m_Lens.FieldOfView);
		Assert.NotEqual(new Vector3(3f, 0f, 4f), GameObject.Find("Chair").transform.position);
		Stub.Step(340);
		Assert.Equal((Vector3.one, "Great job!"), (seq._Mouth.localScale, seq._FaceTextMeshPro.text));
		// Confirm advances the face to the next outro line. The summary canvas stays hidden until
		// the face is done, and appears 60 frames later.
		Press("Confirm");
		Stub.Step(20);
		Assert.Equal("See you", seq._FaceTextMeshPro.text);
		Assert.False(summary.activeSelf);
		Stub.Step(60);
		Assert.True(summary.activeSelf);
	}

	[Fact]
	public void SummaryShowsStarsCashLinesPlayTimeAndQuoteAndRetryReloadsTheLevel()
	{
		pcCutscene_CharacterDefinition_CU granny = ScriptableObject.CreateInstance<pcCutscene_CharacterDefinition_CU>();
		granny._WinCutsceneID = "granny_win";
		GameObject end = null;
		pcLevelLogic_CU logic = Level(Def(d => (d._OnLevelEnd, d._Character) = (pcLevelDefinition.ELevelEndBehavior.Nothing, granny)), "granny_win,Spotless!\n", l => end = EndPrefab(l));
		Stub.Step();
		pcLevelPenaltySystem.Instance.IncurPenalty();
		pcLevelBonusSystem.Instance.IncurBonus();
		pcLevelBonusSystem.Instance.IncurBonus();
		// One penalty, two bonuses and grime cleaned while trash remains.
		pcGrimeSystem.Instance.InstantClean();
		logic.TriggerLevelEnd(false);
		Stub.Step(960);
		pcLevelEndCanvas canvas = end.GetComponentInChildren<pcLevelEndCanvas>();
		Transform stars = canvas._StarsContainer;
		// The first star's fill shows and the second's does not. The third star is hidden, since
		// this level offers 2 stars.
		Assert.Equal((true, false, false), (stars.GetChild(0).GetChild(0).gameObject.activeSelf, stars.GetChild(1).GetChild(0).gameObject.activeSelf, stars.GetChild(2).gameObject.activeSelf));
		// $25 base, +10 for each of the two bonuses, −10 for the penalty: 25 + 10 + 10 − 10 = 35.
		Assert.Equal("Cash Reward: $25\n<color=green>+ $10</color>\n<color=green>+ $10</color>\n<color=red>- $10</color>\nTOTAL: $35\n", canvas._txtCashReward.text.Replace("\r", ""));
		Assert.Equal(("Play time: 15s", "Spotless!"), (canvas._txtPlayTime.text, canvas.GetComponent<pcLevelEndCanvas_CharacterQuote>()._txtSayText.text));
		Assert.Same(canvas._SummaryScreenFirstButton, Selected);
		Assert.DoesNotContain(Log, l => l.StartsWith("Error"));
		// Retry reloads pcDiner, which brings a new level-logic instance.
		canvas.OnRetryClick();
		Stub.Step(40);
		Assert.NotSame(logic, pcLevelLogic_CU.InstanceCU);
		Assert.Equal("pcDiner", ActiveScene);
	}

	/// <summary>The player with a tool manager holding a broom and a vacuum, and a sprayer still locked.</summary>
	static pcPlayer_ToolManager Tools(GameObject inLevel)
	{
		// The mover makes the tutorial able to switch player movement on and off.
		pcPlayer_ToolManager tools = C<pcPlayer_ToolManager>(inLevel, "Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(pcPlayer_MoverBase));
		tools.gameObject.tag = "Player";
		tools.GetComponent<Rigidbody>().useGravity = false;
		C<pcPlayer_Tool_Base>(tools.gameObject, "Broom")._ProgressBarColor = Color.red;
		C<pcPlayer_Tool_Base>(tools.gameObject, "Vacuum")._ProgressBarColor = Color.blue;
		// The sprayer comes with a blob prefab. It is the tool the unlock level hands out and the
		// one the tool wheel shows as locked.
		C<pcPlayer_Tool_Sprayer>(tools.gameObject, "Sprayer")._BlobPrefab = Stub.Prefab("Blob");
		return tools;
	}

	static pcLevelHUD_CU Hud(GameObject inLevel)
	{
		pcLevelHUD_CU hud = C<pcLevelHUD_CU>(inLevel, "HUD");
		GameObject c = Child(hud.gameObject, "Canvas", typeof(Canvas));
		(hud._txtTime, hud._txtToolName, hud._ToolProgressText, hud._txtExtraTasks) = (C<TextMeshProUGUI>(c, "Time"), C<TextMeshProUGUI>(c, "Tool"), C<TextMeshProUGUI>(c, "Percent"), C<TextMeshProUGUI>(c, "Tasks"));
		(hud._imgToolSprtie, hud._imgToolSprtieBackground, hud._ToolProgressBarFill, hud._ToolProgressBarBackground) = (C<Image>(c, "Icon"), C<Image>(c, "IconBack"), C<Image>(c, "Fill"), C<Image>(c, "BarBack"));
		(hud._ToolInfoContainer, hud._ExtraTasksContainer, hud._ControlsInfo, hud._ToolProgressBar) = (Child(c, "ToolInfo"), Child(c, "Extra"), Child(c, "Controls"), C<Slider>(c, "Bar"));
		// Both popup boxes carry a CanvasGroup, whose alpha the HUD test reads while the penalty
		// popup shows.
		hud._PenaltyBox = C<RectTransform>(c, "Penalty", typeof(CanvasGroup));
		hud._BonusBox = C<RectTransform>(c, "Bonus", typeof(CanvasGroup));
		return hud;
	}

	[Fact]
	public void HudShowsTimerToolAndTasksPopsPenaltiesAndHidesInCutscenesAndAtLevelEnd()
	{
		pcLevelHUD_CU hud = null;
		pcLevelLogic_CU logic = Level(Def(d => (d._HasExtraTasks, d._ExtraTasksTextID) = (true, "tasks")), "tasks,Feed the cat\n", l => { Tools(l); hud = Hud(l); });
		pcConfig.Instance.SetBool("HUD.ShowLevelTimer", true);
		pcConfig.Instance.SetBool("HUD.ShowControls", false);
		// At 60 frames per second, 3901 frames are about 65 s, which the timer shows as "1:05s".
		Stub.Step(3901);
		Assert.Equal(65f, pcLevelStats.Instance.LevelPlayDuration, 1);
		Assert.Equal(("1:05s", "Broom", "0%", "Feed the cat"), (hud._txtTime.text, hud._txtToolName.text, hud._ToolProgressText.text, hud._txtExtraTasks.text));
		Assert.False(hud._ControlsInfo.activeSelf);
		Press("Next Tool");
		// The progress bar fill takes the colour set on the active tool, blue for the vacuum.
		Assert.Equal(("Vacuum", Color.blue), (hud._txtToolName.text, hud._ToolProgressBarFill.color));
		pcLevelPenaltySystem.Instance.IncurPenalty();
		// The penalty box is fully visible 60 frames in and gone after 121.
		Stub.Step(60);
		Assert.Equal(1f, hud._PenaltyBox.GetComponent<CanvasGroup>().alpha);
		Stub.Step(61);
		Assert.False(hud._PenaltyBox.gameObject.activeSelf);
		pcCutscene cs = Cutscene("Talk");
		cs.CutsceneStart();
		Stub.Step();
		// While a cutscene plays, the HUD canvas is disabled; it comes back when the cutscene
		// ends.
		Assert.False(hud.GetComponentInChildren<Canvas>().enabled);
		cs.CutsceneEnd();
		Stub.Step();
		Assert.True(hud.GetComponentInChildren<Canvas>().enabled);
		logic.TriggerLevelEnd(false);
		Assert.False(hud.gameObject.activeSelf);
	}

	[Fact]
	public void ToolWheelShowsForASecondOnSwitchWithSelectedSlotOnTopAndLockedIcons()
	{
		pcLevelHUD_ToolWheel wheel = null;
		Sprite locked = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero);
		Level(null, "", l =>
		{
			Tools(l);
			wheel = C<pcLevelHUD_ToolWheel>(l, "Wheel", typeof(Canvas));
			(wheel._ToolWheel, wheel._LockedIcon) = (Child(wheel.gameObject, "Slots"), locked);
			for (int i = 0; i < 3; i++) C<Image>(Child(wheel._ToolWheel, "Slot" + i, typeof(Image)), "imgIcon");
		});
		Stub.Step(20);
		Assert.False(wheel._ToolWheel.activeSelf);
		Press("Next Tool");
		Transform slots = wheel._ToolWheel.transform;
		Assert.True(wheel._ToolWheel.activeSelf);
		// The selected vacuum slot, Slot1, becomes the last child, so it draws on top, and is
		// scaled to 1.5.
		Assert.Equal(("Slot1", 1.5f), (slots.GetChild(2).name, slots.GetChild(2).localScale.x));
		// Slot2 belongs to the still-locked sprayer and shows the locked icon.
		Assert.Same(locked, slots.Find("Slot2/imgIcon").GetComponent<Image>().sprite);
		Stub.Step(60);
		Assert.False(wheel._ToolWheel.activeSelf);
		// With the wheel turned off in config, switching tools no longer shows it.
		pcConfig.Instance.SetBool("HUD.ShowToolWheel", false);
		Stub.Step(20);
		Press("Next Tool");
		Assert.False(wheel._ToolWheel.activeSelf);
	}

	static pcLevelPauseMenu_CU PauseMenu(GameObject inLevel)
	{
		pcLevelPauseMenu_CU menu = C<pcLevelPauseMenu_CU>(inLevel, "PauseMenu");
		menu._MainCanvasGroup = C<CanvasGroup>(menu.gameObject, "Canvas", typeof(Canvas));
		menu._FirstSelectButton = Child(menu._MainCanvasGroup.gameObject, "Continue", typeof(Button));
		menu._ConfirmPromptGO = Child(menu._MainCanvasGroup.gameObject, "Confirm", typeof(CanvasGroup));
		menu._ConfirmPrompt_NoButton = Child(menu._ConfirmPromptGO, "No", typeof(Button));
		return menu;
	}

	[Fact]
	public void PauseMenuStopsTimeConfirmsRestartAndQuitAndOnlyOneMenuServes()
	{
		pcLevelPauseMenu_CU menu = null, extra = null;
		pcLevelLogic_CU logic = Level(null, "", l => { menu = PauseMenu(l); extra = PauseMenu(l); });
		Heard heard = new Heard();
		// The second pause menu is switched off at build time, so only one menu serves.
		Assert.False(extra.gameObject.activeSelf);
		Stub.Step();
		Press("Pause");
		// Pausing stops time, shows the canvas and blocks level logic updates.
		Assert.Equal((0f, true, false), (Time.timeScale, menu._MainCanvasGroup.gameObject.activeSelf, pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate()));
		Assert.Same(menu._FirstSelectButton, Selected);
		Press("Pause");
		Assert.Equal((1f, false), (Time.timeScale, menu._MainCanvasGroup.gameObject.activeSelf));
		Assert.Equal(new[] { "Pause True", "Pause False" }, heard.Got);
		menu.Show();
		// Restart first asks for confirmation: the main canvas stops taking input and focus moves
		// to No.
		menu.OnRestartClick();
		Assert.False(menu._MainCanvasGroup.interactable);
		Assert.Same(menu._ConfirmPrompt_NoButton, Selected);
		menu.OnConfirmPromptNo();
		Assert.True(menu._MainCanvasGroup.interactable && !menu._ConfirmPromptGO.activeSelf);
		menu.OnRestartClick();
		// Confirming the restart reloads the level, which is why the menu is found again
		// afterwards.
		menu.OnConfirmPromptYes();
		Stub.Step(40);
		Assert.NotSame(logic, pcLevelLogic_CU.InstanceCU);

		menu = Find<pcLevelPauseMenu_CU>();
		Stub.Step();
		menu.Show();
		menu.OnQuitClick();
		// Confirming quit unpauses, skips stats and saving, and returns to pcOverworld with no
		// cash earned.
		menu.OnConfirmPromptYes();
		Assert.Equal((false, 1f), (pcLevelPauseMenu.IsShowing, Time.timeScale));
		Assert.Contains("Log: Player quitting level, skipping calculating stats and saving", Log);
		Stub.Step(40);
		Assert.Equal(("pcOverworld", 0), (ActiveScene, pcPersistentData.Instance._Cash));
	}

	[Fact]
	public void TutorialWalksMovementBroomAndVacuumStepsThenEndsTheLevelBeaten()
	{
		pcTutorial_01_Logic tut = null;
		pcTutorial_01_ControlModePicker picker = null;
		GameObject player = null;
		Level(Def(d => d._IsTutorialLevel = true), "", l =>
		{
			player = Tools(l).gameObject;
			C<pcPlayer_Tool_Vacuum>(player, "RealVacuum");
			tut = C<pcTutorial_01_Logic>(l, "Tutorial");
			tut._StartCamera = C<CinemachineVirtualCamera>(l, "StartCam");
			(tut._InitialCutscene, tut._BroomCutscene, tut._VacuumCutscene, tut._EndCutscene) = (Cutscene("Initial"), Cutscene("Broom"), Cutscene("Vacuum"), Cutscene("End"));
			tut._Movement_Target = C<BoxCollider>(l, "Target");
			tut._Movement_Target.isTrigger = true;
			tut._Movement_Target.transform.position = new Vector3(5f, 0f, 0f);
			(tut._Controls_Move, tut._Controls_UseBroom, tut._Controls_UseVacuum) = (Child(l, "Move"), Child(l, "UseBroom"), Child(l, "UseVacuum"));
			(tut._TrashSpawner, tut._CollectionBin) = (Child(l, "Spawner"), Child(l, "Bin"));
			tut._Broom_Target_CollisionTracker = C<CCollisionTracker>(l, "BroomTarget", typeof(BoxCollider));
			tut._Broom_Target_CollisionTracker.GetComponent<BoxCollider>().isTrigger = true;
			tut._Broom_Target_CollisionTracker.transform.position = new Vector3(-5f, 0f, 0f);
			picker = C<pcTutorial_01_ControlModePicker>(l, "Picker", typeof(Canvas));
			picker._HideOnAwake = true;
		});
		pcPlayer_MoverBase mover = player.GetComponent<pcPlayer_MoverBase>();
		// At build time the mover is off and no vacuum tool is found among the player's active
		// children.
		Assert.False(mover.enabled || player.GetComponentInChildren<pcPlayer_Tool_Vacuum>());
		Stub.Step(185);
		Assert.Same(tut._InitialCutscene, pcCutscene.ActiveCutscene);
		// By 185 frames the initial cutscene plays and the tutorial is already marked completed.
		Assert.True(mover.enabled && pcPersistentData.Instance._HasCompletedTutorial);
		tut._InitialCutscene.CutsceneEnd();
		Stub.Step(65);
		// After the cutscene, the control picker shows and movement is frozen until a mode is
		// picked.
		Assert.True(picker.IsShowing && !mover.enabled);
		picker.OnPickSimple();
		Assert.True(pcConfig.Instance.GetBool("GAME.SimpleControls", false));
		Stub.Step(35);
		Assert.True(mover.enabled);

		// Reaching the movement target starts the broom step.
		player.transform.position = new Vector3(5f, 0f, 0f);
		Stub.Step(65);
		Assert.Same(tut._BroomCutscene, pcCutscene.ActiveCutscene);
		tut._BroomCutscene.CutsceneEnd();
		Assert.True(tut._TrashSpawner.activeSelf);
		for (int i = 0; i < 10; i++)
		{
			Rigidbody trash = new GameObject("Trash", typeof(Rigidbody), typeof(SphereCollider)).GetComponent<Rigidbody>();
			(trash.isKinematic, trash.transform.position) = (true, new Vector3(-5f, 0f, 0f));
			Stub.Step(2);
			// Each trash piece lands in the broom target. The target stays active until the tenth.
			Assert.Equal(i < 9, tut._Broom_Target_CollisionTracker.gameObject.activeSelf);
		}
		Stub.Step(65);
		Assert.Same(tut._VacuumCutscene, pcCutscene.ActiveCutscene);
		// The vacuum step shows the bin and unlocks the vacuum tool.
		Assert.True(tut._CollectionBin.activeSelf && player.GetComponent<pcPlayer_ToolManager>().UnlockedToolList.Exists(t => t is pcPlayer_Tool_Vacuum));
		tut._VacuumCutscene.CutsceneEnd();
		// Cleaning all trash leads to the end cutscene, and ending it ends the level as a beaten
		// tutorial.
		pcTrashSystem.Instance.InstantClean();
		Stub.Step(65);
		tut._EndCutscene.CutsceneEnd();
		CLevelData data = pcLevelLogic_CU.InstanceCU.LevelData;
		Assert.True(pcLevelLogic_CU.InstanceCU.IsLevelEnding && data._IsBeaten && data._IsTutorial);
	}

	[Fact]
	public void ToolUnlockLevelUnlocksAndEquipsToolShowsItAndEndsAfterItsSystemIsClean()
	{
		pcUnlockLevel_Logic unlock = null;
		pcUnlockLevel_ToolScreen screen = null;
		pcLevelHUD_CU hud = null;
		Level(null, "", l =>
		{
			pcPlayer_ToolManager tools = Tools(l);
			hud = Hud(l);
			Add<pcSprayerSystem>(l)._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			unlock = C<pcUnlockLevel_Logic>(l, "Unlock");
			(unlock._UnlockTool, unlock._StartCamera, unlock._InitialCutscene) = (tools.GetComponentInChildren<pcPlayer_Tool_Sprayer>(), C<CinemachineVirtualCamera>(l, "StartCam"), Cutscene("Initial"));
			pcUnlockLevel_Logic_CompletionChecker checker = Add<pcUnlockLevel_Logic_CompletionChecker>(unlock.gameObject);
			checker._EndCutscene = Cutscene("End");
			// Ending the end cutscene calls OnEndCutsceneFinished, which finishes the level.
			checker._EndCutscene._OnEndEvent.AddListener(c => unlock.OnEndCutsceneFinished());
			screen = Add<pcUnlockLevel_ToolScreen>(unlock.gameObject);
			screen._Canvas = C<Canvas>(unlock.gameObject, "ToolScreen");
			screen._PreviewContainer = C<RectTransform>(screen._Canvas.gameObject, "Preview");
			// Ending the initial cutscene opens the tool screen.
			unlock._InitialCutscene._OnEndEvent.AddListener(c => screen.Show());
		});
		// The sprayer is unlocked in persistent data as soon as the level is built, and the start
		// camera has priority 1000.
		Assert.Equal((true, 1000), (pcPersistentData.Instance._Tools._SprayerUnlocked, unlock._StartCamera.Priority));
		Stub.Step(185);
		// By 185 frames the sprayer is equipped and the start camera is released to priority 0.
		Assert.Equal((unlock._UnlockTool, 0), (Find<pcPlayer_ToolManager>().ActiveTool, unlock._StartCamera.Priority));
		unlock._InitialCutscene.CutsceneEnd();
		// While the tool screen shows, the HUD is hidden.
		Assert.False(hud.gameObject.activeSelf);
		Stub.Step(150);
		Assert.Equal(Vector3.one, screen._PreviewContainer.localScale);
		Stub.Step(300);
		// 450 frames after it opens, the tool screen is gone and the HUD is back.
		Assert.True(hud.gameObject.activeSelf && !screen._Canvas.gameObject.activeSelf);

		pcSprayerSystem.Instance.InstantClean();
		// Cleaning the sprayer system starts the end cutscene within 65 frames.
		Stub.Step(65);
		pcCutscene.ActiveCutscene.CutsceneEnd();
		CLevelData data = pcLevelLogic_CU.InstanceCU.LevelData;
		// An unlock level records 1 of 1 stars, one play, and counts as a beaten tutorial.
		Assert.Equal((1, 1, 1, true, true), (data._StarsEarned, data._StarsAvailable, data._PlayedTimesCount, data._IsTutorial, data._IsBeaten));
		Stub.Step(40);
		Assert.Equal("pcOverworld", ActiveScene);
	}
}
