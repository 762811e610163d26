// Area 9: cleaning tools and their systems, built as a level scene holds them and run by frames and Rewired input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PC;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test builds its own scene through Level, then drives it frame by frame with Step and with
/// Rewired input through Hold and Press. It reads results back through asserts, the Log list, the
/// Events recorder and Probe components.
/// </summary>
public class ToolsTests : EngineTest
{
	#region Scene helpers (shared with InteractTests)
	/// <summary>
	/// Holds the text of every message Unity logs while a level is loaded. Level clears it at the
	/// start, so asserts only see messages from the current scene setup and the frames after it.
	/// </summary>
	internal static readonly List<string> Log = new List<string>();
	static void OnLog(string inText, string inStack, LogType inType) => Log.Add(inText);
	/// <summary>
	/// Rewired player 0. Every input helper below writes its button state through this player.
	/// </summary>
	internal static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);
	internal static void Step(int inFrames = 1) => Stub.Step(inFrames);
	/// <summary>
	/// The state stays as set until the next call. Holding therefore spans as many frames as the
	/// Step calls that follow it.
	/// </summary>
	internal static void Hold(bool inDown, string inAction = "Use Tool") => Pad.SetButton(inAction, inDown);
	/// <summary>
	/// A press takes two frames: one frame down, then one frame up. A test that needs a gap between
	/// presses adds its own Step calls, such as Step(12) or Step(20).
	/// </summary>
	internal static void Press(string inAction) { Hold(true, inAction); Step(); Hold(false, inAction); Step(); }
	/// <summary>
	/// Only valid once Level has added the Save object. Before that, pcPersistentData.Instance has
	/// nothing to read.
	/// </summary>
	static pcPersistentData.CToolInfo Tools => pcPersistentData.Instance._Tools;
	internal static Vector3 V(float inX, float inY = 0f, float inZ = 0f) => new Vector3(inX, inY, inZ);
	/// <summary>
	/// Object.FindObjectsOfType leaves out inactive objects. Counts of grime, blobs or clouds
	/// therefore drop as soon as those objects are deactivated.
	/// </summary>
	internal static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
	/// <summary>
	/// Compares each source against the list's first clip only. This works because Add gives every
	/// list exactly one clip, named after its field.
	/// </summary>
	internal static bool Playing(CAudioClipList inList) => All<AudioSource>().Any(s => s.isPlaying && s.clip == inList._Clips[0]);

	/// <summary>Loads a level with the engine object, event system, save data (every tool unlocked) and sound manager, then what inBuild makes.</summary>
	internal static T Level<T>(Func<T> inBuild, string inName = "pcDiner")
	{
		// Assigned inside the Begin callback and returned after Begin. The caller receives
		// whatever inBuild made.
		T built = default;
		Log.Clear();
		// The handler is removed before it is added. Several tests call Level twice, and this
		// keeps a single subscription, so each message lands in Log once.
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		Begin(inName, () =>
		{
			Scenes.BuildEngineObject();
			new GameObject("EventSystem").AddComponent<pcEventSystem>();
			// Every tool starts unlocked. A builder that needs a locked tool clears its flag
			// itself, which works because inBuild runs after this line.
			pcPersistentData.CToolInfo tools = new GameObject("Save").AddComponent<pcPersistentData>()._Tools;
			tools._SprayerUnlocked = tools._MopUnlocked = tools._AirFreshenerUnlocked = true;
			new GameObject("Sound").AddComponent<pcSoundManager>();
			// Runs last, so everything it creates can already find the engine object, event
			// system, save data and sound manager.
			built = inBuild();
		});
		return built;
	}

	/// <summary>Adds a component whose sounds each get a clip named after their field.</summary>
	internal static T Add<T>(GameObject inGO) where T : Component
	{
		T c = inGO.AddComponent<T>();
		// Only public instance fields are scanned. Only lists and children that already exist on
		// the new component get a clip, because the value is read, not created.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// 44100 samples, one channel, at 44100 Hz gives a one-second clip. Its name is the
			// field name, which Playing relies on to tell sounds apart.
			if (f.GetValue(c) is CAudioClipList l) l._Clips = new[] { AudioClip.Create(f.Name, 44100, 1, 44100, false) };
			if (f.GetValue(c) is CAudioSourceChild s) s._Clip = AudioClip.Create(f.Name, 44100, 1, 44100, false);
		}
		return c;
	}

	/// <summary>
	/// With a null parent the object sits at the scene root, so inPos is effectively a world
	/// position. Otherwise inPos is relative to the parent.
	/// </summary>
	internal static T Child<T>(Component inParent, string inName, Vector3 inPos = default) where T : Component
	{
		GameObject go = new GameObject(inName);
		// The conditional uses Unity's bool conversion on inParent. A destroyed parent is
		// therefore treated like null.
		go.transform.SetParent(inParent ? inParent.transform : null);
		go.transform.localPosition = inPos;
		return Add<T>(go);
	}

	internal static GameObject NewPlayer()
	{
		// The "Player" tag is set on creation, before any tool component is added.
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.AddComponent<CapsuleCollider>();
		player.AddComponent<pcPlayer>();
		// Going through Add gives the manager's sound fields their clips, like the tools' own
		// sounds.
		Add<pcPlayer_ToolManager>(player);
		return player;
	}

	internal static ParticleSystem Vfx(Component inParent)
	{
		// The VFX starts stopped. Later isPlaying and isEmitting checks then reflect only what the
		// code under test started.
		ParticleSystem ps = Child<ParticleSystem>(inParent, "VFX");
		ParticleSystem.MainModule main = ps.main;
		main.playOnAwake = false;
		return ps;
	}

	internal static Rigidbody Body(string inName, Vector3 inPos, bool inKinematic = false, Component inParent = null)
	{
		Rigidbody rb = Child<Rigidbody>(inParent, inName, inPos);
		// Every body gets a 0.1-radius sphere collider. Hit points sit 0.1 short of a body's
		// centre: the pistol's hit VFX at z 2.9 for a target at z 3.
		rb.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
		rb.isKinematic = inKinematic;
		return rb;
	}

	/// <summary>
	/// One level per value, costing its index × 100. For values 1 and 2, level 0 costs 0 and level
	/// 1 costs 100. That is why the broom reports 100 as the cost to upgrade from level 0.
	/// </summary>
	static void Levels(pcPlayer_Tool_Base.CUpgradableStatFloat inStat, params float[] inValues)
		=> inStat._Levels = inValues.Select((v, i) => new pcPlayer_Tool_Base.CUpgradableStatFloat.CLevel { _Value = v, _UpgradeCost = i * 100 }).ToList();

	/// <summary>Records the events the systems broadcast, in order.</summary>
	internal sealed class Events : pcGrimeSystem.IFullyCleaned, pcGrime.ICleaned, pcMopSystem.IFullyCleaned, pcMoppable.ICleaned, pcSprayerSystem.IFullyCleaned,
		pcSprayable.ICleaned, pcPlayer_Tool_AirFreshener.IUsed, pcInteractable.ITriggered
	{
		readonly List<string> _Got = new List<string>();
		/// <summary>
		/// Registers with pcEventSystem once per implemented interface, by building
		/// pcEventSystem.Register&lt;T&gt; through reflection for each interface type. Every
		/// broadcast kind listed on the class is therefore heard by one instance.
		/// </summary>
		public Events() { foreach (Type i in GetType().GetInterfaces()) typeof(pcEventSystem).GetMethod("Register").MakeGenericMethod(i).Invoke(null, new object[] { this }); }
		/// <summary>
		/// Joined with spaces so a test can compare the whole ordered sequence as one string, for
		/// example "Grime Grime GrimeSystem".
		/// </summary>
		public override string ToString() => string.Join(" ", _Got);
		public void OnGrimeSystemFullyCleaned() => _Got.Add("GrimeSystem");
		public void OnGrimeCleaned(pcGrime inGrime) => _Got.Add("Grime");
		public void OnMopSystemFullyCleaned() => _Got.Add("MopSystem");
		public void OnMoppableCleaned(pcMoppable inMoppable) => _Got.Add("Moppable");
		public void OnSprayerSystemFullyCleaned() => _Got.Add("SprayerSystem");
		public void OnSprayableCleaned(pcSprayable inSprayable) => _Got.Add("Sprayable");
		public void OnAirFreshenerUsed() => _Got.Add("AirFreshener");
		/// <summary>
		/// The flag picks which of two tokens is recorded, so one recorder separates long and short
		/// interactions.
		/// </summary>
		public void OnInteractableTrigerred(pcInteractable inInteractable, bool inIsLong) => _Got.Add(inIsLong ? "Long" : "Short");
	}

	/// <summary>Records the messages sent to what the tools and interactions touch, in order.</summary>
	public sealed class Probe : MonoBehaviour
	{
		/// <summary>
		/// Each Msg method below appends one token. Asserts on the joined string check both which
		/// calls reached the object and in what order.
		/// </summary>
		readonly List<string> _Got = new List<string>();
		public override string ToString() => string.Join(" ", _Got);
		public void MsgHitBySprayBlob(pcPlayer_Tool_Sprayer_Blob inBlob) => _Got.Add("SprayBlob");
		public void MsgHitByBullet() => _Got.Add("Bullet");
		public void MsgAboutToBePlayerPickedUp(GameObject inPlayer) => _Got.Add("AboutToBePickedUp");
		public void MsgPlayerPickedUp(GameObject inPlayer) => _Got.Add("PickedUp");
		public void MsgPlayerDropped() => _Got.Add("Dropped");
		public void MsgInteractableTriggerInteraction() => _Got.Add("Short");
		public void MsgInteractableTriggerLongInteraction() => _Got.Add("Long");
	}
	#endregion

	#region Tool and system builders
	/// <summary>A broom of size 1 (2 upgraded) whose kinematic trigger hitbox follows the player 1.6 ahead.</summary>
	static pcPlayer_Tool_Broom Broom(GameObject inPlayer)
	{
		// Size levels 1 and 2. The hitbox's x scale is asserted to be 2 at size 1 and 4 at size 2.
		pcPlayer_Tool_Broom broom = Child<pcPlayer_Tool_Broom>(inPlayer.transform, "Broom");
		Levels(broom._Size, 1f, 2f);
		// A kinematic trigger hitbox under the broom: a 0.5-radius sphere stretched to 2 on x, so
		// it sweeps a wide, shallow band.
		Rigidbody box = Body("Hitbox", V(0f), true, broom);
		box.transform.localScale = V(2f, 1f, 1f);
		box.GetComponent<SphereCollider>().isTrigger = true;
		box.GetComponent<SphereCollider>().radius = 0.5f;
		pcBroom_Hitbox hitbox = broom._BroomHitbox = Add<pcBroom_Hitbox>(box.gameObject);
		hitbox._myBroom = broom;
		// The hitbox follows the broom's transform, and the same transform serves as its visuals
		// and mesh.
		hitbox._TransformToFollow = hitbox._BroomVisuals = hitbox._Mesh = broom.transform;
		hitbox._BroomVFX = Vfx(box);
		return broom;
	}

	static GameObject LittleGrime(int inLayer = 0)
	{
		// The layer can be set per prefab. The grime test instantiates one on layer 6 and checks
		// that it falls instead of popping upward.
		GameObject prefab = Stub.Prefab("Little");
		prefab.layer = inLayer;
		Add<Rigidbody>(prefab).gameObject.AddComponent<pcGrime_LittleSpawn>();
		return prefab;
	}

	static pcGrime Grime(Vector3 inPos, GameObject inLittle = null)
	{
		// A root-level grime with a box collider. inLittle is the prefab it breaks into, and the
		// poof VFX is stopped until it breaks.
		pcGrime grime = Child<pcGrime>(null, "Grime", inPos);
		grime.gameObject.AddComponent<BoxCollider>();
		grime._LittleGrimePrefab = inLittle;
		grime._PoofVFX = Vfx(grime);
		return grime;
	}

	/// <summary>
	/// A mop system whose sparkle VFX starts stopped.
	/// </summary>
	static pcMopSystem MopSystem() { pcMopSystem s = Child<pcMopSystem>(null, "MopSystem"); s._CleanedSparkleVFX = Vfx(s).gameObject; return s; }

	/// <summary>A unit dirt quad lying flat on layer 9.</summary>
	static T Patch<T>(float inX, float inZ = 0f) where T : pcMoppable
	{
		// Layer 9 matches the mop's mask 1 << 9. The 90° turn about x lays the quad flat on the
		// floor.
		GameObject go = new GameObject("Patch") { layer = 9 };
		go.transform.SetPositionAndRotation(V(inX, 0f, inZ), Quaternion.Euler(90f, 0f, 0f));
		go.AddComponent<BoxCollider>().isTrigger = true;
		// Gives the renderer a material for the code under test to work on. Dirt reads a _DirtMask
		// texture back from it.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		T patch = Add<T>(go);
		patch._myCleanedVFX = Vfx(patch);
		return patch;
	}

	/// <summary>
	/// Reads the red channel of the patch's _DirtMask at pixel (8, 8) by default. In these asserts
	/// 1 means dirty and 0 means scrubbed.
	/// </summary>
	static float Dirt(pcMoppable inPatch, int inX = 8, int inY = 8) => ((Texture2D)inPatch.GetComponent<Renderer>().material.GetTexture("_DirtMask")).GetPixel(inX, inY).r;
	/// <summary>
	/// Mops at the patch centre with radius 0.75 and strength 1. The asserts show this leaves a
	/// patch cleaned.
	/// </summary>
	static void Mop(pcMoppable inPatch) => inPatch.PerformMopping(inPatch.transform.position, 0.75f, 1f);

	static pcSprayerSystem SprayerSystem()
	{
		pcSprayerSystem system = Child<pcSprayerSystem>(null, "SprayerSystem");
		// The dirt overlay starts at alpha 0.8. A fresh sprayable's overlay is asserted to carry
		// that same 0.8.
		system._DirtMaterial = new Material((Shader)null);
		system._DirtMaterial.SetFloat("_Alpha", 0.8f);
		system._CleanedSparkleVFX = Vfx(system).gameObject;
		return system;
	}

	static T Dirty<T>(float inX, int inBlobsNeeded = 3, float inZ = 0f) where T : pcSprayable
	{
		// Placed 1 up at the given x and z. Each sprayable needs inBlobsNeeded blob hits, 3 by
		// default.
		T dirty = Child<T>(null, "Dirty", V(inX, 1f, inZ));
		dirty.gameObject.AddComponent<BoxCollider>();
		dirty.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		dirty._BlobsNeededToClean = inBlobsNeeded;
		return dirty;
	}

	/// <summary>
	/// The dirt overlay is taken as the renderer's last shared material.
	/// </summary>
	static float Alpha(pcSprayable inDirty) => inDirty.GetComponent<Renderer>().sharedMaterials.Last().GetFloat("_Alpha");
	/// <summary>
	/// The overlay count is every material beyond the first. 1 means the overlay is present and 0
	/// means it was dropped.
	/// </summary>
	static int Overlays(pcSprayable inDirty) => inDirty.GetComponent<Renderer>().sharedMaterials.Length - 1;

	static pcLevelDefinition LevelDefinition()
	{
		// Attached to a pcLevelSettings object. The systems read threshold overrides from this
		// definition.
		pcLevelDefinition level = ScriptableObject.CreateInstance<pcLevelDefinition>();
		Child<pcLevelSettings>(null, "Level")._LevelDefinition = level;
		return level;
	}

	/// <summary>
	/// Placed at (0, 3, -2) and tagged so it becomes the main camera. The pistol test puts its
	/// target at the camera's height, straight ahead along z.
	/// </summary>
	static void MainCamera() => Child<Camera>(null, "Camera", V(0f, 3f, -2f)).tag = "MainCamera";
	#endregion

	[Fact]
	public void ToolManagerCyclesActiveUnlockedToolsWithNextAndPrev()
	{
		// Registers A, a locked sprayer and B, plus an inactive "Off". _FirstActiveToolIndex 1
		// selects the second unlocked tool.
		pcPlayer_ToolManager m = Level(() =>
		{
			GameObject p = NewPlayer();
			Child<pcPlayer_Tool_Pistol>(p.transform, "A");
			Tools._SprayerUnlocked = false;
			// Locked before the sprayer is added. The asserts show it stays out of the unlocked
			// list but counts among all three tools, while the inactive one is not counted
			// anywhere.
			Child<pcPlayer_Tool_Sprayer>(p.transform, "Locked")._BlobPrefab = Stub.Prefab("Blob");
			Child<pcPlayer_Tool_Pistol>(p.transform, "B");
			Child<pcPlayer_Tool_Pistol>(p.transform, "Off").gameObject.SetActive(false);
			p.GetComponent<pcPlayer_ToolManager>()._FirstActiveToolIndex = 1;
			return p.GetComponent<pcPlayer_ToolManager>();
		});
		Step();
		Assert.Equal("A B", string.Join(" ", m.UnlockedToolList.Select(t => t.name)));
		Assert.Equal(3, m.AllToolList.Count);
		Assert.True(m.ActiveTool.name == "B" && m.ActiveTool.IsActive);
		Step(20);
		// With two unlocked tools, Next from B wraps to A and deactivates B.
		Press("Next Tool");
		Assert.True(m.ActiveTool.name == "A" && !m.UnlockedToolList[1].IsActive);
		// This second press comes only two frames after the switch and leaves A active. The other
		// presses are preceded by Step(20).
		Press("Next Tool");
		Assert.Equal("A", m.ActiveTool.name);
		Step(20);
		Press("Prev Tool");
		Assert.Equal("B", m.ActiveTool.name);
		m.ChangeTool<pcPlayer_Tool_Mop>();
		// Asking for a tool type the player does not carry only logs a message; the active tool is
		// unchanged.
		Assert.Contains("ToolManager: Couldn't find tool of type: pcPlayer_Tool_Mop", Log);
	}

	[Fact]
	public void ToolBaseTogglesUseByConfigNamesItselfUpgradesStatsAndStopsWhenTheLevelPauses()
	{
		pcPlayer_Tool_Broom broom = Level(() =>
		{
			GameObject loc = new GameObject("Localization");
			Add<pcLocalizer>(loc);
			// A two-column CSV that maps the key Tools_Broom to the English text Broom, which
			// NameLocalized must return.
			Add<pcCutsceneLinesLibrary>(loc)._SourceAssets = new[] { new TextAsset("Key,english\nTools_Broom,Broom\n") };
			GameObject p = NewPlayer();
			Broom(p)._Name = "Broom";
			Child<pcPlayer_Tool_Pistol>(p.transform, "Pistol");
			return p.GetComponentInChildren<pcPlayer_Tool_Broom>();
		});
		// Set after Level but before the first frame, so every Use Tool press flips use on or off
		// instead of needing a held button.
		pcConfig.Instance.SetBool("GAME.UseButtonIsToggle", true);
		Step();
		Assert.Equal("Broom", broom.NameLocalized);
		Assert.False(Playing(broom._DrawSFX));
		Press("Use Tool");
		Step(5);
		Assert.True(broom.IsBeingUsed);
		Press("Use Tool");
		Assert.False(broom.IsBeingUsed);

		Assert.Equal(100, broom._Size.GetCostToUpgrade());
		// Called twice, but only one level exists above level 0. The stat ends at level 1 with
		// value 2, and a cost of -1 marks it as maxed out.
		broom._Size.IncrementLevelIfAllowed();
		broom._Size.IncrementLevelIfAllowed();
		Assert.Equal(1, Tools.GetToolStatLevel("broom_size"));
		Assert.True(broom._Size.GetValue() == 2f && broom._Size.GetCostToUpgrade() == -1 && broom.AreAllStatsMaxedOut());
		Step(120);
		pcPlayer_ToolManager manager = broom.GetComponentInParent<pcPlayer_ToolManager>();
		// The upgraded size shows only after switching away and back: the hitbox x scale becomes 4
		// (2 × size 2), and the draw sound plays on re-selection.
		manager.ChangeTool(1);
		Step();
		manager.ChangeTool(0);
		Assert.Equal(4f, broom._BroomHitbox.transform.localScale.x);
		Assert.True(Playing(broom._DrawSFX));

		Press("Use Tool");
		pcLevelMonoBehaviorUpdateManager.CreateInstanceIfNeeded();
		// Ending the level through the update manager turns use off within one frame, even though
		// toggle mode left it on.
		pcLevelMonoBehaviorUpdateManager.Instance.OnLevelEnding();
		Step();
		Assert.False(broom.IsBeingUsed);
	}

	[Fact]
	public void BroomSweepBustsGrimeAndPushesLightBodies()
	{
		(pcPlayer_Tool_Broom broom, pcGrime grime, Rigidbody light, Rigidbody heavy) = Level(() =>
		{
			Child<pcGrimeSystem>(null, "GrimeSystem");
			// The grime sits 1.6 ahead of the player. Two bodies stand 0.6 to either side at the
			// same distance.
			return (Broom(NewPlayer()), Grime(V(0f, 0f, 1.6f), LittleGrime()), Body("Box", V(0.6f, 0f, 1.6f)), Body("Safe", V(-0.6f, 0f, 1.6f)));
		});
		// Gravity is off, so any velocity comes from the sweep. The 10-mass body is pushed, while
		// the 50-mass body is asserted to stay at zero velocity.
		light.useGravity = heavy.useGravity = false;
		light.mass = 10f;
		heavy.mass = 50f;
		Events events = new Events();
		Step();
		Assert.True(broom.IsActive && broom._BroomHitbox.gameObject.activeSelf);
		Assert.Equal(2f, broom._BroomHitbox.transform.localScale.x);

		Hold(true);
		for (int i = 0; i < 80; i++)
		{
			// Sways the player along x by 0.3 × sin(i × 0.2) each frame while the button is held.
			broom.transform.parent.position = V(0.3f * Mathf.Sin(i * 0.2f));
			Step();
			if (i == 20) Assert.True(light.velocity.magnitude > 3.9f && heavy.velocity == Vector3.zero);
		}
		Assert.True(broom.IsBeingUsed && !grime.gameObject.activeSelf);
		Assert.Equal(3, All<pcGrime_LittleSpawn>().Length);
		// Breaking the scene's only grime yields three pieces, one Grime event and then the
		// system's completion event.
		Assert.Equal("Grime GrimeSystem", $"{events}");
		Assert.True(Playing(broom._BroomHitbox._GrimeBustSFX));
		Hold(false);
		Step();
		Assert.False(broom.IsBeingUsed);
	}

	[Fact]
	public void GrimeShakesWhenHitAndBreaksOnceIntoPiecesThatPopUnlessUnready()
	{
		pcGrime grime = Level(() => { Child<pcGrimeSystem>(null, "GrimeSystem"); return Grime(V(0f, 0f, 5f), LittleGrime()); });
		Events events = new Events();
		Step(2);
		// A 0.5 hit only shakes the grime: it is off its spot 3 frames later and back 30 frames
		// after that.
		grime.OnHitByGrimeBuster(0.5f, Vector3.zero);
		Step(3);
		Assert.NotEqual(V(0f, 0f, 5f), grime.transform.position);
		Step(30);
		Assert.Equal(V(0f, 0f, 5f), grime.transform.position);

		// Two 0.6 hits in a row break it at once. The asserts check for one cleaned count and one
		// event, and that the poof VFX is detached from the grime and playing.
		grime.OnHitByGrimeBuster(0.6f, Vector3.forward);
		grime.OnHitByGrimeBuster(0.6f, Vector3.forward);
		Assert.False(grime.gameObject.activeSelf);
		Assert.True(pcGrimeSystem.Instance._GrimeCleaned == 1 && $"{events}" == "Grime");
		Assert.True(grime._PoofVFX.isPlaying && grime._PoofVFX.transform.parent == null);
		Step(2);
		Assert.Equal(3, All<pcGrime_LittleSpawn>().Length);
		// At this point every Rigidbody is a spawned piece. Each must be moving up faster than 3
		// and forward, along the hit direction, faster than 0.5.
		Assert.All(All<Rigidbody>(), p => Assert.True(p.velocity.y > 3f && p.velocity.z > 0.5f));
		// A piece instantiated on layer 6 gets no pop and is falling two frames later.
		Rigidbody unready = Object.Instantiate(LittleGrime(6)).GetComponent<Rigidbody>();
		Step(2);
		Assert.True(unready.velocity.y < 0f);
	}

	[Fact]
	public void GrimeSystemFinishesOnceAllGrimeIsCleanedJinglesLaterAndOffersTheBroomOnlyWithGrime()
	{
		pcGrime[] grimes = Level(() => { Child<pcGrimeSystem>(null, "GrimeSystem"); return new[] { Grime(V(0f)), Grime(V(1f)) }; });
		pcGrimeSystem system = pcGrimeSystem.Instance;
		Events events = new Events();
		Step();
		// The system counts as available only while grime exists and the broom is unlocked.
		// Relocking the broom flips it to false without a frame passing.
		Assert.True(system.AvailabelThisLevel);
		Tools._BroomUnlocked = false;
		Assert.False(system.AvailabelThisLevel);
		grimes[0].OnHitByGrimeBuster(2f, Vector3.zero);
		Step();
		// One of two grimes cleaned gives 0.5.
		Assert.True(system.CleanedAmount == 0.5f && system.GrimesRemaining == 1);
		grimes[1].OnHitByGrimeBuster(2f, Vector3.zero);
		Step(28);
		// The level counts as fully cleaned right away. The jingle has not started 29 frames after
		// the first hit and is playing 3 frames later.
		Assert.True(system.IsCleanedFully && !Playing(system._FullyCleanedSFX));
		Assert.Equal("Grime Grime GrimeSystem", $"{events}");
		Step(3);
		Assert.True(Playing(system._FullyCleanedSFX));

		// A second level with one grime. InstantClean removes the grime without counting it as
		// cleaned, and with _PlayFullyCleanedSFX off the jingle stays silent.
		system = Level(() => { Grime(V(0f)); return Child<pcGrimeSystem>(null, "GrimeSystem"); }, "pcAirport");
		system._PlayFullyCleanedSFX = false;
		system.InstantClean();
		system.PlayFullyCleanedSFXIfCan();
		Assert.True(system.IsCleanedFully && system._GrimeCleaned == 0 && All<pcGrime>().Length == 0);
		Step(40);
		Assert.False(Playing(system._FullyCleanedSFX));
		// A level with no grime at all is neither available nor fully cleaned.
		system = Level(() => Child<pcGrimeSystem>(null, "GrimeSystem"), "pcCastle01");
		Step();
		Assert.False(system.AvailabelThisLevel || system.IsCleanedFully);
	}

	[Fact]
	public void DustpanGathersLittleGrimeIntoAClusterAndLaunchesItOnRelease()
	{
		pcPlayer_Tool_Dustpan pan = Level(() =>
		{
			GameObject p = NewPlayer();
			Child<pcPlayer_Tool_Pistol>(p.transform, "Pistol");
			pcPlayer_Tool_Dustpan d = Child<pcPlayer_Tool_Dustpan>(p.transform, "Dustpan");
			GameObject cluster = Stub.Prefab("Cluster");
			cluster.AddComponent<Rigidbody>().isKinematic = true;
			cluster.AddComponent<Rewired.ComponentControls.Effects.RotateAroundAxis>();
			cluster.AddComponent<pcGrime_GatheredCluster>();
			// The pan's trigger hitbox sits 1 ahead and follows a marker at the same spot. Five
			// pieces 0.02 apart lie inside it.
			Rigidbody box = Body("Hitbox", V(0f, 0f, 1f), true);
			box.GetComponent<SphereCollider>().isTrigger = true;
			pcDustpan_Hitbox hitbox = Add<pcDustpan_Hitbox>(d._DustpanHitbox = box.gameObject);
			hitbox._TransformToFollow = Child<Transform>(p.transform, "Follow", V(0f, 0f, 1f));
			(hitbox._GatheredClusterPool = Child<EZObjectPools.EZObjectPool>(null, "Pool")).Template = cluster;
			for (int i = 0; i < 5; i++) Body("Little", V(0.02f * i, 0f, 1f), true).gameObject.AddComponent<pcGrime_LittleSpawn>();
			return d;
		});
		pcPlayer_ToolManager manager = pan.GetComponentInParent<pcPlayer_ToolManager>();
		Step();
		// The hitbox stays off while the pistol, the first tool, is active. It switches with the
		// dustpan's selection.
		Assert.False(pan._DustpanHitbox.activeSelf);
		manager.ChangeTool<pcPlayer_Tool_Dustpan>();
		Assert.True(pan._DustpanHitbox.activeSelf);
		Hold(true);
		Step(3);
		Assert.Empty(All<pcGrime_LittleSpawn>());
		Rigidbody cluster = All<pcGrime_GatheredCluster>().Single().GetComponent<Rigidbody>();
		// Three held frames turn all five pieces into one kinematic cluster of scale 0.24.
		Assert.True(Mathf.Approximately(cluster.transform.localScale.x, 0.24f) && cluster.isKinematic);
		Hold(false);
		Step(2);
		// On release the cluster becomes dynamic and flies forward faster than 2 along z.
		Assert.True(!cluster.isKinematic && cluster.velocity.z > 2f);
		manager.ChangeTool(0);
		Assert.False(pan._DustpanHitbox.activeSelf);
	}

	[Fact]
	public void MopExtendsWhileHeldAndScrubsThePatchUnderItsMovingHead()
	{
		(pcPlayer_Tool_Mop mop, pcMoppable patch) = Level(() =>
		{
			MopSystem();
			pcPlayer_Tool_Mop m = Child<pcPlayer_Tool_Mop>(NewPlayer().transform, "Mop");
			// Strength 0.5 and radius 0.75. The extended head sits 2 ahead, right over the patch
			// at z 2.
			Levels(m._Strength, 0.5f);
			Levels(m._Radius, 0.75f);
			m._MopMesh = Child<Transform>(m, "Mesh").gameObject;
			m._MopHeadTransform = m._MopHeadMesh = Child<Transform>(m._MopMesh.transform, "Head");
			m._MopMesh_RetractedTransform = m.transform;
			m._MopMesh_ExtendedTransform = Child<Transform>(m, "Extended", V(0f, 0f, 2f));
			// Only colliders on layer 9, the layer Patch uses, are scrubbed.
			m._MopLayerMask = 1 << 9;
			m._MopVFX = Vfx(m);
			return (m, Patch<pcMoppable>(0f, 2f));
		});
		Step();
		Assert.True(mop._MopMesh.activeSelf);
		Hold(true);
		Step(40);
		Assert.True(mop.IsBeingUsed && mop._MopHeadTransform.position == V(0f, 0f, 2f));
		// While the head stands still, the patch centre goes down to 0.5, one strength step, and
		// another 30 frames leave it there.
		Assert.Equal(0.5f, Dirt(patch), 2);
		Assert.True(mop._MopVFX.isEmitting && mop._MopOngoingSFX.IsPlaying());
		Step(30);
		Assert.Equal(0.5f, Dirt(patch), 2);

		// Shifting the player 0.2 along x moves the head over the patch, which then finishes
		// cleaning.
		mop.transform.parent.position = V(0.2f);
		Step(20);
		Assert.True(patch.IsCleaned);
		// Moved 5 away from the patch, the VFX and ongoing sound stop although the button is still
		// held.
		mop.transform.parent.position = V(5f);
		Step(20);
		Assert.False(mop._MopVFX.isEmitting || mop._MopOngoingSFX.IsPlaying());
		Hold(false);
		Step();
		Assert.False(mop.IsBeingUsed);
	}

	[Fact]
	public void MoppablePatchCleansBelowThresholdDirtyOnesShrinkWhenTheSystemIsDoneAndLockedOnesHide()
	{
		(pcMoppable quiet, pcMoppable loud, pcMoppable dirty, pcMoppable_Toxic toxic) = Level(() =>
		{
			// With a threshold of 0.75, three of the four patches finish the system.
			MopSystem()._FullyCleanedTreshold = 0.75f;
			return (Patch<pcMoppable>(0f), Patch<pcMoppable>(3f), Patch<pcMoppable>(6f), Patch<pcMoppable_Toxic>(9f));
		});
		quiet._PlayCleanedVFX = loud._PlayCleanedSparkleVFX = false;
		toxic._TargetMesh = Child<Transform>(toxic, "Goo");
		toxic._MinScale = 0.2f;
		Step();
		// A 0.25 radius clears the centre pixel but leaves the corner pixel (0, 0) at 1, so the
		// patch is not counted as cleaned yet.
		loud.PerformMopping(loud.transform.position, 0.25f, 1f);
		Assert.True(Dirt(loud) == 0f && Dirt(loud, 0, 0) == 1f && !loud.IsCleaned);
		Mop(loud);
		// The full mop cleans it, hides its renderer and plays its own VFX. The quiet patch has
		// _PlayCleanedVFX off, so its VFX object is inactive.
		Assert.True(loud.IsCleaned && !loud.GetComponent<Renderer>().enabled && loud._myCleanedVFX.isPlaying);
		Mop(quiet);
		Assert.True(quiet.IsCleaned && !quiet._myCleanedVFX.gameObject.activeSelf);
		// A strength of 4 shrinks the goo to a y scale of 0.6 but does not clean the patch and
		// leaves the mask at 1. A strength of 5 then cleans it and hides the goo.
		toxic.PerformMopping(V(0f), 0f, 4f);
		Assert.True(toxic._TargetMesh.localScale.y == 0.6f && !toxic.IsCleaned && Dirt(toxic) == 1f);
		toxic.PerformMopping(V(0f), 0f, 5f);
		Assert.True(toxic.IsCleaned && !toxic._TargetMesh.gameObject.activeSelf);

		// Three cleaned of four meets the 0.75 threshold.
		Assert.True(pcMopSystem.Instance.IsCleanedFully);
		Step(30);
		// The remaining patch shrinks to about half scale within 30 frames, ignores mopping, and
		// is inactive after 31 more frames.
		Assert.Equal(0.5f, dirty.transform.localScale.x, 1);
		Mop(dirty);
		Assert.False(dirty.IsCleaned);
		Step(31);
		Assert.False(dirty.gameObject.activeSelf);
		// With the mop locked, a patch is inactive straight after Level, without a frame passing.
		pcMoppable locked = Level(() => { Tools._MopUnlocked = false; MopSystem(); return Patch<pcMoppable>(0f); });
		Assert.False(locked.gameObject.activeSelf);
	}

	[Fact]
	public void MopSystemCountsActivePatchesAndFinishesOnce()
	{
		pcMoppable[] patches = Level(() =>
		{
			MopSystem();
			pcLevelDefinition level = LevelDefinition();
			// The level's threshold of 1 overrides the system's own value.
			level._MopCleanedTresholdOverride = true;
			level._MopCleanedTreshold = 1f;
			return Enumerable.Range(0, 4).Select(i => Patch<pcMoppable>(3f * i)).ToArray();
		});
		pcMopSystem system = pcMopSystem.Instance;
		Events events = new Events();
		Step(40);
		Assert.True(system.AvailabelThisLevel);
		// A deactivated patch is left out of the count, so two cleaned out of three active patches
		// gives 2/3.
		patches[3].gameObject.SetActive(false);
		Mop(patches[0]);
		Mop(patches[1]);
		Assert.Equal(2f / 3f, system.CleanedAmount, 4);
		// Every sparkle instance, whose name starts with "VFX_", is placed at height 0.5.
		Assert.Equal(new[] { 0.5f }, All<ParticleSystem>().Where(p => p.name.StartsWith("VFX_")).Select(p => p.transform.position.y).Distinct());
		Assert.True(Playing(system._CleanedSparkleSFX));

		patches[3].gameObject.SetActive(true);
		// After reactivation there are four patches: 3/4 = 0.75, below the threshold of 1. The
		// fourth completes the system, and the completion event fires once after all four Moppable
		// events.
		Mop(patches[2]);
		Assert.True(system.CleanedAmount == 0.75f && !system.IsCleanedFully);
		Mop(patches[3]);
		Assert.True(system.IsCleanedFully);
		Assert.Equal("Moppable Moppable Moppable Moppable MopSystem", $"{events}");
		Assert.Contains("pcMopSystem: All Moppables are fully cleaned :)", Log);
		Step(35);
		Assert.True(Playing(system._FullyCleanedSFX));
	}

	[Fact]
	public void SprayerFiresUpgradedBlobsThatCleanWhatTheyHitMessageTheRestAndPop()
	{
		(pcPlayer_Tool_Sprayer sprayer, pcSprayable dirty, Probe plant) = Level(() =>
		{
			SprayerSystem();
			pcPlayer_Tool_Sprayer s = Child<pcPlayer_Tool_Sprayer>(NewPlayer().transform, "Sprayer");
			// Strength 2, five blobs per second and at most eight blobs. The nozzle is 1 up and
			// 0.5 ahead.
			Levels(s._Strength, 2f);
			Levels(s._BlobsPerSecond, 5f);
			s._MaxBlobCount = 8;
			s._SpraySpawnPos = Child<Transform>(s, "Nozzle", V(0f, 1f, 0.5f));
			s._SprayingVFX = Vfx(s);
			s._BlobPrefab = Stub.Prefab("Blob");
			s._BlobPrefab.AddComponent<SphereCollider>().isTrigger = true;
			s._BlobPrefab.AddComponent<Rigidbody>().useGravity = false;
			Add<pcPlayer_Tool_Sprayer_Blob>(s._BlobPrefab)._myPopVFX = Child<Transform>(s._BlobPrefab.transform, "Pop").gameObject;
			// A plant off to the player's left at x -3, carrying a Probe to record what reaches
			// it.
			Child<BoxCollider>(null, "Plant", V(-3f, 1f, 0f)).gameObject.AddComponent<Probe>();
			// The target is 3 ahead and needs 6 blob hits.
			return (s, Dirty<pcSprayable>(0f, 6, 3f), All<Probe>()[0]);
		});
		Step();
		Hold(true);
		Step(14);
		Assert.True(sprayer.IsBeingUsed && sprayer._SprayingVFX.isEmitting && sprayer._SpraySFX.IsPlaying());
		// After 14 held frames the newest blob moves forward at 7.9 to 12.1 units per second.
		Assert.InRange(All<pcPlayer_Tool_Sprayer_Blob>().Last().GetComponent<Rigidbody>().velocity.z, 7.9f, 12.1f);
		Step(46);
		Hold(false);
		Step();
		Assert.False(sprayer.IsBeingUsed || sprayer._SprayingVFX.isEmitting || sprayer._SpraySFX.IsPlaying());
		Step(14);
		// The overlay alpha is 0.8 × Lerp(0.5, 1, fraction still needed). One sixth left gives 0.8
		// × 0.5833 ≈ 0.4667.
		Assert.Equal(0.8f * Mathf.Lerp(0.5f, 1f, 1f / 6f), Alpha(dirty), 4);
		// The popped blob's VFX is detached from its blob, active and beyond z 2, near the
		// target's face.
		GameObject pop = sprayer.GetComponentsInChildren<pcPlayer_Tool_Sprayer_Blob>(true).First(b => b._myPopVFX.transform.parent == null)._myPopVFX;
		Assert.True(pop.activeSelf && pop.transform.position.z > 2f);
		Assert.True(Playing(sprayer._BlobPrefab.GetComponent<pcPlayer_Tool_Sprayer_Blob>()._PopSFX));

		// A -90° yaw turns the spray toward the plant for 6 frames. A -90° pitch then points it
		// straight up.
		sprayer.transform.parent.rotation = Quaternion.Euler(0f, -90f, 0f);
		Hold(true);
		Step(6);
		sprayer.transform.parent.rotation = Quaternion.Euler(-90f, 0f, 0f);
		Step(16);
		Hold(false);
		Step(30);
		// The plant gets exactly one SprayBlob message. One blob is still in the air 30 frames
		// later, and none is left after 300 more frames.
		Assert.Equal("SprayBlob", $"{plant}");
		Assert.Single(All<pcPlayer_Tool_Sprayer_Blob>());
		Step(300);
		Assert.Empty(All<pcPlayer_Tool_Sprayer_Blob>());
	}

	[Fact]
	public void SprayableFadesItsDirtPerHitDropsItWhenCleanedAndStaysInertWhenLocked()
	{
		(pcSprayable dirty, pcSprayable left, pcSprayable_Graffiti graffiti) = Level(() =>
		{
			// With a threshold of 0.5, two of the three sprayables finish the system.
			SprayerSystem()._FullyCleanedTreshold = 0.5f;
			pcSprayable_Graffiti g = Dirty<pcSprayable_Graffiti>(6f, 2);
			g._AddDirtMaterial = false;
			// A decal with fade 0.9, which two hits take to 0.6 and then to 0. Its
			// _AddDirtMaterial flag is off.
			Child<UnityEngine.Rendering.Universal.DecalProjector>(g, "Decal").fadeFactor = 0.9f;
			return (Dirty<pcSprayable>(0f), Dirty<pcSprayable>(3f), g);
		});
		Events events = new Events();
		Step();
		Assert.True(Overlays(dirty) == 1 && Alpha(dirty) == 0.8f);
		dirty.OnHitByCleaningBlob(null);
		// One hit out of three: 0.8 × Lerp(0.5, 1, 2/3) = 0.8 × 0.8333 ≈ 0.6667.
		Assert.Equal(0.8f * Mathf.Lerp(0.5f, 1f, 2f / 3f), Alpha(dirty), 4);
		dirty.OnHitByCleaningBlob(null);
		dirty.OnHitByCleaningBlob(null);
		Assert.True(dirty.IsCleaned && Overlays(dirty) == 0);
		graffiti.OnHitByCleaningBlob(null);
		Assert.Equal(0.6f, graffiti._GraffitiDecalProjector.fadeFactor, 4);
		graffiti.OnHitByCleaningBlob(null);
		Assert.Equal(0f, graffiti._GraffitiDecalProjector.fadeFactor);
		Assert.Equal("Sprayable Sprayable SprayerSystem", $"{events}");

		Step(30);
		// Once the system is done, the untouched sprayable's overlay fades to about 0.4 within 30
		// frames.
		Assert.Equal(0.4f, Alpha(left), 1);
		left.OnHitByCleaningBlob(null);
		Step(35);
		// A later hit does not clean it. After 35 frames its overlay is gone and the component is
		// disabled.
		Assert.False(Overlays(left) > 0 || left.enabled || left.IsCleaned);
		pcSprayable locked = Level(() => { Tools._SprayerUnlocked = false; SprayerSystem(); return Dirty<pcSprayable>(0f); });
		// With the sprayer locked, a sprayable is disabled and carries no overlay straight after
		// Level.
		Assert.False(locked.enabled || Overlays(locked) > 0);
	}

	[Fact]
	public void SprayerSystemCountsSprayablesAndSparklesOnEachCleanedOne()
	{
		pcSprayable[] dirt = Level(() =>
		{
			SprayerSystem();
			pcLevelDefinition level = LevelDefinition();
			level._SprayerCleanedTresholdOverride = true;
			// The override threshold is 0.6, so each of the three one-blob sprayables adds (1/3) /
			// 0.6 ≈ 0.5556.
			level._SprayerCleanedTreshold = 0.6f;
			return Enumerable.Range(0, 3).Select(i => Dirty<pcSprayable>(3f * i, 1)).ToArray();
		});
		pcSprayerSystem system = pcSprayerSystem.Instance;
		Events events = new Events();
		Step();
		Assert.True(system.AvailabelThisLevel);
		dirt[0].OnHitByCleaningBlob(null);
		Assert.Equal(1f / 3f / 0.6f, system.CleanedAmount, 4);
		// The single sparkle instance is placed at the cleaned sprayable's position.
		Assert.Equal(dirt[0].transform.position, All<ParticleSystem>().Single(p => p.name.StartsWith("VFX_")).transform.position);
		Assert.True(Playing(system._CleanedSparkleSFX) && !system.IsCleanedFully);
		dirt[1].OnHitByCleaningBlob(null);
		// Two of three reaches 0.6, and the amount is reported as exactly 1. A hit arriving after
		// completion leaves the third one uncleaned.
		Assert.True(system.IsCleanedFully && system.CleanedAmount == 1f);
		Assert.Contains("pcSprayerSystem: All Sprayables are fully cleaned :)", Log);
		dirt[2].OnHitByCleaningBlob(null);
		Assert.False(dirt[2].IsCleaned);
		Assert.Equal("Sprayable Sprayable SprayerSystem", $"{events}");
		Step(35);
		Assert.True(Playing(system._FullyCleanedSFX));
	}

	/// <summary>A 4x4 zone on a 20x20 floor, sampled every metre.</summary>
	static pcAirFreshenerSystem AirSystem()
	{
		// The floor's top face lies at y 0, because a box collider of size 1 scaled to 20 × 1 × 20
		// is centred at -0.5.
		Child<BoxCollider>(null, "Floor", V(0f, -0.5f)).transform.localScale = V(20f, 1f, 20f);
		pcAirFreshenerSystem system = Child<pcAirFreshenerSystem>(null, "AirSystem");
		// Ground points are raycast against layers 0 and 10.
		system._PointRaycastMask = 1 | 1 << 10;
		// One point per metre inside a 4 × 4 × 4 zone at the origin.
		system._PointDensity = 1f;
		Child<pcAirFreshener_Zone>(null, "Zone")._Size = Vector3.one * 4f;
		return system;
	}

	[Fact]
	public void AirFreshenerReleaseSpraysAScaledCloudAndGrowsNearbyTrees()
	{
		(pcPlayer_Tool_AirFreshener spray, pcFinale_CityTree near, pcFinale_CityTree far) = Level(() =>
		{
			AirSystem();
			pcPlayer_Tool_AirFreshener s = Child<pcPlayer_Tool_AirFreshener>(NewPlayer().transform, "AirFreshener");
			// A cloud size of 1.5 on a prefab of scale 2 gives clouds of scale 3. No more than
			// three clouds are allowed.
			Levels(s._CloudSize, 1.5f);
			s._MaxCloudCount = 3;
			s._CloudSpawnPos = Child<Transform>(s, "Nozzle", V(0f, 1f, 1f));
			s._SprayVFX = Vfx(s);
			s._CloudPrefab = Stub.Prefab("Cloud");
			s._CloudPrefab.transform.localScale = Vector3.one * 2f;
			Add<pcPlayer_Tool_AirFreshener_Cloud>(s._CloudPrefab);
			// A linear curve from 0 to 1. The near tree is 2 across and 1 ahead, and its copy is 5
			// ahead.
			pcFinale_CityTree tree = Child<pcFinale_CityTree>(null, "Tree", V(2f, 0f, 1f));
			tree._GrowCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			return (s, tree, Object.Instantiate(tree, V(0f, 0f, 5f), Quaternion.identity));
		}, "pcFinale");
		Events events = new Events();
		Step();
		Hold(true);
		Step(20);
		// Holding spawns nothing. One cloud appears on release, at the nozzle position (0, 1, 1).
		Assert.Empty(All<pcPlayer_Tool_AirFreshener_Cloud>());
		Hold(false);
		Step();
		pcPlayer_Tool_AirFreshener_Cloud cloud = Assert.Single(All<pcPlayer_Tool_AirFreshener_Cloud>());
		Assert.True(cloud.transform.position == V(0f, 1f, 1f) && cloud.transform.localScale == Vector3.one * 3f);
		Assert.True(spray._SprayVFX.isEmitting && Playing(spray._SpraySFX));
		Assert.Equal("AirFreshener", $"{events}");
		// A press right after a spray adds no cloud. The next press, 12 frames later, adds a
		// second one.
		Press("Use Tool");
		Assert.Single(All<pcPlayer_Tool_AirFreshener_Cloud>());
		Step(12);
		Press("Use Tool");
		Assert.Equal(2, All<pcPlayer_Tool_AirFreshener_Cloud>().Length);
		Step(60);
		// Within 60 frames the near tree has grown to full scale while the far tree is still at 0.
		Assert.True(near.transform.localScale == Vector3.one && far.transform.localScale == Vector3.zero);
		spray.transform.parent.position = V(4f, 0f, 0f);
		Step();
		// Moving the player leaves clouds where they were sprayed.
		Assert.All(All<pcPlayer_Tool_AirFreshener_Cloud>(), c => Assert.Equal(V(0f, 1f, 1f), c.transform.position));
	}

	[Fact]
	public void AirFreshenerSystemCountsGroundPointsCoveredByClouds()
	{
		pcAirFreshenerSystem system = Level(() =>
		{
			// Besides the zone, a blocker strip at x -2, a fence on layer 10 and a shelf on layer
			// 0 at height 2.5 sit in the ray paths.
			Child<pcAirFreshener_Zone_Blocker>(null, "Blocker", V(-2f))._Size = V(1f, 1f, 4f);
			Child<BoxCollider>(null, "Fence", V(1f, 0f, -2f)).gameObject.layer = 10;
			Child<BoxCollider>(null, "Shelf", V(1f, 2.5f, 1f));
			return AirSystem();
		}, "pcFinale");
		Step();
		pcPlayer_Tool_AirFreshener_Cloud cloud = Child<pcPlayer_Tool_AirFreshener_Cloud>(null, "Cloud", V(0f, 5f, -0.5f));
		cloud._Range = 0.6f;
		// Coverage follows the cloud's active state: it is counted when the cloud is enabled and
		// removed when disabled, where the amount returns to 0. The cloud is reactivated after
		// each change of range or scale.
		cloud.gameObject.SetActive(false);
		cloud.gameObject.SetActive(true);
		// A 0.6-range cloud covers a share of 0.2 / 0.95 ≈ 0.2105.
		Assert.Equal(0.2f / 0.95f, system.CleanedAmount, 4);
		cloud.gameObject.SetActive(false);
		Assert.Equal(0f, system.CleanedAmount);
		cloud.transform.localScale = Vector3.one * 10f;
		cloud.gameObject.SetActive(true);
		// A tenfold scale covers the whole zone. Once the system is fully cleaned, disabling the
		// cloud leaves the amount at 1.
		Assert.True(system.IsCleanedFully);
		Assert.Contains("pcAirFreshenerSystem: Fully cleaned :)", Log);
		cloud.gameObject.SetActive(false);
		Assert.Equal(1f, system.CleanedAmount);
		Step(35);
		Assert.True(Playing(system._FullyCleanedSFX));
	}

	[Fact]
	public void HandsPickUpTheAimedBodyCarryItAndThrowIt()
	{
		(pcPlayer_Tool_Hands hands, Rigidbody crate) = Level(() =>
		{
			MainCamera();
			// The hands sit 1 up and 0.5 ahead, with the aim cursor 1.5 further. Only layer 0 can
			// be picked up.
			pcPlayer_Tool_Hands h = Child<pcPlayer_Tool_Hands>(NewPlayer().transform, "Hands", V(0f, 1f, 0.5f));
			h._AimCursor = Child<Transform>(h, "Cursor", V(0f, 0f, 1.5f));
			h._PickupLayerMask = 1;
			// A 20-mass body 4 ahead, behind the crate at z 3. The crate's mass is set to 8 below.
			Body("Heavy", V(0f, 0f, 4f)).mass = 20f;
			return (h, Body("Crate", V(0f, 0.5f, 3f)));
		});
		Probe probe = crate.gameObject.AddComponent<Probe>();
		crate.mass = 8f;
		// Gravity is off on every body, so only the hands move them.
		foreach (Rigidbody rb in All<Rigidbody>()) rb.useGravity = false;
		Step();
		Press("Use Tool");
		Assert.Same(crate, hands.CarriedRB);
		// Picking up turns off gravity, moves the crate to layer 6 and sends the two pickup
		// messages in order.
		Assert.True(!crate.useGravity && crate.gameObject.layer == 6 && Playing(hands._PickupSFX));
		Assert.Equal("AboutToBePickedUp PickedUp", $"{probe}");
		Step(60);
		// Carried for 60 frames, the crate is pulled in to about z 0.5, level with the hands.
		Assert.Equal(0.5f, crate.position.z, 1);

		Press("Use Tool");
		Assert.Null(hands.CarriedRB);
		// Throwing restores gravity and layer 0, sends Dropped and launches the crate at about 3
		// along z.
		Assert.True(crate.useGravity && crate.gameObject.layer == 0 && Playing(hands._ThrowSFX));
		Assert.Equal("AboutToBePickedUp PickedUp Dropped", $"{probe}");
		Assert.Equal(3f, crate.velocity.z, 0);
		// With the only light body moved out of reach, a press picks nothing up.
		crate.transform.position = V(0f, -5f);
		Press("Use Tool");
		Assert.Null(hands.CarriedRB);
	}

	[Fact]
	public void TestPistolShootsWhatTheCameraLooksAtAndRockIsThrownFromItsPool()
	{
		(pcPlayer_Tool_Pistol pistol, pcPlayer_Tool_Rock rock, Rigidbody target) = Level(() =>
		{
			MainCamera();
			GameObject p = NewPlayer();
			pcPlayer_Tool_Pistol gun = Child<pcPlayer_Tool_Pistol>(p.transform, "Pistol");
			gun._HitVFX = Vfx(gun);
			pcPlayer_Tool_Rock r = Child<pcPlayer_Tool_Rock>(p.transform, "Rock");
			r._RockPoolSize = 2;
			r._RockPrefab = Body("RockTemplate", V(0f, 1f, 1f), false, r).gameObject;
			// The target sits 3 up at z 3, straight ahead of the camera at (0, 3, -2).
			return (gun, r, Body("Target", V(0f, 3f, 3f)));
		});
		Probe probe = target.gameObject.AddComponent<Probe>();
		target.useGravity = false;
		Step();
		Press("Action");
		// The first shot hits the target and logs its name. The hit VFX lands at z 2.9, on the
		// 0.1-radius collider's near face.
		Assert.Equal("Bullet", $"{probe}");
		Assert.Equal(2.9f, pistol._HitVFX.transform.position.z, 3);
		Assert.Contains("Pistol bullet hit: Target", Log);
		Press("Action");
		// A second press right after adds no Bullet, and the target is moving at 10 along z. After
		// 12 frames a shot hits again.
		Assert.True($"{probe}" == "Bullet" && target.velocity.z == 10f);
		Step(12);
		Press("Action");
		Assert.Equal("Bullet Bullet", $"{probe}");

		pistol.GetComponentInParent<pcPlayer_ToolManager>().ChangeTool(rock);
		// With a pool of two, choosing the rock deactivates the template rock under it.
		Assert.False(rock._RockPrefab.activeSelf);
		Press("Action");
		// The thrown rock is a copy named after the template and flies at 3 along z.
		Assert.Equal(3f, All<Rigidbody>().Single(b => b.name.StartsWith("RockTemplate_")).velocity.z, 3);
	}
}
