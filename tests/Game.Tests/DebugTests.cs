// Area 24: debug overlays, profiling HUD, test buttons and cheats, editor tools, exhibit kiosk, trailer boot menu.
using System.Linq;
using PC.CleaningUp;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests for debug and tool components; each builds its scene in Begin and drives it with key taps,
/// Rewired buttons and clicks.
/// </summary>
public class DebugTests : EngineTest
{
	static Player Input0 => ReInput.players.GetPlayer(0);

	/// <summary>
	/// One frame with the key down, then one frame with it up.
	/// </summary>
	static void TapKey(KeyCode inKey) { Input.SetKey(inKey, true); Stub.Step(); Input.SetKey(inKey, false); Stub.Step(); }
	static void TapButton(string inAction) { Input0.SetButton(inAction, true); Stub.Step(); Input0.SetButton(inAction, false); Stub.Step(); }

	static T Child<T>(string inName, Transform inParent = null) where T : Component
	{
		GameObject go = new GameObject(inName);
		if (inParent != null) go.transform.SetParent(inParent);
		return go.AddComponent<T>();
	}

	/// <summary>A button with a TMP label child, as the testing menus hold them.</summary>
	static Button LabelledButton(string inName, string inLabel, Transform inParent = null)
	{
		Button button = Child<Button>(inName, inParent);
		Child<TextMeshProUGUI>("Label", button.transform).text = inLabel;
		return button;
	}

	/// <summary>
	/// Sends a pointer click straight to the object through ExecuteEvents, with no event system or
	/// raycast, so the button needs no canvas.
	/// </summary>
	static void Click(Component inButton) => UnityEngine.EventSystems.ExecuteEvents.Execute(inButton.gameObject, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);

	static string Label(Component inButton) => inButton.GetComponentInChildren<TextMeshProUGUI>().text;

	/// <summary>
	/// The shader may be null, for tests that only need a renderer.
	/// </summary>
	static MeshRenderer Mesh(string inName, Transform inParent, Shader inShader)
	{
		MeshRenderer r = Child<MeshRenderer>(inName, inParent);
		r.sharedMaterial = new Material(inShader);
		return r;
	}

	static CFPSCounterCanvas FpsCounter()
	{
		GameObject root = new GameObject("FPSCounter", typeof(Canvas));
		CFPSCounterCanvas fps = root.AddComponent<CFPSCounterCanvas>();
		// The rate text starts green so that a change to red can be seen.
		fps._txtUpdateText = Child<Text>("Rate", root.transform);
		fps._txtUpdateText.color = Color.green;
		fps._txtFrameTimingsText = Child<Text>("Timings", root.transform);
		return fps;
	}

	[Fact]
	public void FpsOverlayShowsRateAndFrameTimingsAndSurvivesSceneLoads()
	{
		CFPSCounterCanvas fps = null;
		Begin("pcLevel", () => fps = FpsCounter());
		Stub.Step(31);
		// At 60 steps a second the frame time is 1000 / 60 = 16.67 ms.
		Assert.Equal("60 fps\n16.67ms", fps._txtUpdateText.text);
		Assert.Equal("GPU: 16.67 CPU: 16.67", fps._txtFrameTimingsText.text);
		Assert.Equal(Color.green, fps._txtUpdateText.color);
		Assert.True(CFPSCounterCanvas.IsShowing && fps.GetComponent<Canvas>().enabled);

		// A threshold of 100 is above the 60 fps measured, so the texts are expected to turn red.
		fps._ColorChangeFPSTeshold = 100f;
		// The counter made in the first scene is expected to keep updating after another scene
		// loads.
		SceneManager.LoadScene("pcOther");
		Stub.Step(31);
		Assert.Equal("pcOther", ActiveScene);
		Assert.Equal(Color.red, fps._txtUpdateText.color);
		Assert.Equal(Color.red, fps._txtFrameTimingsText.color);
	}

