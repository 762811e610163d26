/*
 * Builds small scenes in code (a floor with the engine, event and sound managers, and optionally a
 * player carrying a vacuum wired up part by part) and checks the cleaning-up gameplay by pressing
 * pad buttons and stepping frames. The static helpers make colliders, trash bodies, silent
 * particle systems, sound lists and bins, and `Level` hands back a `Rig` holding the parts the
 * assertions read. A test fills its scene inside the action passed to `Begin`, then alternates
 * button or config changes with `Stub.Step` calls before asserting. The tests cover vacuum input
 * modes, suction and swallowing, ejecting into bins, the cord's reactions, trash counting,
 * spawners, pushers, spilling on damage and boundaries. `VacuumEvents` counts the events the
 * vacuum and the trash system raise.
 */
using System.Collections.Generic;
using System.Linq;
using PC;
using PC.CleaningUp;
using Rewired;
using UnityEngine;
using Xunit;

public class TrashTests : EngineTest
{
	/// <summary>
	/// Holds the vacuum parts that `BuildLevel` creates, so tests can read their state without
	/// searching the scene.
	/// </summary>
	internal sealed class Rig { public GameObject Player; public pcPlayer_Tool_Vacuum Vacuum; public pcVacuum_SuctionZone Zone; public pcVacuum_Hitbox Hitbox; public Transform Cord; }

	/// <summary>
	/// Every button press and axis in these tests goes through player 0.
	/// </summary>
	internal static Player Pad => ReInput.players.GetPlayer(0);
	/// <summary>
	/// A one-second mono clip: 44100 samples at 44100 Hz. The name lets `Playing` find the clip
	/// again.
	/// </summary>
	internal static AudioClip Clip(string inName) => AudioClip.Create(inName, 44100, 1, 44100, false);
	internal static CAudioClipList Sfx(params AudioClip[] inClips) => new CAudioClipList { _Clips = inClips };
	/// <summary>
	/// True when any audio source in the scene is currently playing this exact clip. It is used to
	/// check that a sound has not started yet, or has started.
	/// </summary>
	internal static bool Playing(AudioClip inClip) => Object.FindObjectsOfType<AudioSource>().Any(a => a.clip == inClip && a.isPlaying);

