// Area 22 (puzzle): dungeon gates, torches, spikes and plates, and the Rich Mansion puzzles, as their level scenes hold them.
using System;
using System.Linq;
using Cinemachine;
using PC;
using PC.CleaningUp;
using UnityEngine;
using Xunit;
using static TrashTests;
using Object = UnityEngine.Object;

public class PuzzleTests : EngineTest
{
	/// <summary>
	/// Counts playing audio sources whose clip is the first clip of the list, so a test can check
	/// that a sound fired exactly once.
	/// </summary>
	internal static int Sounds(CAudioClipList inSfx) => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip == inSfx._Clips[0] && a.isPlaying);
	internal static Vector3 V(float inX, float inY, float inZ) => new Vector3(inX, inY, inZ);
	internal static Material Mat() => new Material((Shader)null);
	internal static AnimationCurve Linear => AnimationCurve.Linear(0f, 0f, 1f, 1f);
	internal static Transform T(string inName, Component inParent = null) => Child<Transform>(inName, inParent ? inParent.transform : null);
	internal static CAudioClipList Sfx(string inName) => TrashTests.Sfx(Clip(inName));
	internal static pcLevelPenaltySystem Penalties => pcLevelPenaltySystem.Instance;
	internal static pcLevelBonusSystem Bonuses => pcLevelBonusSystem.Instance;
	internal static void Scores() => new GameObject("Scores", typeof(pcLevelPenaltySystem), typeof(pcLevelBonusSystem));
	internal static GameObject Trigger(string inName, Vector3 inPos, Vector3 inSize) => Box(inName, inPos, inSize, null, true);

	/// <summary>
	/// Holds the pad's Use Tool button for up to 300 steps, stopping early once inDone is true. It
	/// then releases the button and steps once more. If inDone never becomes true, the loop runs
	/// all 300 steps.
	/// </summary>
	internal static void SuckUntil(Func<bool> inDone)
	{
		Pad.SetButton("Use Tool", true);
		for (int i = 0; i < 300 && !inDone(); i++) Stub.Step();
		Pad.SetButton("Use Tool", false);
		Stub.Step();
	}

	internal static void Blob(Vector3 inPos)
	{
		GameObject go = Trigger("Blob", inPos, Vector3.one * 0.3f);
		// The object stays inactive until every component and field is in place, because Unity
		// defers Awake on inactive objects until they are turned on.
		go.SetActive(false);
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<pcPlayer_Tool_Sprayer_Blob>()._myPopVFX = T("Pop", go.transform).gameObject;
		go.SetActive(true);
	}

	static pcDungeon_PuzzleGate Gate(int inRequired)
	{
		pcDungeon_PuzzleGate gate = new GameObject("Gate").AddComponent<pcDungeon_PuzzleGate>();
		(gate._Camera, gate._GateHolder) = (Child<CinemachineVirtualCamera>("Cam", gate.transform), T("Holder", gate));
		(gate._GateTransform, gate._GateInvisibleBlock) = (T("Bars", gate._GateHolder), Box("Block", Vector3.zero, Vector3.one));
		(gate._EaseCurve, gate._OpenGateSFX, gate._ActivationsRequired) = (Linear, Sfx("gate"), inRequired);
		return gate;
	}

	/// <summary>
	/// A gate counts as open once its invisible blocking box is turned off.
	/// </summary>
	static bool Open(pcDungeon_PuzzleGate inGate) => !inGate._GateInvisibleBlock.activeSelf;

	[Fact]
	public void GateOpensOnItsLastActivationCuttingToItsCameraWhileItShakesAndSinks()
	{
		pcDungeon_PuzzleGate gate = null;
		GameObject key = null;
		// The key is created inactive, so turning it on later gives the gate's second activation.
		Begin("pcDungeon", () => { BuildRoom(); gate = Gate(2); (key = new GameObject("Key")).SetActive(false); key.AddComponent<pcDungeon_PuzzleGateKey>()._Gate = gate; });
		Stub.Step();
		gate.ActivateGate();
		Stub.Step();
		// One of two required activations leaves the gate shut, and its camera stays at priority
		// 0.
		Assert.False(Open(gate) || gate._Camera.Priority != 0);
		key.SetActive(true);
		Stub.Step();
		// The last activation opens the gate, plays the gate sound once, and raises its camera to
		// priority 100.
		Assert.True(Open(gate) && Sounds(gate._OpenGateSFX) == 1 && gate._Camera.Priority == 100);
		Stub.Step(240);
		// After 240 steps the holder has sunk to about -1.8, and the bars are offset from rest,
		// which is how the shaking shows.
		Assert.InRange(gate._GateHolder.position.y, -1.9f, -1.7f);
		Assert.NotEqual(Vector3.zero, gate._GateTransform.localPosition);
		gate.ActivateGate();
		Stub.Step(100);
		// An extra activation after opening does not stop the sink. The holder settles at exactly
		// -3, with the camera still in control. The camera drops back to priority 0 about 20 steps
		// later.
		Assert.Equal((-3f, 100), ((float)Math.Round(gate._GateHolder.position.y, 3), gate._Camera.Priority));
		Stub.Step(20);
		Assert.Equal(0, gate._Camera.Priority);
	}

	/// <summary>
	/// The two coal types are unrelated classes with the same field names, so dynamic lets one
	/// builder fill either one.
	/// </summary>
	static dynamic Coal(Type inCoal, Vector3 inPos, Transform inParent = null)
	{
		GameObject go = Box("Coal", inPos, Vector3.one, inParent);
		go.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
		go.AddComponent<Rigidbody>();
		dynamic coal = go.AddComponent(inCoal);
		(coal._MeshRenderer = go.AddComponent<MeshRenderer>()).sharedMaterial = Mat();
		(coal._EaseCurve, coal._MaxEmissive) = (Linear, Color.red);
		return coal;
	}

	static Color Glow(GameObject inCoal) => inCoal.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor");

	[Theory]
	[InlineData(typeof(pcDungeon_TorchBehavior), typeof(pcDungeon_HotCoalBehavior))]
	[InlineData(typeof(pcDungeonTwo_TorchBehavior), typeof(pcDungeonTwo_CoalBehavior))]
	public void HotCoalLightsTheTorchWhichThenThrowsItsPooledCoal(Type inTorch, Type inCoal)
	{
		pcDungeon_PuzzleGate gate = null;
		dynamic torch = null;
		GameObject coal = null, pooled = null;
		Begin("pcDungeon", () =>
		{
			BuildRoom();
			gate = Gate(1);
			GameObject go = Trigger("Torch", V(3f, 0.5f, 0f), Vector3.one);
			torch = go.AddComponent(inTorch);
			(torch._FireParticle, torch._Light, torch._TorchSound, torch._myPuzzleGate) = (Vfx("Fire", go.transform), Child<Light>("Light", go.transform), Sfx("torch"), gate);
			torch._Light.intensity = 2f;
			(torch._LaunchSpot = T("Launch", go.transform)).localPosition = V(3f, 0f, 0f);
			(torch._SpawnSpot = T("Spawn", go.transform)).localPosition = V(0f, 1.5f, 0f);
			// One coal waits under the torch's holder as the coal the torch will throw. The other
			// is dropped from 2 units above the torch trigger.
			pooled = ((Component)Coal(inCoal, Vector3.zero, torch._HotCoalHolder = T("Coals", go.transform))).gameObject;
			coal = ((Component)Coal(inCoal, V(3f, 2.5f, 0f))).gameObject;
		});
		Light light = torch._Light;
		Stub.Step();
		Assert.False(pooled.activeSelf || light.enabled);
		Stub.Step(39);
		Assert.True(torch._FireParticle.isPlaying && light.enabled && Sounds(torch._TorchSound) == 1 && Open(gate));
		// Once the coal lands, the torch lights, plays its sound once and opens the one-activation
		// gate. The coal is also moved to layer 14.
		Assert.Equal(14, coal.layer);
		Stub.Step(60);
		Assert.False(coal.activeSelf);
		Assert.InRange(light.intensity, 1.9f, 2f);
		Stub.Step(30);
		// After the dropped coal is gone, the holder's coal is turned on and launched toward +x.
		// Its emissive colour keeps changing, and it is hidden again within 400 steps.
		Assert.True(pooled.activeSelf && pooled.GetComponent<Rigidbody>().velocity.x > 1f);
		Color glow = Glow(pooled);
		Stub.Step(20);
		Assert.NotEqual(glow, Glow(pooled));
		Stub.Step(400);
		Assert.False(pooled.activeSelf);
	}

	static Transform Spikes(string inName, float inX, float inZ, pcDungeon_SpikeSound inSound, int inTraps = 1)
	{
		Transform group = T(inName);
		for (int i = 0; i < inTraps; i++)
		{
			// Traps in a group sit one unit apart along x from inX. Each has its own small blocker
			// under it.
			GameObject go = Box("Trap", V(inX + i, 0.5f, inZ), Vector3.one, group, true);
			pcDungeon_SpikeTrap trap = go.AddComponent<pcDungeon_SpikeTrap>();
			(trap._DamageCollider, trap._Spike, trap._SpikeSoundZone) = (go.GetComponent<Collider>(), T("Spike", go.transform), inSound);
			trap._Spike.localPosition = Vector3.down;
			trap._BlockingCollider = Box("Blocker", V(0f, -0.3f, 0f), Vector3.one * 0.2f, go.transform).GetComponent<Collider>();
		}
		return group;
	}

	/// <summary>
	/// A group counts as up only when every spike is at its local origin and every blocker sits at
	/// local y -0.3.
	/// </summary>
	static bool Up(Transform inGroup) => inGroup.GetComponentsInChildren<pcDungeon_SpikeTrap>().All(t => t._Spike.localPosition == Vector3.zero && t._BlockingCollider.transform.localPosition.y == -0.3f);

	[Fact]
	public void SpikeGroupsRiseOnTheirTimersAndHurtThePlayerOncePerRise()
	{
		Transform[] g = null, two = null;
		pcDungeon_SpikeSound sound = null;
		Rig rig = Level(r =>
		{
			Scores();
			(sound = new GameObject("SpikeSound").AddComponent<pcDungeon_SpikeSound>())._SpikeNoiseSFX = Sfx("spikes");
			pcDungeon_SpikeManager m = new GameObject("Spikes").AddComponent<pcDungeon_SpikeManager>();
			g = new[] { m._SpikeGroup1 = Spikes("G1", 0f, 0f, sound, 2), m._SpikeGroup2 = Spikes("G2", -3f, 5f, sound), m._SpikeGroup3 = Spikes("G3", 0f, 5f, null), m._SpikeGroup4 = Spikes("G4", 3f, 5f, null) };
			pcDungeonTwo_SpikeTrapManager m2 = new GameObject("SpikesTwo").AddComponent<pcDungeonTwo_SpikeTrapManager>();
			two = new[] { m2._SpikeGroup1 = Spikes("T1", -3f, -5f, null), m2._SpikeGroup2 = Spikes("T2", 3f, -5f, null) };
		});
		// Expected timeline: the first second-dungeon group is up at step 74 and the second at
		// step 196. The first-dungeon groups then follow at steps 256, 289 and 322, each replacing
		// the one before.
		Stub.Step(74);
		Assert.True(Up(two[0]) && !Up(two[1]) && !Up(g[0]));
		Stub.Step(122);
		Assert.True(Up(two[1]) && !Up(two[0]) && Penalties._PenaltyCount == 0);
		Stub.Step(60);
		// Only the rise of group 1 hurts the player, giving one penalty and damage VFX. Groups 1
		// and 2 share a sound zone that plays once per rise. Groups 3 and 4 have none.
		Assert.True(Up(g[0]) && !Up(g[1]) && Penalties._PenaltyCount == 1 && Sounds(sound._SpikeNoiseSFX) == 1);
		Assert.True(rig.Player.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);
		Stub.Step(33);
		Assert.True(Up(g[1]) && !Up(g[0]) && Sounds(sound._SpikeNoiseSFX) == 1);
		Stub.Step(33);
		Assert.True(Up(g[2]) && Penalties._PenaltyCount == 1);
	}

	[Fact]
	public void FinishedMoppingAndSprayingEachCountOnceTowardTheirGate()
	{
		pcDungeon_PuzzleGate gate = null;
		pcMopSystem mops = null;
		pcSprayerSystem sprays = null;
		Begin("pcDungeonTwo", () =>
		{
			BuildRoom();
			gate = Gate(2);
			(mops = new GameObject("Mops").AddComponent<pcMopSystem>())._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			(sprays = new GameObject("Sprays").AddComponent<pcSprayerSystem>())._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			new GameObject("MopCheck").AddComponent<pcDungeonTwo_CheckIfMopsDone>()._GateToOpen = gate;
			new GameObject("SprayCheck").AddComponent<pcDungeonTwo_CheckIfSprayablesDone>()._GateToOpen = gate;
		});
		Stub.Step(30);
		mops.InstantClean();
		Stub.Step(60);
		// Finishing the mops gives one of the two activations the gate needs. Finishing the sprays
		// gives the second.
		Assert.False(Open(gate));
		sprays.InstantClean();
		Stub.Step(16);
		Assert.True(Open(gate));
	}

	[Fact]
	public void TrashFallingIntoThePitIsCollectedAndCounted()
	{
		pcTrashSystem system = null;
		GameObject trash = null, rock = null;
		Begin("pcDungeonTwo", () =>
		{
			BuildRoom();
			system = new GameObject("TrashSystem").AddComponent<pcTrashSystem>();
			Trigger("Pit", V(0f, 0.5f, 0f), V(4f, 1f, 4f)).AddComponent<pcDungeonTwo_PitCollectsTrash>();
			(trash = Box("Trash", V(-1f, 3f, 0f), Vector3.one * 0.2f)).AddComponent<Rigidbody>().gameObject.AddComponent<pcTrash>();
			(rock = Box("Rock", V(1f, 3f, 0f), Vector3.one * 0.2f)).AddComponent<Rigidbody>();
		});
		Stub.Step(60);
		// Only the falling object that has pcTrash is collected and hidden. The plain rock stays,
		// and the one piece of trash makes the system fully cleaned.
		Assert.True(!trash.activeSelf && rock.activeSelf && system.TrashCollectedCount == 1 && system.IsCleanedFully);
	}

	[Fact]
	public void RigidbodyAndTransformsFollowTheMovingAnchorWithTheirOffsets()
	{
		pcDungeon_MoveRigidbodyToMyPosition anchor = null;
		Begin("pcDungeonTwo", () =>
		{
			BuildRoom();
			anchor = new GameObject("Anchor").AddComponent<pcDungeon_MoveRigidbodyToMyPosition>();
			(anchor._RigidbodyToMove = Box("Lid", V(0f, 5f, 0f), Vector3.one).AddComponent<Rigidbody>()).isKinematic = true;
			anchor._TransformsToMove = new[] { T("Chain"), T("Rope") };
		});
		Stub.Step();
		anchor.transform.position = V(1f, 2f, 0f);
		Stub.Step(2);
		// After the anchor moves to (1, 2, 0), the lid is expected at 0.5 above it and both
		// transforms at 0.5 below it.
		Assert.Equal(V(1f, 2.5f, 0f), anchor._RigidbodyToMove.position);
		Assert.All(anchor._TransformsToMove, t => Assert.Equal(V(1f, 1.5f, 0f), t.position));
	}

	static pcPressurePlate Plate(int inKey, float inZ)
	{
		pcPressurePlate plate = Trigger("Plate", V(0f, 0.1f, inZ), V(1.5f, 0.2f, 1.5f)).AddComponent<pcPressurePlate>();
		(plate._KeyValue, plate._ButtonMesh, plate._PressSFX) = (inKey, T("Button", plate), Sfx("press"));
		plate._ObjectsToActivate = new[] { T("Symbol", plate).gameObject };
		return plate;
	}

	[Fact]
	public void VacuumedHeavyObjectPressesOnlyItsKeyedPlateWhichOpensTheGate()
	{
		pcDungeon_PuzzleGate gate = null;
		pcPressurePlate plate = null, other = null;
		pcPressurePlateManager manager = null;
		Rigidbody statue = null;
		Level(r =>
		{
			(gate, plate, other) = (Gate(1), Plate(2, 2.5f), Plate(1, 4f));
			manager = new GameObject("Plates").AddComponent<pcPressurePlateManager>();
			(manager._Plates, manager._GateToOpen, manager._SuccessSFX) = (new[] { plate }, gate, Sfx("success"));
			(statue = Box("Statue", V(0f, 0.5f, 4.5f), Vector3.one).AddComponent<Rigidbody>()).mass = 10f;
			statue.drag = 5f;
			// The statue starts over the key-1 plate but carries key 2, so only the plate with the
			// matching key may react to it.
			pcSuckable_HeavyObject heavy = statue.gameObject.AddComponent<pcSuckable_HeavyObject>();
			(heavy._KeyValue, heavy._SuckForce) = (2, 30f);
		});
		Assert.False(plate._ObjectsToActivate[0].activeSelf);
		// A sprayer blob spawned at the statue pushes it toward +z within 2 steps.
		Blob(statue.position);
		Stub.Step(2);
		Assert.True(statue.velocity.z > 0.2f);
		SuckUntil(() => plate._Pressed);
		Stub.Step(60);
		Assert.True(plate._Pressed && plate._ObjectsToActivate[0].activeSelf && plate._ButtonMesh.localPosition.y == -0.1f);
		Assert.False(other._Pressed || other._ObjectsToActivate[0].activeSelf);
		// The statue is pulled toward the player until it rests on the key-2 plate, which spans z
		// 1.75 to 3.25. The plate's button sinks to -0.1, its symbol shows, and the manager opens
		// the gate with one success sound.
		Assert.InRange(statue.position.z, 1.8f, 3.2f);
		Assert.True(Open(gate) && Sounds(manager._SuccessSFX) == 1);
	}

	static pcRichMansion_PuzzleCandle Mansion()
	{
		Scores();
		pcAchivementDefinitionObject achievement = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		// A new GUID gives each run its own achievement ID, so the unlock check starts from a
		// fresh ID.
		achievement._SteamID = "MANSION_" + Guid.NewGuid().ToString("N");
		new GameObject("Puzzles").AddComponent<pcRichMansion_PuzzleController>()._AllPuzzlesSolvedAchievement = achievement;
		pcRichMansion_PuzzleCandle candle = new GameObject("Candle").AddComponent<pcRichMansion_PuzzleCandle>();
		(candle._Light, candle._Particle, candle._IgniteSFX) = (Child<Light>("Flame", candle.transform), Vfx("Flicker", candle.transform), Sfx("ignite"));
		candle._Light.intensity = 3f;
		return candle;
	}

	static pcRichMansion_ClockBehavior Clock(string inName, float inZ, float inTime, pcRichMansion_PuzzleCandle inCandle)
	{
		pcRichMansion_ClockBehavior clock = Box(inName, V(0f, 0.5f, inZ), Vector3.one).AddComponent<pcRichMansion_ClockBehavior>();
		(clock._MinuteHand, clock._HourHand) = (T("Minutes", clock), T("Hours", clock));
		(clock._MinuteHandValue, clock._ClockSFX, clock._SuccessSFX, clock._Candle) = (inTime, Sfx("tick"), Sfx("chime"), inCandle);
		return clock;
	}

	[Fact]
	public void VacuumingBothClocksToTwelveSolvesTheClockPuzzle()
	{
		pcRichMansion_ClockBehavior first = null, second = null;
		pcRichMansion_PuzzleCandle candle = null;
		Level(r =>
		{
			candle = Mansion();
			(first, second) = (Clock("ClockA", 3f, 0.9f, candle), Clock("ClockB", -6f, 0.5f, candle));
			(first._OtherClock, second._OtherClock) = (second, first);
		});
		SuckUntil(() => first._CorrectTime);
		// The hand angle is the value times 4320, which is 12 × 360, so a value of 1 is twelve
		// full turns. For example, 0.9 gives 3888 % 360 = 288 degrees.
		Assert.Equal(first._MinuteHandValue * 4320f % 360f, first._MinuteHand.localEulerAngles.z, 1);
		Assert.True(first._MinuteHandValue > 0.97f && Sounds(first._ClockSFX) >= 2 && Bonuses._BonusCount == 0);
		(first.transform.position, second.transform.position) = (second.transform.position, first.transform.position);
		SuckUntil(() => second._CorrectTime);
		Assert.True(Bonuses._BonusCount == 1 && Sounds(second._SuccessSFX) == 1 && first._MinuteHandValue == 1f);
		second.transform.position = first.transform.position;
		// Vacuuming a solved clock for the full 300 steps changes nothing: its value stays at 1
		// and no second bonus is given.
		SuckUntil(() => false);
		Assert.True(second._MinuteHandValue == 1f && Bonuses._BonusCount == 1 && candle._Light.gameObject.activeSelf);
	}

	[Fact]
	public void HauntedObjectShakesThenShowsItsFaceAndIsBanishedWhenVacuumedClose()
	{
		pcRichMansion_HauntedObject ghost = null;
		pcRichMansion_PuzzleCandle candle = null;
		Level(r =>
		{
			candle = Mansion();
			Rigidbody body = Box("Vase", V(0f, 0.5f, 4f), Vector3.one).AddComponent<Rigidbody>();
			(body.mass, body.drag) = (11f, 2f);
			ghost = body.gameObject.AddComponent<pcRichMansion_HauntedObject>();
			(ghost._myCollider, ghost._MeshTransform, ghost._PuzzleCandle) = (body.GetComponent<Collider>(), T("Mesh", ghost), candle);
			(ghost._RightEye, ghost._Mouth) = (T("Eye", ghost._MeshTransform), T("Mouth", ghost._MeshTransform));
			ghost._ShakeCurve = ghost._ScaleCurve = Linear;
			(ghost._DeathParticle, ghost._ScreamSFX, ghost._FaceRevealSFX) = (Vfx("Poof", ghost.transform), Sfx("scream"), Sfx("reveal"));
		});
		Stub.Step(28);
		// The object shakes sideways by about 0.1 at step 28. It is still again by step 68, with
		// its face hidden.
		Assert.InRange(ghost._MeshTransform.localPosition.x, 0.08f, 0.12f);
		Stub.Step(40);
		Assert.True(ghost._MeshTransform.localPosition == Vector3.zero && ghost._RightEye.localScale == Vector3.zero);
		SuckUntil(() => ghost._Solved);
		// Vacuuming it close shows the face and screams, then hides the mesh, turns off the
		// collider, plays the death particles and gives one bonus. The candle light shows 40 steps
		// later.
		Assert.True(ghost._RightEye.localScale.y > 0f && Sounds(ghost._FaceRevealSFX) == 1 && Sounds(ghost._ScreamSFX) >= 2);
		Assert.False(ghost._MeshTransform.gameObject.activeSelf || ghost._myCollider.enabled);
		Assert.True(ghost._DeathParticle.isPlaying && Bonuses._BonusCount == 1);
		Stub.Step(40);
		Assert.True(candle._Light.gameObject.activeSelf);
	}

	static pcRichMansion_PressurePlate MansionPlate(float inX, pcRichMansion_PuzzleCandle inCandle)
	{
		pcRichMansion_PressurePlate plate = Trigger("Plate", V(inX, 0.1f, 0f), V(1.5f, 0.2f, 1.5f)).AddComponent<pcRichMansion_PressurePlate>();
		(plate._Button = T("Button", plate)).localPosition = V(0f, 0.13f, 0f);
		(plate._PressSFX, plate._UnpressSFX, plate._PuzzleCandle) = (Sfx("press"), Sfx("unpress"), inCandle);
		return plate;
	}

	[Fact]
	public void PlayerAndWeightOnThePairedPlatesSolveThePressurePuzzle()
	{
		pcRichMansion_PressurePlate mine = null, theirs = null;
		pcRichMansion_PuzzleCandle candle = null;
		Level(r =>
		{
			candle = Mansion();
			(mine, theirs) = (MansionPlate(0f, candle), MansionPlate(4f, candle));
			(mine._OtherPressurePlate, theirs._OtherPressurePlate) = (theirs, mine);
			// The plain crate lies on the far plate without pressing it, because it has no
			// pcRichMansion_PressureWeight.
			Box("Crate", V(4.5f, 0.5f, 0f), Vector3.one * 0.5f).AddComponent<Rigidbody>();
		});
		Stub.Step(10);
		// Only the player presses the plate at x 0. One plate alone does not solve the puzzle, and
		// the other button stays near its rest height of 0.13.
		Assert.True(mine._Pressed && !theirs._Pressed && !mine._Solved && Sounds(mine._PressSFX) == 1);
		Assert.True(mine._Button.localPosition.y < 0.1f && theirs._Button.localPosition.y > 0.129f);
		Box("Weight", V(3.6f, 1f, 0f), Vector3.one * 0.5f).AddComponent<pcRichMansion_PressureWeight>().gameObject.AddComponent<Rigidbody>();
		Stub.Step(60);
		// Dropping a weight on the far plate presses it too. Both plates then count as solved,
		// give one bonus and light the candle, and the far button settles at 0.05.
		Assert.True(mine._Solved && theirs._Solved && Bonuses._BonusCount == 1 && candle._Light.gameObject.activeSelf);
		Assert.Equal(0.05f, theirs._Button.localPosition.y, 3);
	}

	[Fact]
	public void CandleFadesInAfterLightingAndTheThirdSolvedPuzzleUnlocksTheAchievement()
	{
		pcRichMansion_PuzzleCandle candle = null;
		Begin("pcRichMansion", () => { BuildRoom(); candle = Mansion(); });
		pcRichMansion_PuzzleController puzzles = Object.FindObjectOfType<pcRichMansion_PuzzleController>();
		Stub.Step();
		candle.LightCandle();
		Stub.Step(27);
		// The candle's light is still hidden 27 steps after lighting. By step 60 it is fading in
		// at about half of 3, with particles and the ignite sound. It reaches the full 3 by step
		// 95.
		Assert.False(candle._Light.gameObject.activeSelf);
		Stub.Step(33);
		Assert.True(candle._Particle.isPlaying && Sounds(candle._IgniteSFX) == 1 && candle._Light.intensity is > 1.2f and < 1.8f);
		Stub.Step(35);
		Assert.Equal(3f, candle._Light.intensity);
		puzzles.OnClockPuzzleSolved();
		puzzles.OnPressurePlatePuzzleSolved();
		// The achievement unlocks only when the third kind of puzzle is reported solved.
		Assert.False(puzzles._AllPuzzlesSolvedAchievement.IsUnlocked());
		puzzles.OnHauntedObjectPuzzleSolved();
		Assert.True(puzzles._AllPuzzlesSolvedAchievement.IsUnlocked());
	}
}