	[Fact]
	public void FpsOverlayTogglesWithF11OnlyWhenCheatsAreAllowed()
	{
		CFPSCounterCanvas fps = null;
		Begin("pcLevel", () => fps = FpsCounter());
		// Outside a development build F11 is expected to change nothing.
		TapKey(KeyCode.F11);
		Assert.True(CFPSCounterCanvas.IsShowing);

		// In a development build F11 hides the counter, and its text is expected to stay as it was
		// for the 40 frames it is hidden.
		Application.isDevelopmentBuild = true;
		TapKey(KeyCode.F11);
		Assert.False(CFPSCounterCanvas.IsShowing || fps.GetComponent<Canvas>().enabled);
		string shown = fps._txtUpdateText.text;
		Stub.Step(40);
		Assert.Equal(shown, fps._txtUpdateText.text);
		TapKey(KeyCode.F11);
		Assert.True(CFPSCounterCanvas.IsShowing && fps.GetComponent<Canvas>().enabled);
	}

	[Fact]
	public void CanvasTogglerHidesScreenCanvasesAndRestoresOnlyThoseThatWereOn()
	{
		Canvas on = null, off = null, world = null;
		Begin("pcLevel", () =>
		{
			// The toggler reads its GAME.AllowCanvasToggle setting from pcConfig.
			new GameObject("Config").AddComponent<pcConfig>();
			on = Child<Canvas>("HUD");
			off = Child<Canvas>("Hidden");
			off.enabled = false;
			world = Child<Canvas>("WorldLabel");
			world.renderMode = RenderMode.WorldSpace;
			Child<CGlobalCanvasToggler>("Toggler");
		});
		Stub.Step();
		TapKey(KeyCode.F3);
		Assert.False(on.enabled || off.enabled);
		// The world-space canvas is expected to be left alone.
		Assert.True(world.enabled);
		TapKey(KeyCode.F3);
		Assert.True(on.enabled);
		// The second F3 is expected to turn back on only the canvas that was on before, so Hidden
		// stays off.
		Assert.False(off.enabled);

		// With the setting false, the toggler in the next scene is expected to disable itself and
		// leave the canvas on.
		pcConfig.Instance.SetBool("GAME.AllowCanvasToggle", false);
		Begin("pcLevel2", () => { on = Child<Canvas>("HUD"); Child<CGlobalCanvasToggler>("Toggler"); });
		Stub.Step();
		TapKey(KeyCode.F3);
		Assert.True(on.enabled);
		Assert.False(Object.FindObjectOfType<CGlobalCanvasToggler>().enabled);
	}

	[Fact]
	public void TimingHudShowsEveryPhaseOncePerRealSecond()
	{
		Text hud = null;
		Begin("pcLevel", () =>
		{
			GameObject go = new GameObject("PerfHUD");
			go.AddComponent<PEW_CameraTimer>();
			go.AddComponent<PEW_TimerEnd>();
			hud = go.AddComponent<Text>();
			go.AddComponent<PEW_UpdateTimingHUD>()._UpdateText = hud;
		});
		// The static timers are zeroed so the check at the end proves they were written again.
		PEW_PerfTimer.fixedUpdateTime = PEW_PerfTimer.physicsTime = PEW_PerfTimer.renderTime_2 = 0f;
		// With time at half speed the HUD is expected to update after a real second: still empty
		// at 55 frames, filled by 65; with scaled time it would take about 120 frames.
		Time.timeScale = 0.5f;
		Stub.Step(55);
		Assert.Equal("", hud.text);
		Stub.Step(10);
		string[] rows = hud.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		// Seven rows, each named by its first word, in this order.
		Assert.Equal(new[] { "Update:", "FixedUpdate:", "Physics:", "LateUpdate:", "Animators:", "Rendering:", "Rendering2:" }, rows.Select(r => r.Split(' ')[0]));
		// Each row reads "Name: x.xxms | y.yyms", with spaces allowed before the numbers.
		Assert.All(rows, r => Assert.Matches(@"^\w+: +\d+\.\d\dms \| +\d+\.\d\dms$", r));
		Assert.True(PEW_PerfTimer.fixedUpdateTime > 0f && PEW_PerfTimer.physicsTime > 0f && PEW_PerfTimer.renderTime_2 > 0f);
	}

