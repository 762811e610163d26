// Area 17 (world): the 3D overworld and the phone-style app scene (map, level select, avatar, tools shop, achievements).
using System;
using System.IO;
using System.Linq;
using PC;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WorldTests : EngineTest
{
	static Player Pad => ReInput.players.GetPlayer(0);
	static pcPersistentData Save => pcPersistentData.Instance;

	static GameObject Child(GameObject inParent, string inName, params Type[] inTypes)
	{
		GameObject go = new GameObject(inName, inTypes);
		go.transform.SetParent(inParent ? inParent.transform : null);
		return go;
	}
	static T C<T>(GameObject inParent, string inName) where T : Component => Child(inParent, inName).AddComponent<T>();
	static CAudioClipList Sfx(string inName) => new CAudioClipList { _Clips = new[] { AudioClip.Create(inName, 44100, 1, 44100, false) } };
	static bool Playing(CAudioClipList inSfx) => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip == inSfx._Clips[0]);
	static void Press(string inAction) { Pad.SetButton(inAction, true); Stub.Step(); Pad.SetButton(inAction, false); Stub.Step(); }

	static pcLevelDefinition Level(string inID)
	{
		pcLevelDefinition def = ScriptableObject.CreateInstance<pcLevelDefinition>();
		def.name = def._LevelID = inID;
		def._WipDisplayName = inID + " WIP";
		return def;
	}

	/// <summary>The engine object as the boot scene holds it (once), with the level data given as (id, stars, beaten).</summary>
	static void Engine(params (string, int, bool)[] inLevels)
	{
		if (pcEngineObject.Instance) return;
		GameObject engine = DecorTests.Engine(DecorTests.Skin("Gold"), DecorTests.cLines + "pcDiner_Name,Diner\npcAirport_Name,Airport\n"
			+ "Diner_Request,Clean my diner\nChef_Name,Chef\nAppScene_Avatar_Available,{0} of {1}\nDecor_Defualt_Name,None\nTools_Broom_Size,Broom size\n");
		engine.AddComponent<pcSoundManager>();
		engine.AddComponent<pcQuestPersistentData>();
		engine.AddComponent<pcSaveGameManager>();
		engine.AddComponent<pcFontSwapLibrary>();
		engine.AddComponent<pcTextPreparer>();
		Stub.RegisterScene("pcSceneLoader", Scenes.BuildSceneLoader);
		foreach ((string id, int stars, bool beaten) in inLevels)
		{
			CLevelData data = engine.GetComponent<pcPersistentData>().GetLevelData(id);
			(data._StarsEarned, data._StarsAvailable, data._IsBeaten) = (stars, 5, beaten);
		}
	}

	/// <summary>A marker as the overworld holds it: trigger, mesh, highlight and light, and its title and stars canvas.</summary>
	static pcOverWorld_LevelMarker Marker(string inID, float inX)
	{
		GameObject go = new GameObject(inID, typeof(BoxCollider));
		go.GetComponent<BoxCollider>().isTrigger = true;
		go.transform.position = new Vector3(inX, 0f, 0f);
		C<MeshRenderer>(go, "Mesh").sharedMaterial = new Material(Shader.Find("Lit"));
		pcOverWorld_LevelMarker marker = go.AddComponent<pcOverWorld_LevelMarker>();
		marker._LevelDefinition = Level(inID);
		marker._SelectWithMouse = false;
		marker._OverWorldMarkerShader = Shader.Find("Marker");
		marker._HighlightGO = Child(go, "Highlight");
		marker._Highlight_Light = C<Light>(go, "Light");
		pcOverWorld_LevelMarkerProgressCanvas progress = go.AddComponent<pcOverWorld_LevelMarkerProgressCanvas>();
		progress._Transform = C<Canvas>(go, "Canvas").transform;
		progress._LevelTitle = C<TextMeshProUGUI>(progress._Transform.gameObject, "Title");
		progress._pnlStars = C<Image>(progress._Transform.gameObject, "Stars");
		progress._StarFilled = C<Image>(progress._pnlStars.gameObject, "Full");
		progress._StarUnfilled = C<Image>(progress._pnlStars.gameObject, "Empty");
		return marker;
	}

	/// <summary>The overworld: camera, event system, music, the player, the info panel, the logic with its dialogs, one marker a level (10 m apart).</summary>
	static void Overworld(params string[] inLevels)
	{
		Child(null, "Main Camera", typeof(Camera)).tag = "MainCamera";
		Child(null, "EventSystem", typeof(EventSystem));
		pcMusicPlayer music = C<pcMusicPlayer>(null, "Music");
		music._AudioClip = AudioClip.Create("Theme", 44100 * 60, 1, 44100, false);
		Rigidbody player = Child(null, "Player", typeof(BoxCollider)).AddComponent<Rigidbody>();
		(player.tag, player.isKinematic) = ("Player", true);
		player.transform.position = new Vector3(-10f, 0f, 0f);
		pcOverWorld_LevelInfoCanvas info = Child(null, "LevelInfo", typeof(Canvas), typeof(CanvasGroup)).AddComponent<pcOverWorld_LevelInfoCanvas>();
		info._InfoPanel = C<Image>(info.gameObject, "Panel");
		foreach (pcOverWorld_LevelInfoCanvas.CIconPanel panel in new[] { info._pnlQuestIconsPanel, info._pnlRaceIconsPanel, info._pnlDecorIconsPanel })
			C<Image>((panel._Panel = C<Image>(info.gameObject, "Icons")).gameObject, "Icon");
		info._BeatenIcon = Child(info.gameObject, "Beaten");
		pcOverWorld_Logic logic = C<pcOverWorld_Logic>(null, "Logic");
		logic._DeleteLevelProgressConfirmCanvas = C<CanvasGroup>(logic.gameObject, "DeleteConfirm");
		logic._DeleteLevelProgressConfirmCanvas_FirstButton = C<Button>(logic._DeleteLevelProgressConfirmCanvas.gameObject, "Yes");
		C<Button>((logic._LevelModePickerCanvas = C<CanvasGroup>(logic.gameObject, "ModePicker")).gameObject, "Normal");
		(logic._DeleteLevelProgressConfirmCanvasShowSFX, logic._DeleteLevelProgressConfirmCanvas_YesSFX) = (Sfx("Show"), Sfx("Yes"));
		(logic._DeleteLevelProgressConfirmCanvas_NoSFX, logic._UnlockLevelsCheatActivatedSFX) = (Sfx("No"), Sfx("Cheat"));
		for (int i = 0; i < inLevels.Length; i++)
			Marker(inLevels[i], 10f * i);
	}

	static pcOverWorld_Logic Logic => UnityEngine.Object.FindObjectOfType<pcOverWorld_Logic>();
	static pcOverWorld_LevelMarker M(string inID) => GameObject.Find(inID).GetComponent<pcOverWorld_LevelMarker>();
	static void Stand(float inX) { GameObject.FindGameObjectWithTag("Player").transform.position = new Vector3(inX, 0f, 0f); Stub.Step(2); }

	[Fact]
	public void OverworldSavesOnLoadAndEntersTheMarkerThePlayerStandsOn()
	{
		Begin("pcBoot", () => Engine(("pcDiner", 3, true)));
		Save._Cash = 33;
		Begin("pcOverworld", () => Overworld("pcDiner", "pcAirport"));
		Stub.Step();
		Assert.Contains("\"_Cash\":33", File.ReadAllText(Path.Combine(Application.persistentDataPath, "saves", "slot_main.sav")));

		Stand(10f);
		Press("Crow Action");
		Assert.Equal("pcOverworld", ActiveScene);
		Stand(0f);
		Pad.SetButton("Crow Action", true);
		Stub.Step();
		pcEngineObject.sIsSandboxMode = true;
		Pad.SetButton("Crow Action", false);
		Stub.Step(50);
		Assert.Equal("pcDiner", ActiveScene);
		Assert.False(pcEngineObject.sIsSandboxMode);
	}

	[Fact]
	public void NewGamePlusAsksForTheModeBeforeLoading()
	{
		Begin("pcBoot", () => Engine(("pcDiner", 5, true)));
		Save._HasBeatenGame = true;
		Begin("pcOverworld", () => { Overworld("pcDiner"); Marker("pcMoon", 20f)._UnlockOnNewGamePlus = true; });
		Assert.True(M("pcMoon")._IsUnlocked);
		Stand(0f);
		Press("Crow Action");
		Stub.Step(40);
		Assert.Equal(1f, Logic._LevelModePickerCanvas.alpha);
		Assert.Equal("Normal", EventSystem.current.currentSelectedGameObject.name);
		Assert.Equal("pcOverworld", ActiveScene);
		Logic.OnLevelModePickerClickSandbox();
		Stub.Step(50);
		Assert.Equal("pcDiner", ActiveScene);
		Assert.True(pcEngineObject.sIsSandboxMode);
	}

	[Fact]
	public void DeletingALevelsProgressAsksThenResetsItAndItsQuests()
	{
		Begin("pcBoot", () => Engine(("pcDiner", 3, true)));
		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		Begin("pcOverworld", () => Overworld("pcDiner"));
		pcOverWorld_Logic logic = Logic;
		CanvasGroup confirm = logic._DeleteLevelProgressConfirmCanvas;
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Stand(0f);
		Press("Cancel");
		Assert.True(confirm.gameObject.activeSelf && Playing(logic._DeleteLevelProgressConfirmCanvasShowSFX));
		Stub.Step(70);
		Assert.False(music.isPlaying);
		Assert.Equal(800f, UnityEngine.Object.FindObjectOfType<pcOverWorld_LevelInfoCanvas>()._InfoPanel.rectTransform.anchoredPosition.x);

		logic.OnDeleteLevelProgressConfirmClickNo();
		Assert.False(confirm.gameObject.activeSelf);
		Stub.Step(70);
		Assert.True(music.isPlaying && music.volume == pcSoundManager.Instance.MusicVolumeFloat);
		Assert.Equal(3, Save.GetLevelData("pcDiner")._StarsEarned);

		Press("Cancel");
		logic.OnDeleteLevelProgressConfirmClickYes();
		Assert.False(confirm.gameObject.activeSelf);
		Assert.True(Playing(logic._DeleteLevelProgressConfirmCanvas_YesSFX) && !Playing(logic._DeleteLevelProgressConfirmCanvas_NoSFX));
		CLevelData data = Save.GetLevelData("pcDiner");
		Assert.Equal((0, true), (data._StarsEarned, data._IsBeaten));
		Assert.Null(pcQuestPersistentData.Instance.GetQuestData("q1"));

		Stub.Step(20);
		Press("Cancel");
		pcEventSystem.Execute<ILevelPauseMenu>(null, (p, e) => p.OnLevelPauseMenu(false));
		Assert.False(confirm.gameObject.activeSelf);
	}

	[Fact]
	public void CheatsUnlockEveryMarkerAndTheCrowHouseIsOneButtonAway()
	{
		Begin("pcBoot", () => Engine());
		Begin("pcOverworld", () => Overworld("pcDiner", "pcAirport"));
		pcEngineObject.Instance._LevelSkipCodeSequence = new[] { KeyCode.K };
		void Key(KeyCode inKey) { Input.SetKey(inKey, true); Stub.Step(); Input.SetKey(inKey, false); Stub.Step(); }
		Key(KeyCode.F7);
		Key(KeyCode.F9);
		Assert.False(M("pcDiner")._IsUnlocked || M("pcAirport")._IsUnlocked);
		Application.isDevelopmentBuild = true;
		Key(KeyCode.F7);
		Assert.True(M("pcDiner")._IsUnlocked && M("pcAirport")._IsUnlocked && Playing(Logic._UnlockLevelsCheatActivatedSFX));

		Application.isDevelopmentBuild = false;
		M("pcAirport")._IsUnlocked = false;
		Key(KeyCode.K);
		Assert.True(M("pcAirport")._IsUnlocked);

		Stub.Step(60);
		Press("ShowLevelObjectives");
		Stub.Step(50);
		Assert.Equal("pcCrowHouse", ActiveScene);
	}

	[Fact]
	public void MarkersShowTheirStateTitleStarsHighlightAndLinks()
	{
		Material grey = new Material(Shader.Find("Grey")), lockedPath = new Material(Shader.Find("Dashed"));
		pcOverWorld_Edge open = null, shut = null;
		Begin("pcBoot", () => Engine(("pcDiner", 3, true)));
		Begin("pcOverworld", () =>
		{
			Overworld("pcDiner", "pcAirport", "pcMuseum");
			M("pcMuseum")._OptimizedBlackAndWhiteMaterial = grey;
			pcOverWorld_Edge Edge(string inFrom, string inTo)
			{
				pcOverWorld_Edge edge = C<pcOverWorld_Edge>(null, inFrom + "-" + inTo);
				(edge._From, edge._To) = (M(inFrom), M(inTo));
				(edge._UnlockedGameObject, edge._LockedGameObject) = (Child(edge.gameObject, "Open"), Child(edge.gameObject, "Shut"));
				edge._MeshToUpdate = C<MeshRenderer>(edge.gameObject, "Path").gameObject;
				edge._SpriteContainerToUpdate = C<SpriteRenderer>(edge.gameObject, "Arrow").gameObject;
				edge._LockedMeshMaterial = lockedPath;
				return edge;
			}
			open = Edge("pcDiner", "pcAirport");
			shut = Edge("pcAirport", "pcMuseum");
		});
		pcConfig.Instance.SetBool("Optimize.OverworldBlackAndWhiteMaterial", true);
		Stub.Step(30);

		Assert.True(M("pcDiner")._IsBeaten && M("pcAirport")._IsUnlocked && !M("pcMuseum")._IsUnlocked);
		Assert.True(open._UnlockedGameObject.activeSelf && !open._LockedGameObject.activeSelf);
		Assert.True(!shut._UnlockedGameObject.activeSelf && shut._LockedGameObject.activeSelf);
		Assert.Equal("Dashed", shut._MeshToUpdate.GetComponent<Renderer>().sharedMaterial.shader.name);
		Assert.Equal(Color.red, shut._SpriteContainerToUpdate.GetComponent<SpriteRenderer>().color);

		Material diner = M("pcDiner").transform.Find("Mesh").GetComponent<Renderer>().sharedMaterial;
		Assert.Equal(("Marker", 1), (diner.shader.name, diner.GetInt("_IsUnlocked")));
		Assert.Same(grey, M("pcMuseum").transform.Find("Mesh").GetComponent<Renderer>().sharedMaterial);
		TextMeshProUGUI[] titles = new[] { "pcDiner", "pcAirport", "pcMuseum" }.Select(id => M(id).GetComponentInChildren<TextMeshProUGUI>()).ToArray();
		Assert.Equal(new[] { "pcDiner WIP", "pcAirport WIP", "?????" }, titles.Select(t => t.text));
		Transform stars = M("pcDiner").GetComponent<pcOverWorld_LevelMarkerProgressCanvas>()._pnlStars.transform;
		Assert.Equal(new[] { "Full(Clone)", "Full(Clone)", "Full(Clone)", "Empty(Clone)", "Empty(Clone)" },
			stars.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		Assert.Equal(Vector3.one, titles[0].transform.parent.localScale);

		Stand(0f);
		Stub.Step(30);
		Assert.True(M("pcDiner")._HighlightGO.activeSelf && M("pcDiner")._Highlight_Light.intensity > 0f);
		Assert.True(diner.GetColor("_EmissionColor").r > 0f);
		Stand(-10f);
		Assert.False(M("pcDiner")._HighlightGO.activeSelf);
	}
}