	/// <summary>
	/// The object is parented with `worldPositionStays` false, so any later `localPosition` is
	/// measured from the parent.
	/// </summary>
	internal static T Child<T>(string inName, Transform inParent, string inTag = "Untagged") where T : Component
	{
		GameObject go = new GameObject(inName) { tag = inTag };
		go.transform.SetParent(inParent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Play-on-awake is off, so an `isPlaying` assertion only passes when the game code started the
	/// effect.
	/// </summary>
	internal static ParticleSystem Vfx(string inName, Transform inParent)
	{
		ParticleSystem ps = Child<ParticleSystem>(inName, inParent);
		ParticleSystem.MainModule main = ps.main;
		main.playOnAwake = false;
		return ps;
	}

	/// <summary>
	/// The box collider fits the unit cube, so `inScale` sets its size. For example, the floor's
	/// 1-unit height centred at y -0.5 puts its top at y 0.
	/// </summary>
	internal static GameObject Box(string inName, Vector3 inPos, Vector3 inScale, Transform inParent = null, bool inTrigger = false)
	{
		GameObject go = new GameObject(inName);
		go.transform.SetParent(inParent, false);
		go.transform.localPosition = inPos;
		go.transform.localScale = inScale;
		go.AddComponent<BoxCollider>().isTrigger = inTrigger;
		return go;
	}

	/// <summary>
	/// A 0.2 cube tagged Trash that carries `pcTrash` and a rigidbody. Placed at y 0.1, it rests on
	/// the floor top.
	/// </summary>
	static Rigidbody Trash(Vector3 inPos, float inMass = 1f, string inName = "Trash")
	{
		GameObject go = Box(inName, inPos, Vector3.one * 0.2f);
		go.tag = "Trash";
		go.AddComponent<pcTrash>();
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.mass = inMass;
		return rb;
	}

	/// <summary>The managers a level scene holds, and its floor.</summary>
	internal static void BuildRoom()
	{
		// Every scene here starts from this, so the engine, event and sound managers exist before
		// anything else is added.
		Scenes.BuildEngineObject();
		new GameObject("EventSystem").AddComponent<pcEventSystem>();
		new GameObject("SoundManager").AddComponent<pcSoundManager>();
		Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
	}

	/// <summary>A level with the player and its vacuum as the player prefab holds them: the suction parts sit under
	/// one object the vacuum shows and hides, on the player's tag so they leave each other alone.</summary>
	static Rig BuildLevel(float inCapacity, float inRange)
	{
		BuildRoom();
		// The fixed camera is what lets the hold-mode test turn a world point into a mouse
		// position with `Camera.main`.
		Camera cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 10f, -8f);
		cam.transform.LookAt(new Vector3(0f, 0f, 2f));
		Rig rig = new Rig { Player = new GameObject("Player") { tag = "Player" } };
		Transform player = rig.Player.transform;
		// Moving the capsule centre up one unit keeps its bottom at the floor, given Unity's
		// default capsule height of 2.
		rig.Player.AddComponent<CapsuleCollider>().center = Vector3.up;
		rig.Player.AddComponent<Rigidbody>();
		rig.Player.AddComponent<ECM2.Character>();
		pcPlayer body = rig.Player.AddComponent<pcPlayer>();
		body._PlayerDamagedSFX = Sfx();
		body._PlayerDamagedVFX = Vfx("HurtVFX", player);
		pcPlayer_Mover_ECM2 mover = rig.Player.AddComponent<pcPlayer_Mover_ECM2>();
		mover._AimCursor = Child<Transform>("Aim", player);
		// The aim cursor sits 3 units ahead of the player, inside the mover.
		mover._AimCursor.localPosition = new Vector3(0f, 0f, 3f);
		rig.Player.AddComponent<pcPlayer_ToolManager>();
		Transform nozzle = Child<Transform>("Nozzle", player);
		nozzle.localPosition = new Vector3(0f, 0.5f, 1f);

		rig.Vacuum = Child<pcPlayer_Tool_Vacuum>("Vacuum", player, "Player");
		Transform tool = rig.Vacuum.transform;
		// Each tuple pairs a vacuum stat with the value written into its first level: capacity,
		// strength fixed at 20, and range.
		foreach ((pcPlayer_Tool_Base.CUpgradableStatFloat stat, float value) in new[] { (rig.Vacuum._Capacity, inCapacity), (rig.Vacuum._Strength, 20f), (rig.Vacuum._Range, inRange) })
			stat._Levels[0] = new pcPlayer_Tool_Base.CUpgradableStatFloat.CLevel { _Value = value };
		rig.Vacuum._SwallowVFX = Vfx("SwallowVFX", tool);
		rig.Vacuum._VacuumSuction = Child<Transform>("Suction", tool, "Player").gameObject;
		Transform suction = rig.Vacuum._VacuumSuction.transform;
		rig.Vacuum._BagMesh = Child<Transform>("Bag", tool).gameObject;
		rig.Cord = Child<Transform>("Cord", tool);
		// Ten child transforms act as cord segments. The cord test looks for one scaled past 1.5
		// and for the cord rotating.
		for (int i = 0; i < 10; i++) Child<Transform>("Segment", rig.Cord);
		tool.gameObject.AddComponent<pcPlayer_Tool_Vacuum_CordJuice>()._CoordContainer = rig.Cord;

		pcVacuum_SuctionZone zone = rig.Vacuum._mySuctionZone = rig.Zone = Child<pcVacuum_SuctionZone>("Zone", suction, "Player");
		// The zone and hitbox each carry a kinematic rigidbody, so their trigger colliders raise
		// trigger events without being moved by physics.
		zone.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		zone._myCollider = Box("Cone", Vector3.zero, new Vector3(2f, 1f, 4f), zone.transform, true).GetComponent<Collider>();
		zone._myCollider.tag = "Player";
		zone._TransformToFollow = zone._SuctionPoint = nozzle;
		zone._DummyRotation = Child<Transform>("Dummy", suction);
		zone._myVacuum = rig.Vacuum;
		zone._SuckVFX = Vfx("SuckVFX", zone.transform);
		zone._SuckStartSFX = Sfx();
		zone._SuckEndSFX = Sfx();
		AudioSource loop = Child<AudioSource>("SuckLoop", zone.transform);
		loop.clip = Clip("suck");
		zone._SuckLoopSFX = loop.gameObject.AddComponent<pcAudioSourceController>();

		// A single hitbox is shared by the suction zone and the mover. The test for taking damage
		// empties it through the mover.
		pcVacuum_Hitbox hitbox = zone._pcVacuumHitbox = mover._VacuumHitbox = rig.Hitbox = Child<pcVacuum_Hitbox>("Hitbox", suction, "Player");
		hitbox.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		hitbox.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		hitbox._myVacuum = rig.Vacuum;
		hitbox._TransformToFollow = hitbox._EjectPoint = nozzle;
		hitbox._VacuumBag = rig.Vacuum._BagMesh.transform;
		// The first curve rises linearly from 0 to 1. The second stays at 0 the whole time.
		hitbox._SuckInCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		hitbox._SuckInCurve2 = AnimationCurve.Constant(0f, 1f, 0f);
		hitbox._SuckUpSFX = Sfx();
		hitbox._EjectSFX = Sfx();
		hitbox._FullSFX = Sfx();
		hitbox._FullPoofVFX = Vfx("FullPoofVFX", hitbox.transform);
		return rig;
	}

	internal static Rig Level(System.Action<Rig> inMore = null, float inCapacity = 50f, float inRange = 1f)
	{
		Rig rig = null;
		Begin("pcLevel", () => { rig = BuildLevel(inCapacity, inRange); inMore?.Invoke(rig); });
		// Two steps run before the rig is returned, so each test starts from a level that has
		// already been stepped.
		Stub.Step(2);
		return rig;
	}

	/// <summary>
	/// Three pieces of trash 3 to 3.5 units ahead of the player at the origin, spread 0.5 units
	/// apart sideways.
	/// </summary>
	static List<Rigidbody> ThreeInFront() => new List<Rigidbody> { Trash(new Vector3(-0.5f, 0.1f, 3f)), Trash(new Vector3(0f, 0.1f, 3.5f)), Trash(new Vector3(0.5f, 0.1f, 3f)) };

	/// <summary>
	/// After the button is released there is one more step, so the release is processed before the
	/// test asserts.
	/// </summary>
	static void Suck(int inFrames)
	{
		Pad.SetButton("Use Tool", true);
		Stub.Step(inFrames);
		Pad.SetButton("Use Tool", false);
		Stub.Step();
	}

	/// <summary>
	/// A 2-unit trigger cube that carries a collection bin and no parent.
	/// </summary>
	static void Bin(Vector3 inPos) => Box("Bin", inPos, new Vector3(2f, 2f, 2f), null, true).AddComponent<pcCollectionBin>();

	/// <summary>
	/// Registers in `Awake` for both event interfaces and only counts calls, so tests can assert
	/// how many times each event fired.
	/// </summary>
	sealed class VacuumEvents : MonoBehaviour, pcPlayer_Tool_Vacuum.IEvents, pcTrashSystem.IFullyCleaned
	{
		public int Swallowed, Ejected, Cleaned;
		void Awake() { pcEventSystem.Register<pcPlayer_Tool_Vacuum.IEvents>(this); pcEventSystem.Register<pcTrashSystem.IFullyCleaned>(this); }
		public void OnVacuumSwallowedRB(Rigidbody inRB) => Swallowed++;
		public void OnVacuumEjectedRB(Rigidbody inRB) => Ejected++;
		public void OnTrashSystemFullyCleaned() => Cleaned++;
	}

	[Fact]
	public void UseAndSecondaryButtonsSetTheVacuumFlagsInHoldAndToggleModes()
	{
		// With range 1.5, the zone's x scale should follow the range stat exactly.
		Rig rig = Level(r => Bin(new Vector3(0f, 1f, 6f)), 50f, 1.5f);
		Assert.Equal(1.5f, rig.Zone.transform.localScale.x, 3);
		// When both buttons are pressed together, primary use wins and secondary stays off.
		Pad.SetButton("Use Tool", true); Pad.SetButton("Secondary", true); Stub.Step();
		Assert.True(rig.Vacuum.IsBeingUsed && !rig.Vacuum.IsBeingUsedSecondary);
		// Once Use Tool is released while Secondary is still held, the secondary flag takes over
		// within two steps.
		Pad.SetButton("Use Tool", false); Stub.Step(2);
		Assert.True(!rig.Vacuum.IsBeingUsed && rig.Vacuum.IsBeingUsedSecondary);
		Pad.SetButton("Secondary", false); Stub.Step();
		Assert.False(rig.Vacuum.IsBeingUsedSecondary);

		// With the mouse over the bin at (0,1,6), holding mouse 0 together with Use Tool sets the
		// secondary flag instead of primary use.
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0f, 1f, 6f));
		Input.SetKey(KeyCode.Mouse0, true); Pad.SetButton("Use Tool", true); Stub.Step();
		Assert.True(!rig.Vacuum.IsBeingUsed && rig.Vacuum.IsBeingUsedSecondary);
		Input.SetKey(KeyCode.Mouse0, false); Pad.SetButton("Use Tool", false); Stub.Step();
		Assert.False(rig.Vacuum.IsBeingUsedSecondary);