	[Fact]
	public void DpadCheatHidesEachCleaningSystemsObjects()
	{
		GameObject trash = null, car = null, container = null, grime = null, patch = null, dirty = null;
		Begin("pcLevel", () =>
		{
			// The cheat needs the engine object with its event system, and an object tagged
			// Player.
			Scenes.BuildEngineObject().AddComponent<pcEventSystem>();
			new GameObject("Player") { tag = "Player" };
			GameObject systems = new GameObject("Systems");
			systems.AddComponent<pcGrimeSystem>();
			systems.AddComponent<pcMopSystem>()._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			pcSprayerSystem sprayer = systems.AddComponent<pcSprayerSystem>();
			sprayer._DirtMaterial = new Material((Shader)null);
			sprayer._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			trash = Child<pcTrash>("Trash").gameObject;
			pcLivingCar living = Child<pcLivingCar>("Car");
			living._CarMesh = living.transform;
			living.gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
			living.gameObject.AddComponent<pcCreatureWalker>();
			car = living.gameObject;
			container = Child<pcTrashContainer>("Container").gameObject;
			grime = Child<pcGrime>("Grime").gameObject;
			patch = Mesh("Patch", null, null).gameObject;
			patch.AddComponent<pcMoppable>();
			dirty = Mesh("Dirty", null, null).gameObject;
			dirty.AddComponent<pcSprayable>();
			new GameObject("Cheat").AddComponent<Test_DpadDisappearObjects>();
		});
		Stub.Step();
		TapButton("DPad Left");
		// The first DPad Left is expected to hide the trash and the living car but not the
		// container; the second hides the container.
		Assert.False(trash.activeSelf || car.activeSelf);
		Assert.True(container.activeSelf);
		TapButton("DPad Left");
		Assert.False(container.activeSelf);
		Assert.True(grime.activeSelf && patch.activeSelf && dirty.activeSelf);
		TapButton("DPad Right");
		TapButton("DPad Up");
		TapButton("DPad Down");
		// After DPad Right, Up and Down the grime, the moppable patch and the sprayable mesh are
		// expected to be hidden.
		Assert.False(grime.activeSelf || patch.activeSelf || dirty.activeSelf);
	}

	[Fact]
	public void TestingShaderButtonReplacesShadersOnceHonouringItsIgnores()
	{
		Shader lit = Shader.Find("Lit"), unlit = Shader.Find("Unlit"), keep = Shader.Find("Keep");
		Button button = null;
		MeshRenderer changed = null, ignored = null, kept = null;
		Begin("pcLevel", () =>
		{
			Transform root = new GameObject("Level").transform;
			changed = Mesh("Wall", root, lit);
			ignored = Mesh("Ignored", root, lit);
			Mesh("Child", ignored.transform, lit);
			kept = Mesh("Kept", root, keep);
			button = LabelledButton("Shaders", "Shaders");
			pcTesting_Button_ReplaceMaterialShaders replace = button.gameObject.AddComponent<pcTesting_Button_ReplaceMaterialShaders>();
			replace._RootObjects = new[] { root };
			replace._StealShaderFromMat = new Material(unlit);
			// The ignored transform is skipped together with its child, and so is any material
			// whose shader is already keep.
			replace._IgnoreList.Add(ignored.transform);
			replace._IgnoreIfCurrentShaderIs.Add(keep);
		});
		Stub.Step();
		Click(button);
		// The second click is expected to change nothing, and the label gets " - DONE!" added.
		Click(button);
		Assert.Equal("Shaders - DONE!", Label(button));
		Assert.Same(unlit, changed.sharedMaterial.shader);
		Assert.Same(lit, ignored.sharedMaterial.shader);
		Assert.Same(lit, ignored.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.shader);
		Assert.Same(keep, kept.sharedMaterial.shader);
	}

