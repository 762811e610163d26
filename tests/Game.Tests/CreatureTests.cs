/*
 * Builds small levels with an ECM2-driven player and checks creature and hazard behaviour by
 * stepping frames: zombies, spawn and escape zones, fleeing animals, a hopping frog, a cat, a
 * living car, a ghost and the player's pet. Level sets up the shared engine, event, camera,
 * level-logic and penalty objects, then runs each test's builder. Helpers such as Critter, Zombie,
 * Trigger and Blob compose creatures out of a NavMeshAgent, walker, model Animator and the
 * behaviour under test. Assertions read penalty counts, animator flags, achievement unlocks and
 * positions after fixed frame counts.
 */
using System.Collections.Generic;
using ECM2;
using PC;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : EngineTest
{
	// Loads a level (engine object, events, camera, level logic, penalties) with the player on the ECM2 mover.
	static GameObject Level(string inScene, Vector3 inPlayerPos, System.Action inBuild)
	{
		GameObject go = null;
		Begin(inScene, () =>
		{
			Scenes.BuildEngineObject();
			new GameObject("Events", typeof(pcEventSystem));
			new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
			GameObject level = new GameObject("Level", typeof(pcLevelLogic_CU));
			level.AddComponent<pcLevelPenaltySystem>();
			level.AddComponent<pcLevelSettings>()._LevelDefinition = ScriptableObject.CreateInstance<pcLevelDefinition>();
			// Persistent state saving is off, so level progress does not carry between tests.
			pcLevelSettings.Instance._LevelDefinition._SavePersistentState = false;
			// go is set inside the builder and is only valid once Begin has built the scene.
			go = Point("Player", inPlayerPos).gameObject;
			go.tag = "Player";
			go.AddComponent<Rigidbody>();
			go.AddComponent<Character>();
			go.AddComponent<pcPlayer_ToolManager>();
			go.AddComponent<CapsuleCollider>().center = Vector3.up;
			go.AddComponent<pcPlayer>()._PlayerDamagedVFX = Add<ParticleSystem>("HurtVFX");
			pcPlayer_Mover_ECM2 mover = go.AddComponent<pcPlayer_Mover_ECM2>();
			mover._AimCursor = Point("AimCursor");
			mover._VacuumHitbox = Add<pcVacuum_Hitbox>("Hitbox", default, Point("Vacuum"));
			// The vacuum hitbox's parent starts inactive, so the hitbox plays no part unless a
			// test enables it.
			mover._VacuumHitbox.transform.parent.gameObject.SetActive(false);
			inBuild();
		});
		return go;
	}

	static Transform Point(string inName, Vector3 inPos = default, Transform inParent = null)
	{
		Transform t = new GameObject(inName).transform;
		t.SetParent(inParent, false);
		// The position is set after parenting, so inPos is always a world position.
		t.position = inPos;
		return t;
	}

	static T Add<T>(string inName, Vector3 inPos = default, Transform inParent = null) where T : Component => Point(inName, inPos, inParent).gameObject.AddComponent<T>();
	static T Add<T>(Component inTo) where T : Component => inTo.gameObject.AddComponent<T>();

	// A walking creature (agent, walker, animated model) with the behaviour T.
	static T Critter<T>(string inName, Vector3 inPos, Transform inParent = null) where T : Component
	{
		NavMeshAgent agent = Add<NavMeshAgent>(inName, inPos, inParent);
		Add<pcCreatureWalker>(agent);
		// The Animator sits on a child "Model" object, which is why tests read it with
		// GetComponentInChildren.
		Add<Animator>("Model", inPos, agent.transform);
		return Add<T>(agent);
	}

	// A zombie with a kinematic body, health, groans and eyes 0.5 m ahead.
	static pcZombie Zombie(string inName, Vector3 inPos, Transform inParent = null)
	{
		pcZombie z = Critter<pcZombie>(inName, inPos, inParent);
		Add<CapsuleCollider>(z).center = Vector3.up;
		Add<Rigidbody>(z).isKinematic = true;
		Add<pcDamagable>(z);
		z._myVisionCone = Add<pcVisionConeDetectPlayer>("Eyes", inPos + new Vector3(0, 0, 0.5f), z.transform);
		z._myGroanAudioSource = Add<AudioSource>(z);
		z._GroanSFX = new[] { AudioClip.Create("Groan", 44100, 1, 44100, false) };
		return z;
	}

	static T Trigger<T>(string inName, Vector3 inPos) where T : Component
	{
		// The trigger box uses the default size of one unit, centred on inPos.
		T c = Add<T>(inName, inPos);
		Add<BoxCollider>(c).isTrigger = true;
		return c;
	}

	// A sprayer blob flying at inTo.
	static void Blob(Vector3 inFrom, Vector3 inTo) => Stub.Build(() =>
	{
		Rigidbody rb = Add<Rigidbody>("Blob", inFrom);
		Add<SphereCollider>(rb).isTrigger = true;
		rb.useGravity = false;
		// With no gravity, the blob flies straight at 10 units per second toward inTo.
		rb.velocity = (inTo - inFrom).normalized * 10f;
		Add<pcPlayer_Tool_Sprayer_Blob>(rb)._myPopVFX = new GameObject("Pop");
	});

	static int Penalties => pcLevelPenaltySystem.Instance._PenaltyCount;

	static pcAchivementDefinitionObject Achievement()
	{
		pcAchivementDefinitionObject a = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		// Each definition gets its own GUID as its ID, so no two achievement objects share an
		// unlock.
		a._SteamID = System.Guid.NewGuid().ToString();
		return a;
	}

	class DeathWatch : MonoBehaviour, IZombieDying
	{
		public List<pcZombie> _Dead = new List<pcZombie>();
		/// <summary>
		/// Registers in Start and records each dying zombie in order; the test expects exactly one
		/// entry.
		/// </summary>
		void Start() => pcEventSystem.Register<IZombieDying>(this);
		public void OnZombieDying(pcZombie inZombie) => _Dead.Add(inZombie);
	}

	[Fact]
	public void ZombieChasesAndHitsThePlayerAndDiesWhileAShadowMonsterFlinchesPerDamageIntervalAndBreaksApart()
	{
		pcZombie z = null, s = null;
		Rigidbody arm = null;
		pcZombie_ShadowMonster shadow = null;
		GameObject player = Level("pcGraveyard", new Vector3(0, 0, 7), () =>
		{
			z = Zombie("Zombie", Vector3.zero);
			s = Zombie("Shadow", new Vector3(30, 0, 0));
			s._FlinchWhenDamaged = false;
			arm = Add<Rigidbody>("Arm", default, s.transform);
			arm.isKinematic = true;
			shadow = Add<pcZombie_ShadowMonster>(s);
			shadow._ReceivingDamage = new CAudioSourceChild { _Clip = AudioClip.Create("Hiss", 44100, 1, 44100, false) };
			shadow._OnDeadDetachObjects = new[] { arm };
			shadow._DisappearOnDeath = true;
			shadow._myDieVFX = Add<ParticleSystem>("DieVFX", default, s.transform);
		});
		DeathWatch watch = Add<DeathWatch>(z);
		Animator anim = z.GetComponentInChildren<Animator>();
		// After 30 frames the zombie sees the player 7 m away but has not yet moved from the
		// origin.
		Stub.Step(30);
		Assert.True(z._myVisionCone.IsPlayerVisible && z.transform.position == Vector3.zero);
		Stub.Step(60);
		Assert.True(z.transform.position.z > 1f && anim.GetBool("IsRunning"));
		Stub.Step(60);
		Assert.True(anim.GetBool("AttackPlayer"));
		// The player is placed one unit in front of the zombie, inside attack reach.
		player.transform.position = z.transform.position + z.transform.forward;
		Stub.Step(50);
		Assert.True(player.GetComponent<Character>().velocity.y > 1f && player.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);
		// 30 damage makes the zombie flinch; 80 more kills it, plays the death sound and sends one
		// dying event.
		z.GetComponent<pcDamagable>().DealDamage(30f, player);
		Assert.True(anim.GetBool("GotDamaged"));
		z.GetComponent<pcDamagable>().DealDamage(80f, player);
		Assert.True(z.IsDyingOrDead && anim.GetBool("Dying") && z.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(new[] { z }, watch._Dead);

		anim = s.GetComponentInChildren<Animator>();
		pcDamagable health = s.GetComponent<pcDamagable>();
		// _FlinchWhenDamaged is off, so the shadow monster flinches only when its accumulated
		// damage crosses an interval. 10 damage only plays the hiss; at 25 total it flinches, and
		// at 35 total it does not flinch again.
		health.DealDamage(10f, null);
		Assert.True(!anim.GetBool("GotDamaged") && s.transform.Find("ReceivingDamageSFX").GetComponent<AudioSource>().isPlaying);
		health.DealDamage(15f, null);
		Assert.True(anim.GetBool("GotDamaged"));
		anim.ResetTrigger("GotDamaged");
		health.DealDamage(10f, null);
		Assert.False(anim.GetBool("GotDamaged"));
		health.DealDamage(100f, null);
		// On death, the arm is unparented and turned non-kinematic, and the monster is
		// deactivated. The die VFX must still be playing and active in the hierarchy.
		Assert.True(arm.transform.parent == null && !arm.isKinematic && !s.gameObject.activeSelf && shadow._myDieVFX.isPlaying && shadow._myDieVFX.gameObject.activeInHierarchy);
	}

	[Fact]
	public void SpawnZoneReleasesZombiesThatEscapeForAPenaltyOrDespawnAndIdlesThemAtLevelEnd()
	{
		pcZombieSpawnZone spawner = null;
		// The player starts at x = 50, far from the zombies' path, so only the escape zone can
		// cause a penalty.
		Level("pcGraveyard", new Vector3(50, 0, 0), () =>
		{
			spawner = Add<pcZombieSpawnZone>("Spawner");
			spawner._ZombieHolder = Point("Horde");
			for (int i = 0; i < 3; i++) Zombie("Zombie" + i, Vector3.zero, spawner._ZombieHolder);
			spawner._SpawnPoints = new[] { Point("Grave", new Vector3(0, 0, -6)) };
			spawner._ExitDestinationPointsHolder = Point("Exits");
			Point("Gate", new Vector3(0, 0, 2), spawner._ExitDestinationPointsHolder);
			Trigger<pcZombieEscapeZone>("Escape", new Vector3(0, 0.5f, 2))._RunToPoint = Point("Away", new Vector3(0, 0, 10));
			Trigger<pcZombieDespawnZone>("Despawn", new Vector3(0, 0.5f, 10));
		});
		GameObject first = spawner._ZombieHolder.GetChild(0).gameObject;
		// Just before 15 seconds' worth of frames, no zombie has been released.
		Stub.Step(60 * 15 - 10);
		Assert.All(spawner._Zombies, z => Assert.False(z.gameObject.activeSelf));
		Stub.Step(20);
		// The first zombie appears at the grave (z = -6) and heads for the gate at z = 2.
		Assert.True(first.activeSelf && first.transform.position.z < -5.5f);
		Stub.Step(60 * 3);
		// Reaching the escape trigger at z = 2 costs one penalty and sends the zombie on to z =
		// 10.
		Assert.Equal(1, Penalties);
		bool despawned = false;
		// The despawn check is done every frame, because the zombie may be released again later.
		for (int f = 0; f < 60 * 2; f++) { Stub.Step(); despawned |= !first.activeSelf; }
		Assert.True(despawned);
		// Waits up to 20 seconds for some zombie to be out, so that level end has an active zombie
		// to idle.
		for (int f = 0; f < 60 * 20 && !System.Array.Exists(spawner._Zombies, z => z.gameObject.activeSelf); f++) Stub.Step();
		pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(true);
		Stub.Step(2);
		// At level end, every active zombie's agent destination is set to the zero vector.
		Assert.All(spawner._Zombies, z => Assert.True(!z.gameObject.activeSelf || z.GetComponent<NavMeshAgent>().destination == Vector3.zero));
	}

	[Fact]
	public void DirtySheepFleesThePlayerUntilCleanedWhileAFearlessCowJustWanders()
	{
		pcDirtySheep sheep = null;
		pcMoppyCow cow = null;
		GameObject player = Level("pcFarm", new Vector3(0, 0, -20), () =>
		{
			sheep = Critter<pcDirtySheep>("Sheep", Vector3.zero);
			// A wander range of 0 keeps the sheep in place, so any movement comes from fleeing.
			sheep._WanderRange = 0f;
			sheep._ScaredBarkVFX = Add<ParticleSystem>("Baa");
			Add<pcSprayable>(sheep);
			cow = Critter<pcMoppyCow>("Cow", new Vector3(10, 0, 0));
			cow._CanFear = true;
		});
		Stub.Step(30);
		Assert.False(sheep.IsScared);
		// The player is held 3 m behind the sheep each frame, so it flees in +z.
		for (int f = 0; f < 40; f++) { player.transform.position = sheep.transform.position - new Vector3(0, 0, 3); Stub.Step(); }
		Assert.True(sheep.IsScared && sheep._ScaredBarkVFX.isPlaying && sheep.transform.position.z > 1f && sheep.GetComponentInChildren<Animator>().GetBool("Running"));
		player.transform.position = new Vector3(10, 0, -2);
		// After an instant clean, the sheep calms down even though the player is now 2 m from the
		// cow.
		sheep.GetComponent<pcSprayable>().InstantCleanQuietly();
		Stub.Step(30);
		Assert.True(!sheep.IsScared && !cow.IsScared && cow.GetComponent<NavMeshAgent>().hasPath);
	}

	[Fact]
	public void FrogHopsOnItsIntervalHeadsBackFromAfarAndBarksOnlyWhileGrimy()
	{
		pcFrogGrime frog = null;
		GameObject grime = null;
		Level("pcPond", new Vector3(0, 0, -30), () =>
		{
			Add<BoxCollider>("Ground", new Vector3(0, -0.5f, 0)).size = new Vector3(100, 1, 100);
			frog = Add<pcFrogGrime>("Frog", new Vector3(0, 0.5f, 0));
			frog._HopInterval = 1f;
			frog._WanderRange = 5f;
			frog._BarkVFX = Add<ParticleSystem>("Ribbit", default, frog.transform);
			Add<SphereCollider>(frog).radius = 0.5f;
			Add<Rigidbody>(frog);
			grime = Add<pcGrime>("Grime", default, frog.transform).gameObject;
		});
		Rigidbody body = frog.GetComponent<Rigidbody>();
		int hops = 0;
		bool rising = false;
		// A hop is counted on each frame where upward speed first passes 1, rising edges only.
		// Hops come at 1-second intervals, so 5 seconds give 4 to 6.
		for (int f = 0; f < 60 * 5; f++) { Stub.Step(); if (body.velocity.y > 1f && !rising) hops++; rising = body.velocity.y > 1f; }
		Assert.InRange(hops, 4, 6);
		// The bark effect runs while the frog's grime child is active.
		Assert.True(frog._BarkVFX.isEmitting);

		// x = 20 is outside the 5 m wander range; the next hop must face -x, back toward the
		// origin, and without grime it no longer barks.
		frog.transform.position = new Vector3(20, 0.5f, 0);
		grime.SetActive(false);
		frog._BarkVFX.Stop();
		for (int f = 0; f < 60 * 2 && body.velocity.y <= 1f; f++) Stub.Step();
		Assert.True(Vector3.Dot(frog.transform.forward, Vector3.left) > 0.99f);
		Assert.False(frog._BarkVFX.isEmitting);
	}

	[Fact]
	public void SprayedCatFreaksOutOnceHopsAwayAndComesBack()
	{
		pcCatHazard cat = null;
		pcAchivementDefinitionObject achievement = Achievement();
		Level("pcApartment", new Vector3(0, 0, -10), () =>
		{
			cat = Add<pcCatHazard>("CatHazard");
			cat._JumpPointsHolder = Point("Points");
			Point("P1", default, cat._JumpPointsHolder);
			Point("P2", new Vector3(2, 0, 0), cat._JumpPointsHolder);
			Point("P3", new Vector3(2, 0, 2), cat._JumpPointsHolder);
			cat._FreakOutJumpAwayPoint = Add<MeshRenderer>("Away", new Vector3(-5, 0, 0)).transform;
			cat._CatAnimator = Add<Animator>("Cat");
			cat._Cat = cat._CatAnimator.transform;
			Add<BoxCollider>(cat._Cat);
			Add<Rigidbody>(cat._Cat).isKinematic = true;
			pcCat_Behavior behavior = Add<pcCat_Behavior>(cat._Cat);
			behavior._CatHazard = cat;
			behavior._OnSprayedAchievement = achievement;
			cat._JumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		});
		// The cat hops through the jump points in order: P2 after 250 frames, in the Jump state.
		Stub.Step(250);
		Assert.True(cat._Cat.position == new Vector3(2, 0, 0) && cat._CatAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jump"));
		Stub.Step(120);
		Assert.True(cat._Cat.position == new Vector3(2, 0, 2));
		// The blob is fired from 2 m in front of the cat at its body height.
		Blob(cat._Cat.position + new Vector3(0, 0.5f, -2), cat._Cat.position + new Vector3(0, 0.5f, 0));
		Stub.Step(20);
		Assert.True(cat.IsFreakedOut && Penalties == 1 && achievement.IsUnlocked());
		// A second hit during the freak-out adds no further penalty.
		cat._Cat.GetComponent<pcCat_Behavior>().OnHitByCleaningBlob();
		Assert.Equal(1, Penalties);
		Stub.Step(60 * 5);
		// It waits at the freak-out point, (-5, 0, 0), and after 7 seconds more it stops freaking
		// out.
		Assert.True(cat._Cat.position == new Vector3(-5, 0, 0));
		Stub.Step(60 * 7);
		Assert.False(cat.IsFreakedOut);
		bool home = false;
		// The return to P1 at the origin is checked on any frame in the next 2 seconds.
		for (int f = 0; f < 60 * 2; f++) { Stub.Step(); home |= cat._Cat.position == Vector3.zero; }
		Assert.True(home);
	}

	[Fact]
	public void LivingCarFleesWhenItSpotsThePlayerAndTurnsToDebrisWhenVacuumed()
	{
		pcLivingCar car = null;
		Level("pcCity", new Vector3(0, 0, 6), () =>
		{
			car = Critter<pcLivingCar>("Car", Vector3.zero);
			Add<BoxCollider>(car).isTrigger = true;
			Add<Rigidbody>(car).isKinematic = true;
			car._CarMesh = Point("Mesh", default, car.transform);
			for (int i = 0; i < 3; i++) Add<MeshRenderer>("Variant" + i, default, car._CarMesh);
			car._TrashRB = Add<Rigidbody>("Debris", default, car.transform);
			car._TrashRB.gameObject.SetActive(false);
			car._myVisionCone = Add<pcVisionConeDetectPlayer>("Eyes", default, car.transform);
			car._ExclamationParticleSystem = Add<ParticleSystem>("!", Vector3.up, car.transform);
			car._ExclamationPointHolder = car._ExclamationParticleSystem.transform;
			ParticleSystem.MainModule main = car._ExclamationParticleSystem.main;
			main.playOnAwake = false;
		});
		// Only one of the three mesh variants is kept.
		Assert.Single(car.GetComponentsInChildren<MeshRenderer>());
		Stub.Step(50);
		Assert.False(car._ExclamationParticleSystem.isPlaying);
		// By frame 85, the car has seen the player at z = 6 and flees toward -z, running with its
		// exclamation shown.
		Stub.Step(35);
		Assert.True(car._ExclamationParticleSystem.isPlaying && car.transform.position.z < -0.3f && car.GetComponent<pcCreatureWalker>().IsRunning);
		Stub.Build(() =>
		{
			Rigidbody nozzle = Add<Rigidbody>("SuctionZone", car.transform.position);
			nozzle.isKinematic = true;
			// The suction zone sits on layer 11 at the car's position; its component is disabled,
			// so the overlap itself is what the car reacts to.
			nozzle.gameObject.layer = 11;
			Add<SphereCollider>(nozzle).isTrigger = true;
			Add<pcVacuum_SuctionZone>(nozzle).enabled = false;
		});
		Stub.Step(2);
		Rigidbody debris = car._TrashRB;
		// Being vacuumed hides the car and frees the debris body from it; the car mesh moves under
		// the debris.
		Assert.True(!car.gameObject.activeSelf && debris.gameObject.activeInHierarchy && debris.transform.parent == null && car._CarMesh.parent == debris.transform);
		// The debris is launched forward in +z and upward.
		Assert.True(debris.velocity.z > 0.5f && debris.velocity.y > 1f);
	}

	[Fact]
	public void GhostPatrolsAndPunishesOnlyOneTouchPerCooldownUntilTheLevelEnds()
	{
		pcLibrary_GhostBehavior ghost = null;
		Light lamp = null;
		GameObject player = Level("pcLibrary", new Vector3(0, 0, -10), () =>
		{
			ghost = Add<pcLibrary_GhostBehavior>("Ghost");
			Add<SphereCollider>(ghost).isTrigger = true;
			ghost._WayPointHolder = Point("Route");
			// The waypoints are (0, 0, 0), (4, 0, 0) and (0, 0, 4).
			for (int i = 0; i < 3; i++) Point("W" + i, new Vector3(i == 1 ? 4 : 0, 0, i == 2 ? 4 : 0), ghost._WayPointHolder);
			ghost._LightContainer = Point("Lights");
			lamp = Add<Light>("Lamp", default, ghost._LightContainer);
			ghost._ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
			ghost._ScareVFX = Add<ParticleSystem>("Scare");
		});
		// The player is moved away for 5 frames before each touch, so every touch counts as a new
		// overlap.
		void Touch(int inFrames) { player.transform.position = new Vector3(0, 0, -10); Stub.Step(5); player.transform.position = ghost.transform.position; Stub.Step(inFrames); }
		Stub.Step(60);
		// After 60 frames, the ghost is partway along the first leg, at x = 2.5.
		Assert.True(ghost.transform.position == new Vector3(2.5f, 0, 0));
		Touch(2);
		// A touch costs one penalty, knocks the player upward and switches the lamp off.
		Assert.True(Penalties == 1 && player.GetComponent<Character>().velocity.y > 1f && !lamp.enabled);
		Stub.Step(60);
		Assert.True(ghost.transform.localScale.x > 1.2f);
		Touch(60);
		// A second touch within the cooldown adds no penalty; the lamp is back on and the ghost
		// has turned back along its route.
		Assert.True(Penalties == 1 && lamp.enabled && ghost.transform.position.x < 2.4f);
		// Once the level-ending event is sent, touches no longer cause penalties.
		pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding());
		Stub.Step(60 * 4);
		Touch(5);
		Assert.Equal(1, Penalties);
	}

	[Fact]
	public void PetSpawnsInNewGamePlusHopsToThePlayerEatsTrashGrowsUnlocksFeedingAndFollowsSuctionAndSpray()
	{
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		// The config file enables the pet and is written before Level boots, so the spawner reads
		// it.
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "config.cfg"), "[GAME]\nEnablePet=true\n");
		pcAchivementDefinitionObject fed = Achievement();
		pcPlayerPet prefab = Add<pcPlayerPet>(Stub.Prefab("Pet").transform);
		Add<SphereCollider>(prefab).center = new Vector3(0, 0.5f, 0);
		Add<Rigidbody>(prefab).drag = 1f;
		(prefab._myMesh = Stub.Prefab("Mesh")).transform.SetParent(prefab.transform, false);
		(prefab._SpaceHelmet = Stub.Prefab("Helmet")).transform.SetParent(prefab.transform, false);
		// With one eat per size step, growth rises by one per meal: two meals give 3×.
		prefab._EatsNeededToDoubleSize = 1;
		Add<pcPlayerPet_Suckable>(prefab)._SprayerKnockbackForceMode = ForceMode.VelocityChange;
		Add<pcPlayerPet_Achievements>(prefab)._FeedAchievement = fed;
		GameObject player = Level("pcMoonBase", new Vector3(0, 0, 5), () =>
		{
			GameObject.FindWithTag("Player").transform.forward = Vector3.back;
			Add<BoxCollider>("Ground").size = new Vector3(100, 0.2f, 100);
			// _HasBeatenGame marks a New Game Plus save, which the spawner requires.
			Add<pcPersistentData>("Save")._HasBeatenGame = true;
			Add<pcLevelPetSpawner>("PetSpawner")._PetPrefab = prefab.gameObject;
			for (int i = 0; i < 2; i++)
			{
				BoxCollider trash = Add<BoxCollider>("Trash" + i, new Vector3(0, 0.5f, 2.5f - i));
				trash.size = new Vector3(3, 1, 0.2f);
				trash.tag = "Trash";
				Add<PC.CleaningUp.pcTrash>(trash);
			}
		});
		Stub.Step();
		pcPlayerPet pet = GameObject.Find("Pet(Clone)").GetComponent<pcPlayerPet>();
		// The pet spawns 1 m in front of the player, who faces -z from z = 5, and 2.5 m up. It
		// wears its helmet in the moon base.
		Assert.True(pet.transform.position == new Vector3(0, 2.5f, 4) && pet._SpaceHelmet.activeSelf);
		// Moving the player to the origin makes the pet hop back past both trash pieces, eating
		// them.
		player.transform.position = Vector3.zero;
		Stub.Step(60 * 5);
		Assert.True(pet.TrashEaten == 2 && pet.CurrentGrowthMul == 3f && pet.transform.localScale == Vector3.one * 3f && pet.transform.position.z < 3f);
		// After the feed achievement unlocks, its component disables itself.
		Assert.True(fed.IsUnlocked() && !pet.GetComponent<pcPlayerPet_Achievements>().enabled);

		// _ShouldMove off stops the pet's own hopping, so only suction and spray change its
		// velocity.
		pet._ShouldMove = false;
		Rigidbody rb = pet.GetComponent<Rigidbody>();
		rb.velocity = Vector3.zero;
		// Suction pulls the pet toward -z, where the player stands.
		for (int f = 0; f < 30; f++) { pet.GetComponent<pcPlayerPet_Suckable>().ApplySuck(); Stub.Step(); }
		Assert.True(rb.velocity.z < -0.05f);
		rb.velocity = Vector3.zero;
		// The blob comes from the -z side, so the spray pushes the pet toward +z.
		Blob(pet.transform.position + new Vector3(0, 0.5f, -1.5f), pet.transform.position + new Vector3(0, 0.5f, 0));
		Stub.Step(10);
		Assert.True(rb.velocity.z > 0.5f);
		// When the player is far away, the pet jumps to 2.5 m above the player within two frames.
		player.transform.position = new Vector3(40, 0, 0);
		Stub.Step(2);
		Assert.True(Vector3.Distance(pet.transform.position, new Vector3(40, 2.5f, 0)) < 0.5f);
	}
}