		// In toggle mode, one press and release keeps the vacuum running for several steps. A
		// second press and release turns it off.
		pcConfig.Instance.SetBool("GAME.UseButtonIsToggle", true);
		Pad.SetButton("Use Tool", true); Stub.Step(); Pad.SetButton("Use Tool", false); Stub.Step(3);
		Assert.True(rig.Vacuum.IsBeingUsed);
		Pad.SetButton("Use Tool", true); Stub.Step(); Pad.SetButton("Use Tool", false); Stub.Step();
		Assert.False(rig.Vacuum.IsBeingUsed);
	}

	[Fact]
	public void SuctionPullsTrashOntoTheBagLayerAndSwallowsWhatFits()
	{
		List<Rigidbody> trash = null, refused = null;
		VacuumEvents events = null;
		Rig rig = Level(r =>
		{
			trash = ThreeInFront();
			// These should not be swallowed: one at z 4.5, beyond a reach of 1; one floating with
			// mass 11; and one floating that is named like the dog pet.
			refused = new List<Rigidbody> { Trash(new Vector3(0f, 0.1f, 4.5f)), Trash(new Vector3(0.3f, 0.5f, 1f), 11f), Trash(new Vector3(-0.3f, 0.5f, 1f), 1f, "pcPlayerPet_Dog") };
			refused[1].useGravity = refused[2].useGravity = false;
			events = new GameObject("Listener").AddComponent<VacuumEvents>();
		}, 3f);
		Pad.SetButton("Use Tool", true);
		Stub.Step(10);
		// Trash being pulled is expected to move to layer 6, lose gravity and travel toward the
		// player along negative z.
		Assert.All(trash, t => Assert.True(t.gameObject.layer == 6 && !t.useGravity && t.velocity.z < -0.5f));
		Assert.True(rig.Zone._SuckLoopSFX.myAudioSource.isPlaying && rig.Zone._SuckVFX.isPlaying);
		// Suck holds the button for 84 more steps, enough to swallow all three.
		Suck(84);
		Assert.All(trash, t => Assert.False(t.gameObject.activeSelf));
		Assert.All(refused, t => Assert.True(t.gameObject.activeSelf));
		Assert.Equal(3, rig.Hitbox._SuckedUpRbCount);
		Assert.Equal(3, events.Swallowed);
		// Reaching capacity 3 grows the bag past scale 1, plays the full poof, and stops the suck
		// effect and the zone collider.
		Assert.True(rig.Hitbox._VacuumBag.localScale.x > 1f && rig.Hitbox._FullPoofVFX.isPlaying);
		Assert.False(rig.Zone._SuckVFX.isEmitting || rig.Zone._myCollider.enabled);
	}

	[Fact]
	public void WallAheadShortensAndNarrowsTheSuctionZone()
	{
		// The wall's near face is at z 2.5, 1.5 units past the nozzle at z 1. Layer mask 1 makes
		// the zone see the Default layer the wall is on.
		Rig rig = Level(r => { Box("Wall", new Vector3(0f, 1f, 2.6f), new Vector3(6f, 3f, 0.2f)); r.Zone._WallLayerMask = 1; });
		// Expected result: the zone's depth shrinks to about 0.5, its width to about 0.625, and
		// its centre moves to about z 1.375.
		Assert.InRange(rig.Zone.transform.localScale.z, 0.49f, 0.51f);
		Assert.InRange(rig.Zone.transform.localScale.x, 0.62f, 0.63f);
		Assert.InRange(rig.Zone.transform.position.z, 1.37f, 1.38f);
	}

	[Fact]
	public void HoldingSecondaryEjectsTheBagIntoTheAimedBinWhichCollectsIt()
	{
		List<Rigidbody> trash = null;
		pcTrashSystem system = null;
		VacuumEvents events = null;
		Rig rig = Level(r =>
		{
			system = new GameObject("TrashSystem").AddComponent<pcTrashSystem>();
			system._FullyCleanedSFX = Sfx();
			events = new GameObject("Listener").AddComponent<VacuumEvents>();
			trash = ThreeInFront();
		});
		// The bins are placed only after sucking, so none exists while the trash is being
		// swallowed.
		Suck(90);
		Bin(new Vector3(-3f, 1f, 0f));
		Bin(new Vector3(2f, 1f, 4f));
		// Holding Secondary for 60 steps ejects all three pieces into the bin it aims at. The bin
		// collects them, and the system reports fully cleaned once.
		Pad.SetButton("Secondary", true);
		Stub.Step(60);
		Assert.Equal(0, rig.Hitbox._SuckedUpRbCount);
		Assert.Equal(3, events.Ejected);
		Assert.All(trash, t => Assert.False(t.gameObject.activeSelf));
		Assert.Equal(3, system.TrashCollectedCount);
		Assert.True(system.IsCleanedFully);
		Assert.Equal(1, events.Cleaned);
	}

	[Fact]
	public void NozzleReleasesKinematicBodiesOnlyWhileSucking()
	{
		Rigidbody box = null;
		Level(r =>
		{
			pcVacuum_RemoveKinematicInArea area = Child<pcVacuum_RemoveKinematicInArea>("Release", r.Vacuum._VacuumSuction.transform, "Player");
			area.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			SphereCollider reach = area.gameObject.AddComponent<SphereCollider>();
			reach.radius = 1.5f;
			reach.isTrigger = true;
			area._TransformToFollow = r.Player.transform;
			// The crate is centred 1.6 units away with a half-size of 0.25, so its near side at
			// 1.35 lies inside the 1.5 release radius.
			box = Box("Crate", new Vector3(1.6f, 0.5f, 0f), Vector3.one * 0.5f).AddComponent<Rigidbody>();
			box.isKinematic = true;
		});
		// Five idle steps without using the tool leave the crate kinematic. Three steps of suction
		// release it.
		Stub.Step(5);
		Assert.True(box.isKinematic);
		Pad.SetButton("Use Tool", true);
		Stub.Step(3);
		Assert.False(box.isKinematic);
	}

	[Fact]
	public void CordPulsesAfterASwallowAndSwaysWithWalking()
	{
		// Floating trash 0.5 units in front of the nozzle is swallowed within three steps once
		// suction starts.
		Rig rig = Level(r => Trash(new Vector3(0f, 0.5f, 1.5f)).useGravity = false);
		Stub.Step(20);
		Pad.SetButton("Use Tool", true);
		Stub.Step(3);
		Assert.Equal(1, rig.Hitbox._SuckedUpRbCount);
		// `GetComponentsInChildren` also returns the cord itself. The check passes if any
		// transform in that set is scaled past 1.5 on x.
		Assert.Contains(rig.Cord.GetComponentsInChildren<Transform>(), s => s.localScale.x > 1.5f);

		Pad.SetButton("Use Tool", false);
		Pad.SetAxis("Move Vertical", 1f);
		// The sway is tracked as the largest signed angle over 120 walking steps. `DeltaAngle`
		// maps 0 to 360 onto -180 to 180, and -90 serves as the starting floor.
		float swing = -90f;
		for (int i = 0; i < 120; i++) { Stub.Step(); swing = Mathf.Max(swing, Mathf.DeltaAngle(0f, rig.Cord.localEulerAngles.z)); }
		Assert.True(swing > 5f, "swing " + swing);
	}

	[Fact]
	public void TrashSystemCountsSpawnedAndCollectedTrashAndWaitsForTheGrime()
	{
		pcTrashSystem system = null;
		pcGrimeSystem grime = null;
		VacuumEvents events = null;
		List<pcTrash> trash = new List<pcTrash>();
		AudioClip jingle = Clip("jingle");
		Begin("pcLevel", () =>
		{
			BuildRoom();
			pcLevelDefinition level = ScriptableObject.CreateInstance<pcLevelDefinition>();
			// The level overrides the trash cleaned threshold to 0.8. Grimes add no trash, and one
			// grime is spawned but not yet cleaned.
			level._TrashCleanedTresholdOverride = true;
			level._TrashCleanedTreshold = 0.8f;
			new GameObject("LevelSettings").AddComponent<pcLevelSettings>()._LevelDefinition = level;
			system = new GameObject("TrashSystem").AddComponent<pcTrashSystem>();
			system._GrimesAddTrashCount = 0;
			system._FullyCleanedSFX = Sfx(jingle);
			grime = new GameObject("GrimeSystem").AddComponent<pcGrimeSystem>();
			grime._GrimeSpawned = 1;
			grime._FullyCleanedSFX = Sfx();
			events = new GameObject("Listener").AddComponent<VacuumEvents>();
			for (int i = 0; i < 10; i++) trash.Add(Trash(new Vector3(i, 0.1f, 5f)).GetComponent<pcTrash>());
		});
		Stub.Step();
		Assert.Equal(10, system.TotalTrashCount);
		// After 7 of 10 are collected, 0.875 equals 0.7 divided by the 0.8 threshold.
		for (int i = 0; i < 7; i++) trash[i].Collect();
		Assert.Equal(0.875f, system.CleanedAmount, 3);
		// With the grime still uncleaned, the eighth collection reads 0.9, and the system is not
		// yet fully cleaned.
		trash[7].Collect();
		Assert.Equal(0.9f, system.CleanedAmount, 3);
		Assert.False(system.IsCleanedFully);

		// Once the grime counts as cleaned, one step is enough for fully cleaned and an amount of
		// 1. A further collection neither raises the event again nor changes the count of 8.
		grime._GrimeCleaned = 1;
		Stub.Step();
		Assert.True(system.IsCleanedFully);
		Assert.Equal(1f, system.CleanedAmount, 3);
		trash[8].Collect();
		Assert.Equal(8, system.TrashCollectedCount);
		Assert.Equal(1, events.Cleaned);
		// The jingle has not played yet when the event fires. It plays after 31 more steps.
		Assert.False(Playing(jingle));
		Stub.Step(31);
		Assert.True(Playing(jingle));
	}

	[Fact]
	public void SpawnersAndContainersPutOutTheirTrash()
	{
		GameObject prefab = Stub.Prefab("Junk");
		prefab.AddComponent<pcTrash>();
		pcTrashSpawner pooled = null;
		pcTrashContainer box = null;
		pcTrashSystem system = null;
		Begin("pcLevel", () =>
		{
			BuildRoom();
			system = new GameObject("TrashSystem").AddComponent<pcTrashSystem>();
			pooled = Child<pcTrashSpawner>("Spawner", null);
			pooled.transform.position = new Vector3(0f, 0f, 20f);
			pooled._TrashPool = pooled.gameObject.AddComponent<EZObjectPools.EZObjectPool>();
			pooled._TrashPool.Template = prefab;
			pooled._SpawnFrequency = Vector2.one;
			pcTrashSpawnerSimple simple = Child<pcTrashSpawnerSimple>("SimpleSpawner", null);
			simple.transform.position = new Vector3(10f, 0f, 0f);
			simple._TrashPrefab = prefab;
			box = Child<pcTrashContainer>("Box", null);
			box.transform.position = new Vector3(-10f, 0f, 0f);
			box._TrashPrefab = prefab;
			box._TrashCount = 4;
		});
		// Counts `pcTrash` objects within the given distance of a point.
		int Near(Vector3 inAt, float inRange) => Object.FindObjectsOfType<pcTrash>().Count(t => Vector3.Distance(t.transform.position, inAt) < inRange);
		Stub.Step(100);
		Assert.Equal(5, Near(new Vector3(0f, 2f, 20f), 7f));
		Assert.Equal(5, Near(new Vector3(10f, 0f, 0f), 0.2f));
		// The pooled and simple spawners put out 5 each. The container's 4 are already in the
		// total of 14 before it spawns them.
		Assert.Equal(14, system.TotalTrashCount);
		// When the container spawns, it deactivates itself and lays out its 4 pieces near its
		// position, and the total stays 14.
		box.SpawnTrash();
		Assert.False(box.gameObject.activeSelf);
		Stub.Step();
		Assert.Equal(4, Near(new Vector3(-10f, 0f, 0f), 0.5f));
		Assert.Equal(14, system.TotalTrashCount);
		// Once spawning is no longer limited to Start, the pooled spawner keeps adding pieces.
		// After 120 steps the count near it is between 6 and 10.
		pooled._OnlySpawnOnStart = false;
		Stub.Step(120);
		Assert.InRange(Near(new Vector3(0f, 2f, 20f), 7f), 6, 10);
	}

	static void Spread(string inPrefab, Vector3 inCenter, int inExpected, Transform inParent = null)
	{
		// Clones are found by Unity's "(Clone)" suffix on the prefab name.
		List<Transform> spawned = Object.FindObjectsOfType<GameObject>().Where(g => g.name == inPrefab + "(Clone)").Select(g => g.transform).ToList();
		Assert.Equal(inExpected, spawned.Count);
		List<float> away = spawned.Select(t => Vector2.Distance(new Vector2(t.position.x, t.position.z), new Vector2(inCenter.x, inCenter.z))).ToList();
		Assert.All(spawned, t => Assert.True(Mathf.Abs(t.position.y - 0.1f) < 1e-3f && t.parent == inParent));
		// Every piece must fall within 2.01 units horizontally of the centre and average more than
		// 0.6 away. The zero guard avoids `Max` on an empty list, and `DefaultIfEmpty` keeps the
		// message's `Average` from throwing.
		Assert.True(inExpected == 0 || away.Max() <= 2.01f && away.Average() > 0.6f, "spread " + away.DefaultIfEmpty().Average());
	}

	static GameObject RaySpawner<T>(string inPrefab, Vector3 inPos, Transform inParent = null) where T : Component
	{
		// The value is `dynamic` so the same field names can be set on spawner types that share no
		// interface here.
		dynamic spawner = Child<T>(inPrefab, inParent);
		spawner.transform.localPosition = inPos;
		spawner._TrashPrefab = Stub.Prefab(inPrefab);
		spawner._NumberOfRaycasts = 40;
		// `~0` puts every layer in the raycast mask.
		spawner._LayerMask = (LayerMask)~0;
		return spawner.gameObject;
	}

	[Fact]
	public void RaycastSpawnersScatterTrashOverTheGroundAroundThem()
	{
		// A fixed seed makes the random ray directions repeat on every run.
		Random.InitState(7);
		Transform street = null;
		MeshRenderer marker = null;
		Begin("pcLevel", () =>
		{
			BuildRoom();
			// The box on layer 10 spans x 40 to 60 and z -15 to 15. B and C both stand over it.
			Box("Boundary", new Vector3(50f, -0.5f, 0f), new Vector3(20f, 1f, 30f)).layer = 10;
			marker = RaySpawner<pcSpawnTrashWithRaycasts>("A", Vector3.up * 5f).AddComponent<MeshRenderer>();
			RaySpawner<pcSpawnTrashWithRaycasts>("B", new Vector3(50f, 5f, 8f));
			RaySpawner<pcSpawnTrashWithRaycasts_IncludeBoundary>("C", new Vector3(50f, 5f, 0f));
			street = new GameObject("Street").transform;
			street.position = new Vector3(0f, 0f, 10f);
			RaySpawner<pcTenement_TrashSpawner>("D", Vector3.up * 5f, street);
		});
		// Spawner A's mesh renderer is expected to be disabled.
		Assert.False(marker.enabled);
		Spread("A", Vector3.zero, 40);
		// B, which stands over the boundary box, spawns nothing. C, the IncludeBoundary variant in
		// the same spot, scatters all 40.
		Spread("B", Vector3.zero, 0);
		Spread("C", new Vector3(50f, 0f, 0f), 40);
		Spread("D", street.position, 40, street);
	}

	[Fact]
	public void PusherCapsTheSpeedOfLightTrashAndTheTriggerZonePushesIt()
	{
		Rigidbody light = null, heavy = null, bagged = null, zoned = null, crate = null;
		Level(r =>
		{
			SphereCollider pusher = Child<SphereCollider>("Pusher", r.Player.transform, "Player");
			pusher.isTrigger = true;
			pusher.radius = 1.5f;
			pusher.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			pusher.gameObject.AddComponent<pcPlayer_TrashPusher>();
			// Light trash is pushed by the player's trigger. The 50-mass piece and the piece on
			// layer 6, the bag layer, are not.
			light = Trash(new Vector3(-0.8f, 0.1f, 0f));
			heavy = Trash(new Vector3(0.8f, 0.1f, 0f), 50f);
			bagged = Trash(new Vector3(0f, 0.1f, -0.8f));
			bagged.gameObject.layer = 6;
			Box("PushZone", new Vector3(10f, 1f, 0f), new Vector3(4f, 2f, 4f), null, true).AddComponent<pcTrashPushTrigger>();
			zoned = Trash(new Vector3(10f, 0.1f, 0f));
			crate = Box("Crate", new Vector3(11f, 0.1f, 0f), Vector3.one * 0.2f).AddComponent<Rigidbody>();
		});
		foreach (Rigidbody rb in new[] { light, heavy, bagged }) rb.velocity = new Vector3(-3f, 0f, 0f);
		Stub.Step(3);
		// Light trash has its speed of -3 capped to at most 0.25 on x and gains positive z. The
		// other two keep almost all of their speed.
		Assert.True(Mathf.Abs(light.velocity.x) <= 0.25f && light.velocity.z > 0f);
		Assert.True(heavy.velocity.x < -2.9f && bagged.velocity.x < -2.9f);
		// The push trigger moves trash along positive z but leaves the crate, which has no
		// `pcTrash`, at rest.
		Assert.True(zoned.velocity.z > 0.3f);
		Assert.Equal(0f, crate.velocity.z, 3);
	}

	[Fact]
	public void HurtPlayerSpillsTheBagAndEjectedTrashStopsOrGetsItsLayerBack()
	{
		// The seed fixes the random scatter of the spilled bag.
		Random.InitState(3);
		Rig rig = Level();
		Rigidbody still = null, loose = null;
		// `still` is built with the optimize option on and `loose` with it off, so the two show
		// both ejected-trash behaviours.
		pcConfig.Instance.SetBool(pcEjectedTrash.cOptimizeConfigKey, true);
		Stub.Build(() => (still = Trash(new Vector3(-0.3f, 0.1f, 2.5f))).gameObject.AddComponent<pcEjectedTrash>());
		Stub.Step();
		pcConfig.Instance.SetBool(pcEjectedTrash.cOptimizeConfigKey, false);
		Stub.Build(() => (loose = Trash(new Vector3(0.3f, 0.1f, 2.5f))).gameObject.AddComponent<pcEjectedTrash>());
		Suck(60);
		Assert.Equal(2, rig.Hitbox._SuckedUpRbCount);

		// Taking damage empties the bag at once: spilled trash is active again on layer 6 and
		// lands behind the player at negative z.
		rig.Player.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();
		Assert.Equal(0, rig.Hitbox._SuckedUpRbCount);
		Assert.True(loose.gameObject.activeSelf && loose.gameObject.layer == 6 && loose.position.z < 0f);
		// After 60 steps the optimized piece is frozen on layer 6. The other one still moves and
		// returns to layer 0.
		Stub.Step(60);
		Assert.Equal(Vector3.zero, still.velocity);
		Assert.Equal(6, still.gameObject.layer);
		Assert.True(new Vector2(loose.velocity.x, loose.velocity.z).magnitude > 0.1f);
		Assert.Equal(0, loose.gameObject.layer);
	}

	[Fact]
	public void BoundaryStripsTheTrashMarkButKeepsTheObject()
	{
		Rigidbody fallen = null, drifted = null;
		Begin("pcLevel", () =>
		{
			BuildRoom();
			// One boundary is solid, with the trash dropped onto it. The other is a trigger the
			// trash sits inside. Both remove `pcTrash` but leave the object active.
			Box("Edge", new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 2f)).AddComponent<pcBoundary>();
			Box("OutOfBounds", new Vector3(10f, 1f, 0f), new Vector3(2f, 2f, 2f), null, true).AddComponent<pcBoundary>();
			fallen = Trash(new Vector3(0f, 1.5f, 0f));
			drifted = Trash(new Vector3(10f, 0.1f, 0f));
		});
		Stub.Step(30);
		Assert.True(fallen.GetComponent<pcTrash>() == null && drifted.GetComponent<pcTrash>() == null);
		Assert.True(fallen.gameObject.activeSelf && drifted.gameObject.activeSelf);
	}
}