	[Fact]
	public void TestingToggleButtonsShowOneObjectOrItsRenderersAtATime()
	{
		Button objects = null, renderers = null;
		GameObject[] o = null;
		Begin("pcLevel", () =>
		{
			o = new[] { "A", "B", "C", "D", "pcHoomanBob" }.Select(n => Mesh(n, null, null).gameObject).ToArray();
			objects = LabelledButton("Objects", "Show: ");
			objects.gameObject.AddComponent<pcTesting_Button_ToggleGameObjects>()._Objects = new[] { o[0], o[1] };
			renderers = LabelledButton("Renderers", "Draw: ");
			renderers.gameObject.AddComponent<pcTesting_Button_ToggleRenderers>()._Objects = new[] { o[2], o[3], o[4] };
		});
		Stub.Step();
		// State joins both labels with one character per object: "1" active with its renderer on,
		// "r" active with its renderer off, "0" inactive.
		string State() => Label(objects) + Label(renderers) + string.Concat(o.Select(g => g.activeSelf ? (g.GetComponent<Renderer>().enabled ? "1" : "r") : "0"));
		// At first A is shown and B hidden, and C is drawn while D is not; pcHoomanBob stays drawn
		// throughout.
		Assert.Equal("Show: ADraw: C101r1", State());
		Click(objects);
		Click(renderers);
		// One click each moves to B and to D.
		Assert.Equal("Show: BDraw: D01r11", State());
		Click(objects);
		Click(renderers);
		Click(renderers);
		// Objects wrap from B back to A; renderers go on to pcHoomanBob and then back to C, in two
		// clicks.
		Assert.Equal("Show: ADraw: C101r1", State());
	}

