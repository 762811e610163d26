// Area 17 (world): the 3D overworld and the phone-style app scene (map, level select, avatar, tools shop, achievements).
using System;
using System.IO;
using System.Linq;
using PC;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CutsceneTests;

public class WorldTests : EngineTest
{
	static pcPersistentData Save => pcPersistentData.Instance;
	/// <summary>
	/// Clears the static requests-plus flag before the base teardown, so a value set in one test
	/// does not carry into the next; statics outlive the scenes each test builds.
	/// </summary>
	public override void Dispose() { pcAppScene_PanelManager.sLastLoadWasRequestsPlus = false; base.Dispose(); }

	/// <summary>
	/// Child object built by DecorTests with the given component types; the overworld and app
	/// builders pass a null parent for top-level objects.
	/// </summary>
	static GameObject Go(GameObject inParent, string inName, params Type[] inTypes) => DecorTests.Child(inParent, inName, inTypes);
	/// <summary>
	/// Adds T to a fresh child named inName and returns the component; most UI helpers below build
	/// on this.
	/// </summary>
	static T Ct<T>(GameObject inParent, string inName) where T : Component => Go(inParent, inName).AddComponent<T>();
	/// <summary>
	/// A one-clip list over a one-second mono clip (44100 samples at 44100 Hz), so Playing has
	/// exactly one clip to check.
	/// </summary>
	static CAudioClipList Sfx(string inName) => new CAudioClipList { _Clips = new[] { AudioClip.Create(inName, 44100, 1, 44100, false) } };
	/// <summary>
	/// Looks only at the first clip, which is the only one Sfx creates.
	/// </summary>
	static bool Playing(CAudioClipList inSfx) => TrashTests.Playing(inSfx._Clips[0]);
	/// <summary>
	/// A textureless 1x1 sprite; only its name matters, because the tests compare sprite names.
	/// </summary>
	static Sprite Pic(string inName) { Sprite s = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero); s.name = inName; return s; }
	static Image Img(GameObject inParent, string inName) => Ct<Image>(inParent, inName);
	/// <summary>
	/// The Button sits on an Image object so it has a target graphic; the tool test reads
	/// buy.image.sprite to tell the OK and Bad states apart.
	/// </summary>
	static Button Btn(GameObject inParent, string inName) => Img(inParent, inName).gameObject.AddComponent<Button>();
	static TextMeshProUGUI Txt(GameObject inParent, string inName) => Ct<TextMeshProUGUI>(inParent, inName);
	/// <summary>
	/// A path that does not exist under inRoot makes Find return null and this line throw, so a
	/// missing object fails the test right here.
	/// </summary>
	static string Text(Transform inRoot, string inPath) => inRoot.Find(inPath).GetComponent<TextMeshProUGUI>().text;

	/// <summary>
	/// The level's name and ID are both inID, and its WIP display name is inID + " WIP"; the marker
	/// test expects exactly that text on unlocked titles.
	/// </summary>
	static pcLevelDefinition Level(string inID)
	{
		pcLevelDefinition def = ScriptableObject.CreateInstance<pcLevelDefinition>();
		def.name = def._LevelID = inID;
		def._WipDisplayName = inID + " WIP";
		return def;
	}

	/// <summary>The boot scene's engine object with the level data given as (id, stars, beaten).</summary>
	static void Engine(params (string, int, bool)[] inLevels) => Begin("pcBoot", () =>
	{
		// The string table holds the texts the assertions read, such as "Diner", "Greasy spoon"
		// and "Broom size", plus the "{0} of {1}" format behind the avatar's "1 of 2".
		GameObject engine = DecorTests.Engine(DecorTests.Skin("Gold"), DecorTests.cLines + "pcDiner_Name,Diner\npcDiner_Desc,Greasy spoon\npcMuseum_Name,Museum\nTools_Broom,Broom\n"
			+ "Diner_Request,Clean my diner\nChef_Name,Chef\nAppScene_Avatar_Available,{0} of {1}\nTools_Broom_Size,Broom size\n");
		// Managers that the overworld and app scenes look up while they load.
		foreach (Type t in new[] { typeof(pcSoundManager), typeof(pcQuestPersistentData), typeof(pcSaveGameManager), typeof(pcFontSwapLibrary), typeof(pcTextPreparer) })
			engine.AddComponent(t);
		// Registers the loader scene so that level and menu transitions can finish inside the
		// stepped frames.
		Stub.RegisterScene("pcSceneLoader", Scenes.BuildSceneLoader);
		// Each tuple sets stars earned and the beaten flag, with stars available fixed at 5, so
		// ("pcDiner", 3, true) is a beaten level with 3 of 5 stars.
		foreach ((string id, int stars, bool beaten) in inLevels)
		{
			// The tuple assignment below writes into this record, and later tests read the same
			// values back through Save.
			CLevelData data = engine.GetComponent<pcPersistentData>().GetLevelData(id);
			(data._StarsEarned, data._StarsAvailable, data._IsBeaten) = (stars, 5, beaten);
		}
	});

	/// <summary>A marker as the overworld holds it: trigger, mesh, highlight and light, and its title and stars canvas.</summary>
	static pcOverWorld_LevelMarker Marker(string inID, float inX)
	{
		// Trigger box at (inX, 0, 0); Stand moves the player to the same point so the two
		// colliders overlap.
		GameObject go = new GameObject(inID, typeof(BoxCollider));
		(go.GetComponent<BoxCollider>().isTrigger, go.transform.position) = (true, new Vector3(inX, 0f, 0f));
		// The mesh starts with a plain lit material; the marker test expects to find the "Marker"
		// shader here afterwards, taken from _OverWorldMarkerShader.
		Ct<MeshRenderer>(go, "Mesh").sharedMaterial = new Material(Shader.Find("Lit"));
		pcOverWorld_LevelMarker marker = go.AddComponent<pcOverWorld_LevelMarker>();
		(marker._LevelDefinition, marker._SelectWithMouse, marker._OverWorldMarkerShader) = (Level(inID), false, Shader.Find("Marker"));
		(marker._HighlightGO, marker._Highlight_Light) = (Go(go, "Highlight"), Ct<Light>(go, "Light"));
		// The star panel holds one Full and one Empty template; the marker test expects their
		// "(Clone)" copies, one star for each star available.
		pcOverWorld_LevelMarkerProgressCanvas progress = go.AddComponent<pcOverWorld_LevelMarkerProgressCanvas>();
		// Assigns _Transform and takes its GameObject in one expression, so the title and stars
		// are parented under the canvas.
		GameObject canvas = (progress._Transform = Ct<Canvas>(go, "Canvas").transform).gameObject;
		(progress._LevelTitle, progress._pnlStars) = (Txt(canvas, "Title"), Img(canvas, "Stars"));
		(progress._StarFilled, progress._StarUnfilled) = (Img(progress._pnlStars.gameObject, "Full"), Img(progress._pnlStars.gameObject, "Empty"));
		return marker;
	}

	/// <summary>The overworld: camera, event system, music, the player, the info panel, the logic with its dialogs, one marker a level
	/// (10 m apart; a leading '+' unlocks it in New Game+).</summary>
	static void Overworld(params string[] inLevels) => Begin("pcOverworld", () =>
	{
		// Tagged so that Camera.main finds it.
		Go(null, "Main Camera", typeof(Camera)).tag = "MainCamera";
		Go(null, "EventSystem", typeof(EventSystem));
		// A 60-second clip (44100 * 60 samples at 44100 Hz), long enough to still be the running
		// theme when the delete test checks the music.
		Ct<pcMusicPlayer>(null, "Music")._AudioClip = AudioClip.Create("Theme", 44100 * 60, 1, 44100, false);
		// Kinematic body with a box collider, starting at x = -10, ten metres before the first
		// marker, so it touches no marker until Stand moves it.
		Rigidbody player = Go(null, "Player", typeof(BoxCollider)).AddComponent<Rigidbody>();
		(player.tag, player.isKinematic, player.transform.position) = ("Player", true, new Vector3(-10f, 0f, 0f));
		pcOverWorld_LevelInfoCanvas info = Go(null, "LevelInfo", typeof(Canvas), typeof(CanvasGroup)).AddComponent<pcOverWorld_LevelInfoCanvas>();
		(info._InfoPanel, info._BeatenIcon) = (Img(info.gameObject, "Panel"), Go(info.gameObject, "Beaten"));
		(info._txtName, info._txtDesc) = (Txt(info.gameObject, "Name"), Txt(info.gameObject, "Desc"));
		// Each of the three icon panels gets its own "Icons" image as _Panel, and that image gets
		// one "Icon" child.
		foreach (pcOverWorld_LevelInfoCanvas.CIconPanel panel in new[] { info._pnlQuestIconsPanel, info._pnlRaceIconsPanel, info._pnlDecorIconsPanel })
			Img((panel._Panel = Img(info.gameObject, "Icons")).gameObject, "Icon");
		pcOverWorld_Logic logic = Ct<pcOverWorld_Logic>(null, "Logic");
		// The dialog is assigned inside the call, and its "Yes" button becomes the dialog's first
		// selected button.
		logic._DeleteLevelProgressConfirmCanvas_FirstButton = Btn((logic._DeleteLevelProgressConfirmCanvas = Ct<CanvasGroup>(logic.gameObject, "DeleteConfirm")).gameObject, "Yes");
		// The picker's "Normal" button; the New Game+ part of the first test expects it to be
		// selected once the picker opens.
		Btn((logic._LevelModePickerCanvas = Ct<CanvasGroup>(logic.gameObject, "ModePicker")).gameObject, "Normal");
		(logic._DeleteLevelProgressConfirmCanvasShowSFX, logic._DeleteLevelProgressConfirmCanvas_YesSFX) = (Sfx("Show"), Sfx("Yes"));
		(logic._DeleteLevelProgressConfirmCanvas_NoSFX, logic._UnlockLevelsCheatActivatedSFX) = (Sfx("No"), Sfx("Cheat"));
		// Markers sit 10 m apart at x = 0, 10, 20 and so on. A leading '+' sets
		// _UnlockOnNewGamePlus and is trimmed from the ID, so "+pcMoon" at index 1 becomes marker
		// pcMoon at x = 10 with the flag set.
		for (int i = 0; i < inLevels.Length; i++)
			Marker(inLevels[i].TrimStart('+'), 10f * i)._UnlockOnNewGamePlus = inLevels[i][0] == '+';
	});

	static pcOverWorld_Logic Logic => Find<pcOverWorld_Logic>();
	/// <summary>
	/// Finds a marker by its GameObject name, which Marker sets to the level ID.
	/// </summary>
	static pcOverWorld_LevelMarker M(string inID) => GameObject.Find(inID).GetComponent<pcOverWorld_LevelMarker>();
	/// <summary>
	/// Teleports the player, then runs two frames so the trigger and the overworld logic can react
	/// before the caller presses anything.
	/// </summary>
	static void Stand(float inX) { GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(inX, 0f, 0f); Stub.Step(2); }

	[Fact]
	public void OverworldSavesOnLoadAndEntersTheMarkerThePlayerStandsOn()
	{
		// pcDiner is beaten with 3 stars, so it is unlocked and enterable.
		Engine(("pcDiner", 3, true));
		// Cash set before the overworld loads; the save written on load must contain this value.
		Save._Cash = 33;
		Overworld("pcDiner", "pcAirport");
		Stub.Step();
		// The save is JSON under persistentDataPath/saves/slot_main.sav, and one frame after
		// loading it already holds "_Cash":33.
		Assert.Contains("\"_Cash\":33", File.ReadAllText(Path.Combine(Application.persistentDataPath, "saves", "slot_main.sav")));
		Stand(10f);
		Press("Crow Action");
		Assert.Equal("pcOverworld", ActiveScene);
		Stand(0f);
		// The sandbox flag is set beforehand; entering a level the normal way must clear it, as
		// the assertion after the load checks.
		pcEngineObject.sIsSandboxMode = true;
		Press("Crow Action");
		Stub.Step(50);
		Assert.Equal(("pcDiner", false), (ActiveScene, pcEngineObject.sIsSandboxMode));

		// Once the game is beaten, only markers with the New Game+ flag unlock: pcMoon does and
		// pcCamping stays locked.
		Save._HasBeatenGame = true;
		Overworld("pcDiner", "+pcMoon", "pcCamping");
		Assert.True(M("pcMoon")._IsUnlocked && !M("pcCamping")._IsUnlocked);
		Stand(0f);
		// With the game beaten, entering a marker opens the mode picker instead of loading; after
		// 40 frames the picker is fully visible, "Normal" is selected, and the scene has not
		// changed.
		Press("Crow Action");
		Stub.Step(40);
		Assert.Equal((1f, "Normal", "pcOverworld"), (Logic._LevelModePickerCanvas.alpha, EventSystem.current.currentSelectedGameObject.name, ActiveScene));
		// Choosing sandbox in the picker loads the level with the sandbox flag set.
		Logic.OnLevelModePickerClickSandbox();
		Stub.Step(50);
		Assert.Equal(("pcDiner", true), (ActiveScene, pcEngineObject.sIsSandboxMode));
	}

	[Fact]
	public void DeletingALevelsProgressAsksThenResetsItAndItsQuests()
	{
		Engine(("pcDiner", 3, true));
		// A finished quest tied to pcDiner; confirming the delete must remove it along with the
		// stars.
		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		Overworld("pcDiner");
		pcOverWorld_Logic logic = Logic;
		CanvasGroup confirm = logic._DeleteLevelProgressConfirmCanvas;
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Stand(0f);
		pcOverWorld_LevelInfoCanvas info = Find<pcOverWorld_LevelInfoCanvas>();
		// The info canvas fills in the localized name and description and shows the beaten icon
		// for the marker the player stands on.
		Assert.Equal(("Diner", "Greasy spoon", true), (info._txtName.text, info._txtDesc.text, info._BeatenIcon.activeSelf));
		// Cancel on a marker opens the delete dialog and plays its show sound.
		Press("Cancel");
		Assert.True(confirm.gameObject.activeSelf && Playing(logic._DeleteLevelProgressConfirmCanvasShowSFX));
		// After 70 frames the music has stopped and the info panel has slid to x = 800.
		Stub.Step(70);
		Assert.False(music.isPlaying);
		Assert.Equal(800f, Find<pcOverWorld_LevelInfoCanvas>()._InfoPanel.rectTransform.anchoredPosition.x);

		// Declining brings the music back at the sound manager's music volume, returns the panel
		// to x = 0 and leaves the 3 stars untouched.
		logic.OnDeleteLevelProgressConfirmClickNo();
		Stub.Step(70);
		Assert.True(!confirm.gameObject.activeSelf && music.isPlaying && music.volume == pcSoundManager.Instance.MusicVolumeFloat);
		Assert.Equal(0f, Find<pcOverWorld_LevelInfoCanvas>()._InfoPanel.rectTransform.anchoredPosition.x);
		Assert.Equal(3, Save.GetLevelData("pcDiner")._StarsEarned);

		// Re-opens the dialog and confirms: stars drop to 0 while the level stays beaten, and the
		// quest record is gone.
		Press("Cancel");
		logic.OnDeleteLevelProgressConfirmClickYes();
		Assert.True(!confirm.gameObject.activeSelf && Playing(logic._DeleteLevelProgressConfirmCanvas_YesSFX) && !Playing(logic._DeleteLevelProgressConfirmCanvas_NoSFX));
		Assert.Equal((0, true), (Save.GetLevelData("pcDiner")._StarsEarned, Save.GetLevelData("pcDiner")._IsBeaten));
		Assert.Null(pcQuestPersistentData.Instance.GetQuestData("q1"));

		// After 20 frames the dialog is opened again, and the pause-menu event with false must
		// close it.
		Stub.Step(20);
		Press("Cancel");
		pcEventSystem.Execute<ILevelPauseMenu>(null, (p, e) => p.OnLevelPauseMenu(false));
		Assert.False(confirm.gameObject.activeSelf);
	}

	[Fact]
	public void CheatsUnlockEveryMarkerAndTheCrowHouseIsOneButtonAway()
	{
		// No level data, so no marker starts unlocked.
		Engine();
		Overworld("pcDiner", "pcAirport");
		// A one-key skip sequence, K, so a single key press completes it.
		pcEngineObject.Instance._LevelSkipCodeSequence = new[] { KeyCode.K };
		// Holds the key for one frame and releases it for another, so the logic sees a full press
		// and release.
		void Key(KeyCode inKey) { Input.SetKey(inKey, true); Stub.Step(); Input.SetKey(inKey, false); Stub.Step(); }
		// Outside a development build, F7 and F9 unlock nothing.
		Key(KeyCode.F7);
		Key(KeyCode.F9);
		Assert.False(M("pcDiner")._IsUnlocked || M("pcAirport")._IsUnlocked);
		// In a development build F7 unlocks every marker and plays the cheat sound.
		Application.isDevelopmentBuild = true;
		Key(KeyCode.F7);
		Assert.True(M("pcDiner")._IsUnlocked && M("pcAirport")._IsUnlocked && Playing(Logic._UnlockLevelsCheatActivatedSFX));
		// Chained assignment: both the build flag and pcAirport's unlock go back to false.
		Application.isDevelopmentBuild = M("pcAirport")._IsUnlocked = false;
		// The skip sequence unlocks pcAirport even without a development build.
		Key(KeyCode.K);
		Assert.True(M("pcAirport")._IsUnlocked);

		// Waits 60 frames before the objectives button, which then takes the player to the crow
		// house within 50 frames.
		Stub.Step(60);
		Press("ShowLevelObjectives");
		Stub.Step(50);
		Assert.Equal("pcCrowHouse", ActiveScene);
	}

	[Fact]
	public void MarkersShowTheirStateTitleStarsHighlightAndLinks()
	{
		pcOverWorld_Edge Edge(string inFrom, string inTo)
		{
			// The edge object is named "from-to" and links the two markers found by ID.
			pcOverWorld_Edge edge = Ct<pcOverWorld_Edge>(null, inFrom + "-" + inTo);
			(edge._From, edge._To, edge._LockedMeshMaterial) = (M(inFrom), M(inTo), new Material(Shader.Find("Dashed")));
			(edge._UnlockedGameObject, edge._LockedGameObject) = (Go(edge.gameObject, "Open"), Go(edge.gameObject, "Shut"));
			(edge._MeshToUpdate, edge._SpriteContainerToUpdate) = (Ct<MeshRenderer>(edge.gameObject, "Path").gameObject, Ct<SpriteRenderer>(edge.gameObject, "Arrow").gameObject);
			return edge;
		}
		Engine(("pcDiner", 3, true));
		Overworld("pcDiner", "pcAirport", "pcMuseum");
		pcOverWorld_Edge open = Edge("pcDiner", "pcAirport"), shut = Edge("pcAirport", "pcMuseum");
		// Thirty frames let markers, edges and star rows set themselves up from the saved
		// progress.
		Stub.Step(30);

		// Beating pcDiner unlocks pcAirport, but pcMuseum stays locked because pcAirport is not
		// beaten.
		Assert.True(M("pcDiner")._IsBeaten && M("pcAirport")._IsUnlocked && !M("pcMuseum")._IsUnlocked);
		// The edge out of a beaten level shows its open object; the edge out of an unbeaten one
		// shows its shut object.
		Assert.True(open._UnlockedGameObject.activeSelf && !open._LockedGameObject.activeSelf && !shut._UnlockedGameObject.activeSelf && shut._LockedGameObject.activeSelf);
		// A locked edge gets the dashed material on its path and a red arrow.
		Assert.Equal(("Dashed", Color.red), (shut._MeshToUpdate.GetComponent<Renderer>().sharedMaterial.shader.name, shut._SpriteContainerToUpdate.GetComponent<SpriteRenderer>().color));
		Material diner = M("pcDiner").transform.Find("Mesh").GetComponent<Renderer>().sharedMaterial;
		Assert.Equal(("Marker", 1), (diner.shader.name, diner.GetInt("_IsUnlocked")));
		// Unlocked markers show the WIP name and the locked one shows "?????".
		Assert.Equal(new[] { "pcDiner WIP", "pcAirport WIP", "?????" }, new[] { "pcDiner", "pcAirport", "pcMuseum" }.Select(id => Text(M(id).transform, "Canvas/Title")));
		// 3 of 5 stars gives three active Full clones followed by two Empty clones.
		Assert.Equal(new[] { "Full(Clone)", "Full(Clone)", "Full(Clone)", "Empty(Clone)", "Empty(Clone)" },
			M("pcDiner").transform.Find("Canvas/Stars").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));

		// Standing on the marker for 30 frames turns on its highlight and light and gives the
		// material a nonzero emission colour.
		Stand(0f);
		Stub.Step(30);
		Assert.True(M("pcDiner")._HighlightGO.activeSelf && M("pcDiner")._Highlight_Light.intensity > 0f && diner.GetColor("_EmissionColor").r > 0f);
	}

	/// <summary>The app scene: the panels made by inPanels (tabs under "Nav"), then the panel manager.</summary>
	static pcAppScene_PanelManager App(Action<GameObject> inPanels)
	{
		Go(null, "EventSystem", typeof(EventSystem));
		// The root holds the Canvas and the CanvasGroup; the quit test reads the group's
		// interactable flag.
		GameObject root = Go(null, "App", typeof(Canvas), typeof(CanvasGroup));
		// Nav is created before the panels because Panel puts each tab button under it.
		Go(root, "Nav", typeof(CanvasGroup));
		inPanels(root);
		// Added last so the panels and tabs already exist when the manager starts.
		pcAppScene_PanelManager manager = root.AddComponent<pcAppScene_PanelManager>();
		manager._NavigationCanvasGroup = root.transform.Find("Nav").GetComponent<CanvasGroup>();
		(manager._PanelButtonSprite_Active, manager._PanelButtonSprite_Inactive, manager._ChangePanelSFX) = (Pic("On"), Pic("Off"), Sfx("Swipe"));
		return manager;
	}

	/// <summary>A panel with its labelled tab button and notification icon, the content given, and its logic T.</summary>
	static T Panel<T>(GameObject inRoot, string inName, Action<GameObject> inContent = null) where T : Component
	{
		pcAppScene_Panel panel = Ct<pcAppScene_Panel>(inRoot, inName);
		// The tab is named inName + "Tab" under Nav; the tests look tabs up by that name.
		panel._ActivationButton = Btn(inRoot.transform.Find("Nav").gameObject, inName + "Tab");
		Txt(panel._ActivationButton.gameObject, "Label").text = inName;
		panel._ButtonNotificationIcon = Go(panel._ActivationButton.gameObject, "New");
		inContent?.Invoke(panel.gameObject);
		// Returns the panel itself when T is pcAppScene_Panel, reuses a T the content added, and
		// otherwise adds T.
		return panel.GetComponent<T>() ?? panel.gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Null while no panel is current.
	/// </summary>
	static string Open => Find<pcAppScene_PanelManager>().CurrentPanel?.name;

	[Fact]
	public void AppSwitchesUnlockedPanelsShowsMoneyAndPrestigeAndQuits()
	{
		// Two beaten levels with 7 stars in total; with _EnableUpdateA off, the Update tab must
		// stay hidden.
		Engine(("pcDiner", 4, true), ("pcAirport", 3, true));
		(Save._Cash, pcEngineObject.Instance._EnableUpdateA) = (120, false);
		pcAppScene_PanelManager app = null;
		RectTransform star = null;
		Begin("pcAppScene", () =>
		{
			app = App(root =>
			{
				Panel<pcAppScene_PanelLogicBase>(root, "Map");
				// A New Game+ panel while the game is not beaten: its tab label becomes "??????"
				// and the tab is not clickable.
				Panel<pcAppScene_Panel>(root, "Plus")._IsNewGamePlus = true;
				Panel<pcAppScene_PanelLogicBase>(root, "Avatar");
				Panel<pcAppScene_Panel>(root, "Update")._RequireUpdateA = true;
				Panel<pcAppScene_Settings>(root, "Settings")._SfxQuit = Sfx("Bye");
				star = Ct<pcAppScene_BackgroundStar>(root, "Star").gameObject.AddComponent<RectTransform>();
			});
			// The star's movement is checked against this 100x100 area.
			app.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
			pcAppScene_TopBar bar = Ct<pcAppScene_TopBar>(null, "TopBar");
			(bar._txtMoney, bar._txtPrestige) = (Txt(bar.gameObject, "Money"), Txt(bar.gameObject, "Prestige"));
		});
		Stub.Step();
		Assert.Equal(("120", "12"), (Text(GameObject.Find("TopBar").transform, "Money"), Text(GameObject.Find("TopBar").transform, "Prestige")));
		Transform nav = app._NavigationCanvasGroup.transform;
		Assert.Equal("??????", Text(nav, "PlusTab/Label"));
		Assert.False(nav.Find("PlusTab").GetComponent<Button>().interactable || nav.Find("UpdateTab").gameObject.activeSelf);
		Assert.Equal("Map", Open);
		// Next Tool skips the locked Plus tab and the hidden Update tab and wraps around: Map,
		// Avatar, Settings, then Map again.
		Assert.Equal(new[] { "Avatar", "Settings", "Map" }, Enumerable.Range(0, 3).Select(i => { Press("Next Tool"); return Open; }));
		Assert.True(Playing(app._ChangePanelSFX));
		Press("Prev Tool");
		Assert.Equal("Settings", Open);
		// Only the current panel's tab gets the "On" sprite.
		Assert.Equal(new[] { "Off", "Off", "On" }, new[] { "MapTab", "AvatarTab", "SettingsTab" }.Select(t => nav.Find(t).GetComponent<Image>().sprite.name));
		nav.Find("AvatarTab").GetComponent<Button>().OnPointerClick(null);
		Assert.Equal("Avatar", Open);

		(float x, float scale) = (star.anchoredPosition.x, star.localScale.x);
		Stub.Step(60);
		Assert.InRange(star.anchoredPosition.x - x, 4f, 6f);
		Assert.NotEqual(scale, star.localScale.x);
		// Placed past the right edge at x = 149, the star must reappear on the left, between -50
		// and -40, after another 60 frames.
		star.anchoredPosition = new Vector2(149f, 0f);
		Stub.Step(60);
		Assert.InRange(star.anchoredPosition.x, -50f, -40f);

		nav.Find("SettingsTab").GetComponent<Button>().OnPointerClick(null);
		Stub.Step();
		pcAppScene_Settings settings = Find<pcAppScene_Settings>();
		// Quitting makes the whole app non-interactable and plays the quit sound, then the main
		// menu loads within 50 frames.
		settings.OnQuitClick();
		Assert.True(!app.GetComponent<CanvasGroup>().interactable && Playing(settings._SfxQuit));
		Stub.Step(50);
		Assert.Equal("pcMainMenu", ActiveScene);
	}

	/// <summary>A request-map marker: title box, state visuals and a star row with its template.</summary>
	static void MapMarker(GameObject inRow, string inID)
	{
		pcAppScene_Map_Marker m = Ct<pcAppScene_Map_Marker>(inRow, inID);
		(m._LevelDefinition, m._imgTitleBox) = (Level(inID), Img(m.gameObject, "TitleBox"));
		(m._txtLevelTitle, m._LockedVisual) = (Txt(m._imgTitleBox.gameObject, "Title"), Img(m.gameObject, "Locked").gameObject);
		(m._UnlockedVisual, m._BeatenVisual) = (Img(m.gameObject, "Unlocked").gameObject, Img(m.gameObject, "Beaten").gameObject);
		// The gold visual and its icon are the same object.
		m._BeatenFullyNGPlusVisual = (m._BeatenFullyNGPlusVisual_Icon = Img(m.gameObject, "Gold")).gameObject;
		// The star template sits inside the container it is cloned into.
		m._StarPrefab = Img(m._StarsContainer = Go(m.gameObject, "Stars"), "Star").gameObject;
		(m._StarNotEarnedSprite, m._OnChangeLevelSFX) = (Pic("NoStar"), Sfx("Go"));
	}

	/// <summary>The map panel: rows of markers (ids split by spaces) and the level-select window.</summary>
	static pcAppScene_Map Map(GameObject inRoot, params string[] inRows)
	{
		pcAppScene_Map map = Panel<pcAppScene_Map>(inRoot, "Map");
		map._MapMarkersCanvasGroup_Main = Ct<CanvasGroup>(map.gameObject, "Markers");
		foreach (string row in inRows)
		{
			// Each row is a child named by its ID string, holding one marker for each
			// space-separated ID.
			GameObject rowGO = Go(map._MapMarkersCanvasGroup_Main.gameObject, row);
			foreach (string id in row.Split(' ')) MapMarker(rowGO, id);
		}
		pcAppScene_Map_LevelSelectWindow win = map._LevelSelectWindow = Go(map.gameObject, "Window", typeof(CanvasGroup)).AddComponent<pcAppScene_Map_LevelSelectWindow>();
		GameObject inner = (win._InnerWindow = Ct<RectTransform>(win.gameObject, "Inner")).gameObject;
		// The inner window starts hidden, so the window is not showing until a marker opens it.
		inner.SetActive(false);
		(win._imgCharacterIcon, win._txtCharacterName, win._txtDescription, win._FirstButton) = (Img(inner, "Icon"), Txt(inner, "Name"), Txt(inner, "Desc"), Btn(inner, "Go").gameObject);
		// The dots text is animated by its own component; the map test only checks its pattern.
		Txt(inner, "Dots").gameObject.AddComponent<pcAppScene_Map_LevelSelectWindow_AnimatedDots>();
		return map;
	}

	[Fact]
	public void MapUnlocksRowByRowAndTheSelectWindowSendsThePlayerToTheLevel()
	{
		Engine(("pcDiner", 4, true), ("pcAirport", 3, true));
		pcAppScene_Map map = null;
		Begin("pcAppScene", () => App(root => map = Map(root, "pcDiner pcAirport", "pcMuseum", "pcMoon", "pcCamping")));
		pcAppScene_Map_Marker Mark(string inID) => map._MapMarkers.First(m => m.name == inID);
		Stub.Step();
		// With pcDiner and pcAirport beaten, the next row's pcMuseum is unlocked and shown, pcMoon
		// is visible but locked, and pcCamping is hidden.
		Assert.True(Mark("pcMuseum")._IsUnlocked && Mark("pcMuseum").gameObject.activeSelf && Mark("pcMuseum")._UnlockedVisual.activeSelf);
		Assert.True(!Mark("pcMoon")._IsUnlocked && Mark("pcMoon")._LockedVisual.activeSelf && !Mark("pcCamping").gameObject.activeSelf);
		// The first unlocked marker that is not beaten gets focus.
		Assert.Same(Mark("pcMuseum").gameObject, EventSystem.current.currentSelectedGameObject);
		Assert.Equal(("Diner", "?????"), (Mark("pcDiner")._txtLevelTitle.text, Mark("pcMoon")._txtLevelTitle.text));
		Assert.Equal((Color.green, Color.gray), (Mark("pcDiner")._imgTitleBox.color, Mark("pcMoon")._imgTitleBox.color));
		// 4 of 5 stars gives four clones with the template's null sprite and one with the NoStar
		// sprite.
		Assert.Equal(new[] { null, null, null, null, "NoStar" }, Mark("pcDiner")._StarsContainer.GetComponentsInChildren<Image>().Select(i => i.sprite?.name));

		pcLevelDefinition diner = Mark("pcDiner")._LevelDefinition;
		(diner._RequestDescID, diner._Character) = ("Diner_Request", ScriptableObject.CreateInstance<pcCutscene_CharacterDefinition_CU>());
		(diner._Character.name, diner._Character._RequestCharacterIcon, diner._Character._StartSFX) = ("Chef", Pic("ChefIcon"), Sfx("Hello"));
		pcAppScene_Map_LevelSelectWindow win = map._LevelSelectWindow;
		// A locked marker does not open the window.
		Mark("pcMoon").OnActivateMarker();
		Assert.False(win.IsShowing);
		Mark("pcDiner").OnActivateMarker();
		Stub.Step(20);
		// The window takes the character's name and icon and the localized request text, plays the
		// character's start sound, and locks the markers and navigation.
		Assert.Equal(("Chef", "Clean my diner", "ChefIcon"), (win._txtCharacterName.text, win._txtDescription.text, win._imgCharacterIcon.sprite.name));
		Assert.True(Playing(diner._Character._StartSFX) && !map._MapMarkersCanvasGroup_Main.interactable && !Find<pcAppScene_PanelManager>()._NavigationCanvasGroup.interactable);
		Assert.Equal("Go", EventSystem.current.currentSelectedGameObject.name);
		// Zero to three ". " groups, depending on the animation frame.
		Assert.Matches("^(\\. ){0,3}$", Text(win._InnerWindow, "Dots"));
		// Cancel closes the window and makes the markers interactable again.
		Press("UICancel");
		Assert.False(win.IsShowing || !map._MapMarkersCanvasGroup_Main.interactable);

		Mark("pcDiner").OnActivateMarker();
		// Marks this launch as a requests-plus one before confirming.
		win._IsRequestsPlus = true;
		win.OnConfirmClick();
		Stub.Step(50);
		Assert.Equal("pcDiner", ActiveScene);
		// After a requests-plus launch, the next app load must open the last panel, B, rather than
		// the first.
		Begin("pcAppScene", () => App(root => { Panel<pcAppScene_PanelLogicBase>(root, "A"); Panel<pcAppScene_PanelLogicBase>(root, "B"); }));
		Stub.Step();
		Assert.Equal("B", Open);
	}

	[Fact]
	public void AvatarOffersDecorsByProgressPreviewsThemAndSellsThem()
	{
		Engine(("pcDiner", 3, true));
		Save._Cash = 10;
		pcAppScene_Avatar avatar = null;
		pcAppScene_Avatar_DecorSelector hats = null;
		Begin("pcAppScene", () => App(root =>
		{
			Panel<pcAppScene_PanelLogicBase>(root, "Map");
			avatar = Panel<pcAppScene_Avatar>(root, "Avatar", p =>
			{
				hats = Ct<pcAppScene_Avatar_DecorSelector>(p, "Hats");
				(hats._txtAvailableDecors, hats._txtDecorName, hats._BtnNext, hats._BtnPrev) = (Txt(p, "Count"), Txt(p, "Name"), Btn(p, "Next"), Btn(p, "Prev"));
				(hats._PurchaseContainer, hats._AlreadyPurchasedNotice) = (Go(p, "Buy"), Go(p, "Owned"));
				(hats._BtnPurchase, hats._txtCost) = (Btn(hats._PurchaseContainer, "BuyButton"), Txt(hats._PurchaseContainer, "Cost"));
			});
			(avatar._InitialAvailableDecors, avatar._PurchaseReminderNotice) = (0, Go(avatar.gameObject, "Reminder"));
			(avatar._PurchaseSFX, avatar._CantPurchaseSFX, avatar._RotateLeftSFX) = (Sfx("Kaching"), Sfx("Nope"), Sfx("Turn"));
			avatar._RotateTarget = (avatar._DecorConfigurator = DecorTests.Player(DecorTests.Skin("Gold"))).transform;
		}));
		Stub.Step();
		pcAppScene_Panel panel = avatar.GetComponent<pcAppScene_Panel>();
		Assert.True(panel._ButtonNotificationIcon.activeSelf && Save._App._LastAvailableDecors == 1);
		// Opening the panel clears the notification.
		panel._ActivationButton.OnPointerClick(null);
		Assert.False(panel._ButtonNotificationIcon.activeSelf);
		Assert.Equal(("1 of 2", "Nothing"), (hats._txtAvailableDecors.text, hats._txtDecorName.text));

		// Next previews the hat, showing its cost and putting it on the model, while the saved hat
		// stays empty until it is bought.
		hats._BtnNext.OnPointerClick(null);
		Assert.Equal(("1. Top Hat", "50", ""), (hats._txtDecorName.text, hats._txtCost.text, Save._PlayerAvatar._CurrentHat));
		Assert.True(hats._PurchaseContainer.activeSelf && avatar._PurchaseReminderNotice.activeSelf);
		Assert.True(avatar._DecorConfigurator._HatDefaultAttachment.Find("TopHat").gameObject.activeSelf);
		Stub.Step();
		// 10 cash cannot pay 50: nothing is spent and the refusal sound plays.
		hats._BtnPurchase.OnPointerClick(null);
		Assert.True(Save._Cash == 10 && Playing(avatar._CantPurchaseSFX));
		Save._Cash = 60;
		Stub.Step();
		// With 60 cash the purchase leaves 10, equips "tophat" and records it as the only unlocked
		// decor.
		hats._BtnPurchase.OnPointerClick(null);
		Assert.Equal((10, "tophat", "tophat"), (Save._Cash, Save._PlayerAvatar._CurrentHat, Save._UnlockedDecors.Single()));
		Assert.True(Playing(avatar._PurchaseSFX) && hats._AlreadyPurchasedNotice.activeSelf && !avatar._PurchaseReminderNotice.activeSelf);

		// Next wraps back to "Nothing" and takes the hat off the saved avatar.
		hats._BtnNext.OnPointerClick(null);
		Assert.Equal(("Nothing", ""), (hats._txtDecorName.text, Save._PlayerAvatar._CurrentHat));
		Stub.Step();
		// One left turn gives a yaw of 45 degrees.
		avatar.OnRotateButtonLeft();
		Assert.True(Mathf.Approximately(45f, avatar._RotateTarget.eulerAngles.y) && Playing(avatar._RotateLeftSFX));
	}

	/// <summary>A tool card for the tool asset given, with one upgrade row that the card clones.</summary>
	static void Box(GameObject inPanel, pcPlayer_Tool_Base inTool)
	{
		// The card is named after the tool asset, so the tool test finds it as App/Tools/<name>.
		pcAppScene_Tool_Box box = Ct<pcAppScene_Tool_Box>(inPanel, inTool.name);
		(box._ManagedTool, box._LockedIcon, box._UpgradeBoxCount) = (inTool, Go(box.gameObject, "Lock"), 2);
		(box._imgToolIcon, box._imgToolIconBackground, box._txtToolName) = (Img(box.gameObject, "Icon"), Img(box.gameObject, "Bg"), Txt(box.gameObject, "Name"));
		// One upgrade row that the card clones for each upgradable stat.
		pcAppScene_Tools_Box_Upgrade up = Ct<pcAppScene_Tools_Box_Upgrade>(box._UpgradeBox = Go(box.gameObject, "Row"), "Upgrade");
		(up._txtUpgradeName, up._txtUpgradeCost, up._btnUpgrade) = (Txt(up.gameObject, "Name"), Txt(up.gameObject, "Cost"), Btn(up.gameObject, "Buy"));
		up._StartPrefab = Img((up._StarsRoot = Go(up.gameObject, "Stars").transform).gameObject, "Star").gameObject;
		(up._StarNotUpgradedSprite, up._UpgradeButtonOK, up._UpgradeButtonBad) = (Pic("Dim"), Pic("OK"), Pic("Bad"));
		(box._UpgradeSFX, box._UpgradeMaxedSFX, box._CantUpgradeSFX) = (Sfx("Up"), Sfx("Max"), Sfx("Cant"));
	}

	[Fact]
	public void ToolShopSellsUpgradesAndAchievementsFollowProgress()
	{
		// Clears achievements so earlier runs cannot satisfy the checks below.
		pcAchievementsManager.ClearAllAchievements();
		pcPlayer_Tool_Broom broom = Stub.Prefab("Broom").AddComponent<pcPlayer_Tool_Broom>();
		broom._Name = "Broom";
		// Two upgrade levels costing 30 and 50, so 80 cash maxes out the broom.
		foreach (int cost in new[] { 30, 50 }) broom._Size._Levels.Add(new pcPlayer_Tool_Base.CUpgradableStatFloat.CLevel { _UpgradeCost = cost });
		pcAchivementDefinitionObject Ach(string inID) { pcAchivementDefinitionObject a = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>(); a._SteamID = inID; return a; }
		pcAppScene_Achievements ach = null;
		pcAppScene_Map map = null;
		// A fully starred, beaten level in a beaten game lets the map grant the all-levels
		// achievement on its first frame.
		Engine(("pcDiner", 5, true));
		(Save._Cash, Save._HasBeatenGame) = (40, true);
		Begin("pcAppScene", () =>
		{
			App(root =>
			{
				// The sprayer card has no stats set up and must show as locked with "?????".
				Panel<pcAppScene_Tools>(root, "Tools", p => { Box(p, broom); Box(p, Stub.Prefab("Sprayer").AddComponent<pcPlayer_Tool_Sprayer>()); });
				(map = Map(root, "pcDiner"))._CheckAllBeatenAchievement = true;
				map._AllBeatenAchievement = Ach("ALL_LEVELS");
			});
			ach = Ct<pcAppScene_Achievements>(null, "Achievements");
			(ach._AchievementUnlockAllDecors, ach._AchievementMaxOutAllTools) = (Ach("ALL_DECORS"), Ach("ALL_TOOLS"));
			ach._Tools.Add(broom);
		});
		Stub.Step();
		Assert.True(pcAchievementsManager.IsUnlocked(map._AllBeatenAchievement));
		Transform card = GameObject.Find("App/Tools/Broom").transform, row = card.Find("Row/Upgrade"), locked = GameObject.Find("App/Tools/Sprayer").transform;
		Button buy = row.Find("Buy").GetComponent<Button>();
		// 40 cash covers the first 30-cost level, so the button shows OK.
		Assert.Equal(("Broom", "Broom size", "30", "OK"), (Text(card, "Name"), Text(row, "Name"), Text(row, "Cost"), buy.image.sprite.name));
		// Three stars for two upgrade levels: the first keeps the template's null sprite and the
		// two not bought yet are Dim.
		Assert.Equal(new[] { null, "Dim", "Dim" }, row.Find("Stars").GetComponentsInChildren<Image>().Select(i => i.sprite?.name));
		Assert.True(locked.Find("Lock").gameObject.activeSelf && !locked.Find("Icon").gameObject.activeSelf && Text(locked, "Name") == "?????");

		// Buying leaves 10 cash, sets Broom_Size to level 1, shows the next cost of 50 and
		// switches the button to Bad.
		buy.OnPointerClick(null);
		Assert.Equal((10, 1, "50", "Bad"), (Save._Cash, Save._Tools.GetToolStatLevel("Broom_Size"), Text(row, "Cost"), buy.image.sprite.name));
		Assert.True(Playing(card.GetComponent<pcAppScene_Tool_Box>()._UpgradeSFX));
		Stub.Step();
		buy.OnPointerClick(null);
		Assert.True(Save._Cash == 10 && Playing(card.GetComponent<pcAppScene_Tool_Box>()._CantUpgradeSFX));
		Assert.False(pcAchievementsManager.IsUnlocked(ach._AchievementMaxOutAllTools));
		// The second level empties the row: the button hides and the max-out achievement unlocks
		// at once.
		Save._Cash = 50;
		buy.OnPointerClick(null);
		Assert.True(!buy.gameObject.activeSelf && pcAchievementsManager.IsUnlocked(ach._AchievementMaxOutAllTools));

		// The decor achievement is not granted right away, only after frames have passed.
		Find<pcDecorManager>().UnlockAllDecors();
		Assert.False(pcAchievementsManager.IsUnlocked(ach._AchievementUnlockAllDecors));
		Stub.Step(60);
		Assert.True(pcAchievementsManager.IsUnlocked(ach._AchievementUnlockAllDecors));
	}

	[Fact]
	public void AppTutorialsPlayOnceEachWhenTheirTimeComes()
	{
		// Three beaten levels with 9 stars in total.
		Engine(("pcDiner", 3, true), ("pcAirport", 3, true), ("pcMuseum", 3, true));
		pcAppScene_TutorialManager tutor = null;
		pcCutscene Tut(int inIndex) => new[] { tutor._IntroTutorial, tutor._StarsExplanationTutorial, tutor._SpendReminderTutorial }[inIndex].GetComponent<pcCutscene>();
		// Each Load rebuilds the app scene, so the tutorial manager has to decide again, from
		// saved flags, which tutorial is due.
		void Load() => Begin("pcAppScene", () =>
		{
			Go(null, "CutsceneManager", typeof(pcCutsceneManager));
			GameObject main = App(root => Panel<pcAppScene_PanelLogicBase>(root, "Map")).gameObject;
			tutor = Ct<pcAppScene_TutorialManager>(null, "Tutorials");
			(tutor._MainCanvas, tutor._DarkenerCanvas) = (main.GetComponent<CanvasGroup>(), Ct<CanvasGroup>(null, "Darkener"));
			(tutor._IntroTutorial, tutor._StarsExplanationTutorial, tutor._SpendReminderTutorial) = (Cutscene("Intro").gameObject, Cutscene("Stars").gameObject, Cutscene("Spend").gameObject);
		});
		Load();
		// The intro has not started after 110 frames but is playing by 190, with the app locked
		// and the darkener fully shown.
		Stub.Step(110);
		Assert.False(pcCutscene.IsCutscenePlaying);
		Stub.Step(80);
		Assert.True(Tut(0).IsPlaying && Save._PlayedAppIntroTutorial && !tutor._MainCanvas.interactable && tutor._DarkenerCanvas.alpha == 1f);
		Tut(0).CutsceneEnd();
		// Once the cutscene ends, the app is interactive again and the tutorial object turns
		// itself off.
		Stub.Step(70);
		Assert.True(tutor._MainCanvas.interactable && !tutor.gameObject.activeSelf);

		// With the intro already played, the next load plays only the stars tutorial.
		Load();
		Stub.Step(130);
		Assert.True(!Tut(0).IsPlaying && Tut(1).IsPlaying && !Tut(2).IsPlaying);
		Tut(1).CutsceneEnd();
		// Having cash to spend makes the third load play the spend reminder and record that it was
		// shown.
		Save._Cash = 200;
		Load();
		Stub.Step(130);
		Assert.True(Tut(2).IsPlaying && Save._PlayedCashSpendReminderTutorial);
	}
}
