using System;
using System.Linq;
using Cinemachine;
using PC;
using UnityEngine;
using Xunit;
using static TrashTests;
using Object = UnityEngine.Object;

public class PuzzleTests : EngineTest
{
	static int Sounds(AudioClip inClip) => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip == inClip && a.isPlaying);
	static pcLevelPenaltySystem Penalties => pcLevelPenaltySystem.Instance;
	static pcLevelBonusSystem Bonuses => pcLevelBonusSystem.Instance;

	/// <summary>The level's score systems, which a level scene holds next to its puzzles.</summary>
	static void Scores()
	{
		GameObject level = new GameObject("LevelSystems");
		level.AddComponent<pcLevelPenaltySystem>();
		level.AddComponent<pcLevelBonusSystem>();
	}

	static pcDungeon_PuzzleGate Gate(int inRequired)
	{
		pcDungeon_PuzzleGate gate = new GameObject("Gate").AddComponent<pcDungeon_PuzzleGate>();
		gate._Camera = Child<CinemachineVirtualCamera>("GateCam", gate.transform);
		gate._GateHolder = Child<Transform>("Holder", gate.transform);
		gate._GateTransform = Child<Transform>("Bars", gate._GateHolder);
		gate._GateInvisibleBlock = Box("Block", Vector3.zero, Vector3.one, gate.transform);
		gate._EaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		gate._OpenGateSFX = Sfx(Clip("gate"));
		gate._ActivationsRequired = inRequired;
		return gate;
	}

	[Fact]
	public void GateOpensOnItsLastActivationCuttingToItsCameraWhileItShakesAndSinks()
	{
		pcDungeon_PuzzleGate gate = null;
		GameObject key = null;
		Begin("pcDungeon", () => { BuildRoom(); gate = Gate(2); key = new GameObject("Key"); key.SetActive(false); key.AddComponent<pcDungeon_PuzzleGateKey>()._Gate = gate; });
		Stub.Step();
		gate.ActivateGate();
		Stub.Step();
		Assert.True(gate._GateInvisibleBlock.activeSelf && gate._Camera.Priority == 0);
		key.SetActive(true);
		Stub.Step();
		Assert.False(gate._GateInvisibleBlock.activeSelf);
		Assert.Equal(1, Sounds(gate._OpenGateSFX._Clips[0]));
		Assert.Equal(100, gate._Camera.Priority);
		Stub.Step(240);
		Assert.InRange(gate._GateHolder.position.y, -1.9f, -1.7f);
		Assert.NotEqual(Vector3.zero, gate._GateTransform.localPosition);
		gate.ActivateGate();
		Stub.Step(100);
		Assert.Equal(-3f, gate._GateHolder.position.y, 3);
		Assert.Equal(100, gate._Camera.Priority);
		Stub.Step(20);
		Assert.Equal(0, gate._Camera.Priority);
	}

	/// <summary>A torch as the dungeon holds it: a trigger with fire, light, launch points and its pool of one coal.</summary>
	static dynamic Torch(Type inTorch, Type inCoal, Vector3 inPos, pcDungeon_PuzzleGate inGate)
	{
		GameObject go = Box("Torch", inPos, Vector3.one, null, true);
		dynamic torch = go.AddComponent(inTorch);
		torch._FireParticle = Vfx("Fire", go.transform);
		torch._Light = Child<Light>("Light", go.transform);
		torch._Light.intensity = 2f;
		torch._LaunchSpot = Child<Transform>("Launch", go.transform);
		torch._LaunchSpot.localPosition = new Vector3(3f, 0f, 0f);
		torch._SpawnSpot = Child<Transform>("Spawn", go.transform);
		torch._SpawnSpot.localPosition = new Vector3(0f, 1.5f, 0f);
		torch._TorchSound = Sfx(Clip("torch"));
		torch._HotCoalHolder = Child<Transform>("Coals", go.transform);
		torch._myPuzzleGate = inGate;
		Coal(inCoal, Vector3.zero, torch._HotCoalHolder);
		return torch;
	}

	static dynamic Coal(Type inCoal, Vector3 inPos, Transform inParent = null)
	{
		GameObject go = Box("Coal", inPos, Vector3.one, inParent);
		go.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
		go.AddComponent<Rigidbody>();
		dynamic coal = go.AddComponent(inCoal);
		coal._MeshRenderer = go.AddComponent<MeshRenderer>();
		coal._MeshRenderer.sharedMaterial = new Material((Shader)null);
		coal._EaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		coal._MaxEmissive = Color.red;
		return coal;
	}

	static Color Glow(dynamic inCoal) => ((MeshRenderer)inCoal._MeshRenderer).material.GetColor("_EmissionColor");

	[Theory]
	[InlineData(typeof(pcDungeon_TorchBehavior), typeof(pcDungeon_HotCoalBehavior))]
	[InlineData(typeof(pcDungeonTwo_TorchBehavior), typeof(pcDungeonTwo_CoalBehavior))]
	public void HotCoalLightsTheTorchWhichThenThrowsPooledCoals(Type inTorch, Type inCoal)
	{
		pcDungeon_PuzzleGate gate = null;
		dynamic torch = null, coal = null;
		Begin("pcDungeon", () => { BuildRoom(); gate = Gate(1); torch = Torch(inTorch, inCoal, new Vector3(3f, 0.5f, 0f), gate); coal = Coal(inCoal, new Vector3(3f, 2.5f, 0f)); });
		GameObject pooled = ((Transform)torch._HotCoalHolder).GetChild(0).gameObject;
		Stub.Step();
		Assert.False(pooled.activeSelf);
		Assert.False(((Light)torch._Light).enabled);
		Stub.Step(39);
		Assert.True(((ParticleSystem)torch._FireParticle).isPlaying && ((Light)torch._Light).enabled);
		Assert.Equal(1, Sounds(torch._TorchSound._Clips[0]));
		Assert.False(gate._GateInvisibleBlock.activeSelf);
		Assert.Equal(14, ((Component)coal).gameObject.layer);
		Stub.Step(60);
		Assert.False(((Component)coal).gameObject.activeSelf);
		Assert.InRange(((Light)torch._Light).intensity, 1.9f, 2f);
		Stub.Step(30);
		Assert.True(pooled.activeSelf);
		Assert.True(pooled.GetComponent<Rigidbody>().velocity.x > 1f);
		Color glow = Glow(pooled.GetComponent(inCoal));
		Stub.Step(20);
		Assert.NotEqual(glow, Glow(pooled.GetComponent(inCoal)));
		Stub.Step(400);
		Assert.False(pooled.activeSelf);
	}

	static Transform SpikeGroup(string inName, Vector3 inPos, pcDungeon_SpikeSound inSound, int inTraps = 1)
	{
		Transform group = Child<Transform>(inName, null);
		for (int i = 0; i < inTraps; i++)
		{
			GameObject go = Box("Trap", inPos + Vector3.right * i, Vector3.one, group, true);
			pcDungeon_SpikeTrap trap = go.AddComponent<pcDungeon_SpikeTrap>();
			trap._DamageCollider = go.GetComponent<Collider>();
			trap._Spike = Child<Transform>("Spike", go.transform);
			trap._Spike.localPosition = Vector3.down;
			trap._BlockingCollider = Box("Blocker", new Vector3(0f, -0.3f, 0f), Vector3.one * 0.2f, go.transform).GetComponent<Collider>();
			trap._SpikeSoundZone = inSound;
		}
		return group;
	}

	static bool Up(Transform inGroup) => inGroup.GetComponentsInChildren<pcDungeon_SpikeTrap>().All(t => t._Spike.localPosition == Vector3.zero && t._BlockingCollider.transform.localPosition.y == -0.3f);

	[Fact]
	public void SpikeGroupsRiseOnTheirTimersAndHurtThePlayerOncePerRise()
	{
		Transform[] groups = null, two = null;
		pcDungeon_SpikeSound sound = null;
		Rig rig = Level(r =>
		{
			Scores();
			sound = new GameObject("SpikeSound").AddComponent<pcDungeon_SpikeSound>();
			sound._SpikeNoiseSFX = Sfx(Clip("spikes"));
			pcDungeon_SpikeManager manager = new GameObject("Spikes").AddComponent<pcDungeon_SpikeManager>();
			groups = new[] { SpikeGroup("G1", new Vector3(0f, 0.5f, 0f), sound, 2), SpikeGroup("G2", new Vector3(-3f, 0.5f, 5f), sound), SpikeGroup("G3", new Vector3(0f, 0.5f, 5f), null), SpikeGroup("G4", new Vector3(3f, 0.5f, 5f), null) };
			(manager._SpikeGroup1, manager._SpikeGroup2, manager._SpikeGroup3, manager._SpikeGroup4) = (groups[0], groups[1], groups[2], groups[3]);
			pcDungeonTwo_SpikeTrapManager second = new GameObject("SpikesTwo").AddComponent<pcDungeonTwo_SpikeTrapManager>();
			two = new[] { second._SpikeGroup1 = SpikeGroup("T1", new Vector3(-3f, 0.5f, -5f), null), second._SpikeGroup2 = SpikeGroup("T2", new Vector3(3f, 0.5f, -5f), null) };
		});
		Stub.Step(74);
		Assert.True(Up(two[0]) && !Up(two[1]));
		Assert.Equal(-1f, groups[0].GetChild(0).GetComponent<pcDungeon_SpikeTrap>()._Spike.localPosition.y);
		Stub.Step(122);
		Assert.True(Up(two[1]) && !Up(two[0]));
		Assert.Equal(0, Penalties._PenaltyCount);
		Stub.Step(60);
		Assert.True(Up(groups[0]) && !Up(groups[1]));
		Assert.Equal(1, Penalties._PenaltyCount);
		Assert.True(rig.Player.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);
		Assert.Equal(1, Sounds(sound._SpikeNoiseSFX._Clips[0]));
		Stub.Step(33);
		Assert.True(Up(groups[1]) && !Up(groups[0]));
		Assert.Equal(1, Sounds(sound._SpikeNoiseSFX._Clips[0]));
		Stub.Step(33);
		Assert.True(Up(groups[2]) && !Up(groups[0]));
		Assert.Equal(1, Penalties._PenaltyCount);
	}
}