	[Fact]
	public void FramerateControlAppliesItsValueEveryFrame()
	{
		Begin("pcLevel", () => Child<pcTesting_ControlFramerate>("Framerate").targetFrameRate = 30);
		Stub.Step();
		Assert.Equal(30, Application.targetFrameRate);
		Application.targetFrameRate = 144;
		Stub.Step();
		// The value is applied again each frame, so the 144 set from outside is replaced with 30.
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void StripComponentsLogsOnATestRunAndOtherwiseStripsDescendantsOnly()
	{
		CEditorStripComponentsFromChildren strip = null;
		GameObject a = null, b = null;
		Begin("pcLevel", () =>
		{
			strip = Child<CEditorStripComponentsFromChildren>("Root");
			strip.gameObject.AddComponent<BoxCollider>();
			a = Child<MeshRenderer>("A", strip.transform).gameObject;
			a.AddComponent<MeshFilter>();
			a.AddComponent<BoxCollider>();
			b = Child<Rigidbody>("B", a.transform).gameObject;
			b.AddComponent<Light>();
		});
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		strip._KeepProBuilderMeshScript = false;
		// As the component starts, DoIt only logs: it checks the two descendants, A and B, and
		// names the BoxCollider and Rigidbody it would remove, removing nothing.
		strip.DoIt();
		Assert.True(a.GetComponent<BoxCollider>() && b.GetComponent<Rigidbody>());
		Assert.Contains("Checked 2 GOs, removed 2 Components of Types:\n> UnityEngine.BoxCollider\n> UnityEngine.Rigidbody", log.Last());

		strip._TestRun = false;
		strip.DoIt();
		// A real run removes them but keeps renderers, filters, lights and the root's own
		// collider.
		Assert.False(a.GetComponent<BoxCollider>() || b.GetComponent<Rigidbody>());
		Assert.True(a.GetComponent<MeshRenderer>() && a.GetComponent<MeshFilter>() && b.GetComponent<Light>() && strip.GetComponent<BoxCollider>());

		b.AddComponent<SphereCollider>();
		b.AddComponent<Rigidbody>();
		// RemoveSpecific with _Colliders removes only colliders, so the Rigidbody added again
		// stays.
		strip._Method = CEditorStripComponentsFromChildren.EMethod.RemoveSpecific;
		strip._Colliders = true;
		strip.DoIt();
		Assert.False(b.GetComponent<Collider>());
		Assert.True(b.GetComponent<Rigidbody>() && b.GetComponent<Light>() && strip.GetComponent<BoxCollider>());
	}

	[Fact]
	public void ShaderReplacerGivesRenderersCopiesWithTheShaderAndOverrides()
	{
		Shader lit = Shader.Find("Lit"), unlit = Shader.Find("Unlit");
		Texture2D normal = new Texture2D(4, 4, TextureFormat.RGBA32, false), tiles = new Texture2D(4, 4, TextureFormat.RGBA32, false);
		MeshRenderer wall = null, tree = null, glass = null;
		SkinnedMeshRenderer body = null;
		Begin("pcLevel", () =>
		{
			Transform root = new GameObject("Level").transform;
			wall = Mesh("Wall", root, lit);
			body = Child<SkinnedMeshRenderer>("Body", wall.transform);
			body.sharedMaterial = new Material(lit);
			tree = Mesh("Tree", root, Shader.Find("Nature/SpeedTree8"));
			glass = Mesh("Glass", root, lit);
			glass.sharedMaterial.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
			KE_ReplaceAllMeshRendererShaders replacer = Child<KE_ReplaceAllMeshRendererShaders>("Replacer");
			replacer._Shader = unlit;
			replacer._ObjectsRoots = new[] { root.gameObject };
			replacer._SetFloats.Add(new KE_ReplaceAllMeshRendererShaders.CStrFltKVP { Key = "_Smoothness", Value = 0.2f });
			replacer._SetVec2.Add(new KE_ReplaceAllMeshRendererShaders.CStrVec2KVP { Key = "_Tiling", Value = new Vector2(2f, 3f) });
			replacer._SetTex.Add(new KE_ReplaceAllMeshRendererShaders.CStrTexKVP { Key = "_MainTex", Value = tiles });
			replacer._ReplaceNormalMap = true;
			replacer._NormalMap = normal;
			replacer._IgnoreSpeedTree = replacer._IgnoreTransparent = true;
		});
		// The material is taken before the first step so it can be compared with the one the
		// replacer assigns.
		Material asset = wall.sharedMaterial;
		Stub.Step();
		Material copy = wall.sharedMaterial;
		Assert.NotSame(asset, copy);
		Assert.Same(lit, asset.shader);
		Assert.Same(unlit, copy.shader);
		Assert.Same(unlit, body.sharedMaterial.shader);
		Assert.Equal(0.2f, copy.GetFloat("_Smoothness"));
		// The Vector2 is stored as a Vector4 with zero z and w.
		Assert.Equal(new Vector4(2f, 3f, 0f, 0f), copy.GetVector("_Tiling"));
		Assert.Same(tiles, copy.GetTexture("_MainTex"));
		// The normal map is expected in _BumpMap.
		Assert.Same(normal, copy.GetTexture("_BumpMap"));
		// The transparent material and the SpeedTree shader are expected to be skipped.
		Assert.Same(lit, glass.sharedMaterial.shader);
		Assert.Equal("Nature/SpeedTree8", tree.sharedMaterial.shader.name);
	}

	[Fact]
	public void TreeSpawnerPlantsTreesWhereGridRaysHitTheFloorAndClearsThem()
	{
		pcEditor_TreeSpawner spawner = null;
		Begin("pcLevel", () =>
		{
			BoxCollider floor = Child<BoxCollider>("Floor");
			// The default 1-unit box scaled by 10 spans -5 to 5 on x and z, with its top at y =
			// 0.5.
			floor.transform.localScale = new Vector3(10f, 1f, 10f);
			// The rock spans 3.5 to 4.5 on x and z, so rays there hit it instead of the floor.
			Child<BoxCollider>("Rock").transform.SetPositionAndRotation(new Vector3(4f, 1f, 4f), Quaternion.identity);
			spawner = Child<pcEditor_TreeSpawner>("Spawner");
			spawner._AreaWidth = spawner._AreaDepth = 20f;
			spawner._Spacing = new Vector2(2f, 2f);
			spawner._SpacingRandomness = 0f;
			spawner._RandomizeScale = false;
			spawner._FloorPlaneCollider = floor;
			spawner._TreePrefabs = new[] { Stub.Prefab("Tree") };
			spawner._ContainerTransform = new GameObject("Trees").transform;
		});
		Stub.Step();
		spawner.EditorSpawnTrees();
		// Spawning twice is expected to leave 24 trees, not 48, all on the floor's top at y = 0.5
		// and none at the rock's spot.
		spawner.EditorSpawnTrees();
		Transform trees = spawner._ContainerTransform;
		Assert.Equal(24, trees.childCount);
		Assert.All(Enumerable.Range(0, 24).Select(trees.GetChild), t => Assert.Equal(0.5f, t.position.y, 3));
		Assert.DoesNotContain(Enumerable.Range(0, 24).Select(trees.GetChild), t => t.position == new Vector3(4f, 0.5f, 4f));
		Transform first = trees.GetChild(0);
		spawner.EditorClearTrees();
		Assert.Equal(0, trees.childCount);
		// The first tree is expected to be destroyed, so Unity's bool check on it fails.
		Assert.False(first);
	}

	/// <summary>Stands for the settings window's own script, which hears OnSettingsShow.</summary>
	sealed class SettingsWindow : MonoBehaviour { public int Shown; void OnSettingsShow() => Shown++; }

	static void Exhibit(string inScene, System.Action inBuild = null)
	{
		// Every exhibit scene gets an engine object with the exhibit logic; the scene loader
		// builder is registered after Begin so restarts can load through it.
		Begin(inScene, () => { Scenes.BuildEngineObject().AddComponent<Exhibit_EngineLogic>(); inBuild?.Invoke(); });
		Stub.RegisterScene("pcSceneLoader", Scenes.BuildSceneLoader);
		Stub.Step();
	}

	[Fact]
	public void ExhibitRestartsToWelcomeOnF5ExceptFromBootOrWelcome()
	{
		Exhibit("pcBoot");
		TapKey(KeyCode.F5);
		Stub.Step(10);
		// F5 on the boot scene is expected not to restart.
		Assert.Equal("pcBoot", ActiveScene);

		SceneManager.LoadScene("Exhibit_Tutorial");
		Stub.Step();
		Time.timeScale = 0f;
		TapKey(KeyCode.F5);
		// F5 is expected to set the time scale back to 1 at once, before the welcome scene loads.
		Assert.Equal(1f, Time.timeScale);
		Stub.Step(10);
		Assert.Equal("Exhibit_Welcome", ActiveScene);
		TapKey(KeyCode.F5);
		Stub.Step(10);
		Assert.Equal("Exhibit_Welcome", ActiveScene);
	}

	[Fact]
	public void ExhibitRestartsOnFourNextToolReleasesWhilePrevToolIsHeld()
	{
		Exhibit("Exhibit_Tutorial");
		// Three taps, then a Jump, then three more, then letting go of Prev Tool, then one tap:
		// the test expects both the Jump and the release to start the count over, since it is
		// still in the tutorial afterwards.
		Input0.SetButton("Prev Tool", true);
		for (int i = 0; i < 3; i++) TapButton("Next Tool");
		TapButton("Jump");
		for (int i = 0; i < 3; i++) TapButton("Next Tool");
		Input0.SetButton("Prev Tool", false);
		Stub.Step();
		Input0.SetButton("Prev Tool", true);
		TapButton("Next Tool");
		Stub.Step(10);
		Assert.Equal("Exhibit_Tutorial", ActiveScene);
		// Three more taps with Prev Tool still held make four in a row, which is expected to
		// restart to the welcome scene.
		for (int i = 0; i < 3; i++) TapButton("Next Tool");
		Stub.Step(10);
		Assert.Equal("Exhibit_Welcome", ActiveScene);
	}

	[Fact]
	public void ExhibitWelcomeOpensSettingsOnF3AndStartsTheTutorialOnAnyKeyAfterTheDelay()
	{
		GameObject window = null;
		Exhibit("Exhibit_Welcome", () =>
		{
			new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			window = new GameObject("Settings");
			LabelledButton("Back", "Back", window.transform);
			window.AddComponent<SettingsWindow>();
			window.SetActive(false);
			Child<Exhibit_Welcome_Logic>("Welcome")._SettingsWindow = window;
		});
		TapKey(KeyCode.Space);
		Stub.Step(60);
		TapKey(KeyCode.F3);
		Assert.True(window.activeSelf);
		// Opening the window is expected to send OnSettingsShow once and select its Back button.
		Assert.Equal(1, window.GetComponent<SettingsWindow>().Shown);
		Assert.Equal("Back", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
		// A key pressed while the settings window is open is expected not to start the tutorial.
		TapKey(KeyCode.Space);
		window.SetActive(false);
		Stub.Step();
		TapKey(KeyCode.Space);
		// Right after the window closes a key is expected not to start the fade; 60 frames later
		// one does, and the tutorial loads within 120 frames.
		Assert.False(pcScreenFader.Instance.IsFadingOutToNextScene);
		Stub.Step(60);
		TapKey(KeyCode.Space);
		Assert.True(pcScreenFader.Instance.IsFadingOutToNextScene);
		Stub.Step(120);
		Assert.Equal("Exhibit_Tutorial", ActiveScene);
	}

	/// <summary>
	/// Clears the private static flag so the first-time setup runs again in this test.
	/// </summary>
	static void ResetTrailerFirstSetup() => typeof(pcBoot_TrailerRecording_Logic).GetField("sDidFirstSetup", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);

	[Fact]
	public void TrailerBootMenuListsEveryLevelAndSetsUpTheRecordingOnce()
	{
		ResetTrailerFirstSetup();
		pcPlayer_Tool_Broom broom = Stub.Prefab("Broom").AddComponent<pcPlayer_Tool_Broom>();
		// The broom's size has two levels, so maxing out gives level 2 and turning it off gives 0.
		broom._Size._Levels.Add(new pcPlayer_Tool_Base.CUpgradableStatFloat.CLevel());
		broom._Size._Levels.Add(new pcPlayer_Tool_Base.CUpgradableStatFloat.CLevel());
		pcBoot_TrailerRecording_Logic menu = null;
		Begin("pcBoot_TrailerRecording", () =>
		{
			Scenes.BuildEngineObject().AddComponent<pcPersistentData>();
			Transform list = new GameObject("Levels").transform;
			menu = Child<pcBoot_TrailerRecording_Logic>("Trailer");
			menu._LevelButtonTemplate = LabelledButton("Template", "", list).gameObject;
			menu._PlayerTools.Add(broom);
			menu._UnlockAllTools = true;
		});
		Transform levels = menu._LevelButtonTemplate.transform.parent;
		Button[] buttons = levels.GetComponentsInChildren<Button>();
		// Sixteen buttons are expected, with pcAppScene first, pcDiner at index 3 and
		// pcRichMansion last.
		Assert.Equal(16, buttons.Length);
		Assert.Equal(new[] { "pcAppScene", "pcDiner", "pcRichMansion" }, new[] { 0, 3, 15 }.Select(i => Label(buttons[i])));
		// The first setup is expected to give 2000 cash, unlock the broom and set the music, HUD
		// and decor config flags.
		Assert.Equal(2000, pcPersistentData.Instance._Cash);
		Assert.True(pcPersistentData.Instance._Tools._BroomUnlocked);
		Assert.Equal(2, broom._Size.GetLevel());
		pcConfig config = pcConfig.Instance;
		Assert.True(config.GetBool("AUDIO.DisableMusic", false) && !config.GetBool("GAME.ShowHUD", true) && config.GetBool("GAME.UnlockAllDecors", false));

		menu.OnMaxOutToolsToggle(false);
		menu.OnUnlockAllDecorsToggle(false);
		Assert.Equal(0, broom._Size.GetLevel());
		Assert.False(config.GetBool("GAME.UnlockAllDecors", true));
		pcPersistentData.Instance._Cash = 5;
		Click(buttons[3]);
		Stub.Step();
		Assert.Equal("pcDiner", ActiveScene);
		SceneManager.LoadScene("pcBoot_TrailerRecording");
		Stub.Step();
		// The cash set to 5 survives reloading the menu, so the first setup is expected to run
		// only once.
		Assert.Equal(5, pcPersistentData.Instance._Cash);
		menu = Object.FindObjectOfType<pcBoot_TrailerRecording_Logic>();
		menu.OnQuitClick();
		Assert.True(Stub.QuitRequested);
	}

	[Fact]
	public void TableDemoTurnsTheCsvIntoTableCode()
	{
		C2TDemo demo = null;
		Begin("pcLevel", () =>
		{
			demo = Child<C2TDemo>("Demo");
			demo.csv = new TextAsset("a,b\n1,2");
			demo.input = Child<InputField>("Input");
			demo.output = Child<Text>("Output");
			demo.output.text = "old";
		});
		Stub.Step();
		// On start the input is expected to show the CSV and the output to be cleared.
		Assert.Equal("a,b\n1,2", demo.input.text);
		Assert.Equal("", demo.output.text);
		demo.Generate();
		// The output is expected to be exactly what TableCodeGen makes for a class named
		// SampleTable.
		Assert.Equal(TableCodeGen.Generate("a,b\n1,2", "SampleTable"), demo.output.text);
		Assert.Contains("public string a;", demo.output.text);
		demo.input.text = "";
		// An empty input is still expected to give a SampleTable class.
		demo.Generate();
		Assert.Contains("class SampleTable", demo.output.text);
	}
}
