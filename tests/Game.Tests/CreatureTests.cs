using System.Collections.Generic;
using ECM2;
using PC;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class CreatureTests : EngineTest
{
	/// <summary>Engine object, event system, level logic with penalties, and the player on the ECM2 mover.</summary>
	static GameObject Level(Vector3 inPlayerPos)
	{
		Scenes.BuildEngineObject();
		new GameObject("EventSystem").AddComponent<pcEventSystem>();
		new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		GameObject level = new GameObject("Level");
		level.AddComponent<pcLevelLogic_CU>();
		level.AddComponent<pcLevelPenaltySystem>()._PenaltySFX = new CAudioClipList();
		pcLevelDefinition def = ScriptableObject.CreateInstance<pcLevelDefinition>();
		def._SavePersistentState = false;
		level.AddComponent<pcLevelSettings>()._LevelDefinition = def;
		GameObject go = new GameObject("Player") { tag = "Player" };
		go.transform.position = inPlayerPos;
		go.AddComponent<Rigidbody>();
		CapsuleCollider col = go.AddComponent<CapsuleCollider>();
		col.height = 2f; col.center = Vector3.up;
		pcPlayer player = go.AddComponent<pcPlayer>();
		player._PlayerDamagedSFX = new CAudioClipList();
		player._PlayerDamagedVFX = new GameObject("HurtVFX").AddComponent<ParticleSystem>();
		go.AddComponent<pcPlayer_ToolManager>();
		go.AddComponent<Character>();
		pcPlayer_Mover_ECM2 mover = go.AddComponent<pcPlayer_Mover_ECM2>();
		mover._AimCursor = new GameObject("AimCursor").transform;
		mover._VacuumHitbox = new GameObject("Hitbox").AddComponent<pcVacuum_Hitbox>();
		mover._VacuumHitbox.transform.SetParent(new GameObject("Vacuum").transform);
		mover._VacuumHitbox.transform.parent.gameObject.SetActive(false);
		mover._VacuumHitbox._TransformToFollow = go.transform;
		return go;
	}

	static pcZombie Zombie(string inName, Vector3 inPos, Transform inParent = null)
	{
		GameObject go = new GameObject(inName);
		go.transform.SetParent(inParent, false);
		go.transform.position = inPos;
		go.AddComponent<CapsuleCollider>().center = Vector3.up;
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<pcCreatureWalker>();
		go.AddComponent<pcDamagable>()._Health = 100f;
		new GameObject("Model").AddComponent<Animator>().transform.SetParent(go.transform, false);
		pcZombie zombie = go.AddComponent<pcZombie>();
		zombie._myVisionCone = new GameObject("Eyes").AddComponent<pcVisionConeDetectPlayer>();
		zombie._myVisionCone.transform.SetParent(go.transform, false);
		zombie._myVisionCone.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		zombie._myGroanAudioSource = go.AddComponent<AudioSource>();
		zombie._GroanSFX = new[] { AudioClip.Create("Groan", 44100, 1, 44100, false) };
		return zombie;
	}

	class DeathWatch : MonoBehaviour, IZombieDying
	{
		public List<pcZombie> _Dead = new List<pcZombie>();
		void Start() => pcEventSystem.Register<IZombieDying>(this);
		public void OnZombieDying(pcZombie inZombie) => _Dead.Add(inZombie);
	}

	[Fact]
	public void ZombieSpotsChasesAndHitsThePlayerThenFlinchesAndDies()
	{
		GameObject player = null;
		pcZombie zombie = null;
		DeathWatch watch = null;
		Begin("pcGraveyard", () =>
		{
			player = Level(new Vector3(0, 0, 7));
			zombie = Zombie("Zombie", Vector3.zero);
			watch = new GameObject("Watch").AddComponent<DeathWatch>();
		});
		Animator anim = zombie.GetComponentInChildren<Animator>();
		Stub.Step(30);
		Assert.True(zombie._myVisionCone.IsPlayerVisible);
		Assert.Equal(Vector3.zero, zombie.transform.position);
		Stub.Step(60);
		Assert.True(zombie.transform.position.z > 1f);
		Assert.True(anim.GetBool("IsRunning"));
		Stub.Step(60);
		Assert.True(anim.GetBool("AttackPlayer"));
		Vector3 stop = zombie.transform.position;
		player.transform.position = zombie.transform.position + zombie.transform.forward;
		Stub.Step(50);
		Assert.True(player.GetComponent<Character>().velocity.y > 1f);
		Assert.True(player.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);

		pcDamagable health = zombie.GetComponent<pcDamagable>();
		health.DealDamage(30f, player);
		Assert.True(anim.GetBool("GotDamaged"));
		health.DealDamage(80f, player);
		Assert.True(zombie.IsDyingOrDead);
		Assert.True(anim.GetBool("Dying"));
		Assert.Equal(new[] { zombie }, watch._Dead);
		Assert.True(zombie.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ShadowMonsterFlinchesOncePerDamageIntervalAndBreaksApartOnDeath()
	{
		pcZombie zombie = null;
		Rigidbody arm = null;
		Begin("pcGraveyard", () =>
		{
			Level(new Vector3(0, 0, 30));
			zombie = Zombie("Shadow", Vector3.zero);
			zombie._FlinchWhenDamaged = false;
			arm = new GameObject("Arm").AddComponent<Rigidbody>();
			arm.isKinematic = true;
			arm.transform.SetParent(zombie.transform, false);
			pcZombie_ShadowMonster shadow = zombie.gameObject.AddComponent<pcZombie_ShadowMonster>();
			shadow._ReceivingDamage = new CAudioSourceChild { _Clip = AudioClip.Create("Hiss", 44100, 1, 44100, false) };
			shadow._OnDeadDetachObjects = new[] { arm };
			shadow._DisappearOnDeath = true;
			shadow._myDieVFX = new GameObject("DieVFX").AddComponent<ParticleSystem>();
			shadow._myDieVFX.transform.SetParent(zombie.transform, false);
		});
		Stub.Step(2);
		Animator anim = zombie.GetComponentInChildren<Animator>();
		pcDamagable health = zombie.GetComponent<pcDamagable>();
		health.DealDamage(10f, null);
		Assert.False(anim.GetBool("GotDamaged"));
		Assert.True(zombie.transform.Find("ReceivingDamageSFX").GetComponent<AudioSource>().isPlaying);
		health.DealDamage(15f, null);
		Assert.True(anim.GetBool("GotDamaged"));
		anim.ResetTrigger("GotDamaged");
		health.DealDamage(10f, null);
		Assert.False(anim.GetBool("GotDamaged"));

		health.DealDamage(100f, null);
		Assert.Null(arm.transform.parent);
		Assert.False(arm.isKinematic);
		Assert.False(zombie.gameObject.activeSelf);
		ParticleSystem die = zombie.GetComponent<pcZombie_ShadowMonster>()._myDieVFX;
		Assert.True(die.isPlaying && die.gameObject.activeInHierarchy);
	}

	static Transform Point(string inName, Vector3 inPos, Transform inParent = null)
	{
		Transform t = new GameObject(inName).transform;
		t.SetParent(inParent, false);
		t.position = inPos;
		return t;
	}

	static T Zone<T>(Vector3 inPos) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = inPos;
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go.AddComponent<T>();
	}

	[Fact]
	public void SpawnZoneReleasesZombiesThatEscapeForAPenaltyOrDespawnAndIdlesThemAtLevelEnd()
	{
		pcZombieSpawnZone spawner = null;
		Begin("pcGraveyard", () =>
		{
			Level(new Vector3(50, 0, 0));
			spawner = new GameObject("Spawner").AddComponent<pcZombieSpawnZone>();
			spawner._ZombieHolder = Point("Horde", Vector3.zero);
			for (int i = 0; i < 3; i++) Zombie("Zombie" + i, Vector3.zero, spawner._ZombieHolder);
			spawner._SpawnPoints = new[] { Point("Grave", new Vector3(0, 0, -6)) };
			spawner._ExitDestinationPointsHolder = Point("Exits", Vector3.zero);
			Point("Gate", new Vector3(0, 0, 2), spawner._ExitDestinationPointsHolder);
			spawner._SpawnSFX = new CAudioClipList();
			pcZombieEscapeZone escape = Zone<pcZombieEscapeZone>(new Vector3(0, 0.5f, 2));
			escape._EscapeSFX = new CAudioClipList();
			escape._RunToPoint = Point("Away", new Vector3(0, 0, 10));
			Zone<pcZombieDespawnZone>(new Vector3(0, 0.5f, 10))._DespawnSFX = new CAudioClipList();
		});
		pcZombie first = spawner._ZombieHolder.GetChild(0).GetComponent<pcZombie>();
		Stub.Step(60 * 15 - 10);
		Assert.All(spawner._Zombies, z => Assert.False(z.gameObject.activeSelf));
		Stub.Step(20);
		Assert.True(first.gameObject.activeSelf);
		Assert.True(first.transform.position.z < -5.5f);
		Stub.Step(60 * 3);
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		bool despawned = false;
		for (int f = 0; f < 60 * 2; f++) { Stub.Step(); despawned |= !first.gameObject.activeSelf; }
		Assert.True(despawned);

		for (int f = 0; f < 60 * 20 && !System.Array.Exists(spawner._Zombies, z => z.gameObject.activeSelf); f++) Stub.Step();
		pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(true);
		Stub.Step(2);
		Assert.Contains(spawner._Zombies, z => z.gameObject.activeSelf);
		Assert.All(spawner._Zombies, z => Assert.True(!z.gameObject.activeSelf || z.GetComponent<NavMeshAgent>().destination == Vector3.zero));
	}

	static T Critter<T>(string inName, Vector3 inPos) where T : Component
	{
		GameObject go = new GameObject(inName);
		go.transform.position = inPos;
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<pcCreatureWalker>();
		new GameObject("Model").AddComponent<Animator>().transform.SetParent(go.transform, false);
		return go.AddComponent<T>();
	}

	[Fact]
	public void DirtySheepFleesThePlayerUntilCleanedWhileAFearlessCowJustWanders()
	{
		GameObject player = null;
		pcDirtySheep sheep = null;
		pcMoppyCow cow = null;
		Begin("pcFarm", () =>
		{
			player = Level(new Vector3(0, 0, -20));
			sheep = Critter<pcDirtySheep>("Sheep", Vector3.zero);
			sheep._WanderRange = 0f;
			sheep._RegularBark = new CAudioClipList();
			sheep._ScaredBark = new CAudioClipList();
			sheep._ScaredBarkVFX = new GameObject("Baa").AddComponent<ParticleSystem>();
			sheep.gameObject.AddComponent<pcSprayable>();
			cow = Critter<pcMoppyCow>("Cow", new Vector3(10, 0, 0));
			cow._CanFear = true;
		});
		Stub.Step(30);
		Assert.False(sheep.IsScared);
		for (int f = 0; f < 40; f++)
		{
			player.transform.position = sheep.transform.position - new Vector3(0, 0, 3);
			Stub.Step();
		}
		Assert.True(sheep.IsScared);
		Assert.True(sheep._ScaredBarkVFX.isPlaying);
		Assert.True(sheep.GetComponentInChildren<Animator>().GetBool("Running"));
		Assert.True(sheep.transform.position.z > 1f);

		player.transform.position = new Vector3(10, 0, -2);
		sheep.GetComponent<pcSprayable>().InstantCleanQuietly();
		Stub.Step(30);
		Assert.False(sheep.IsScared);
		Assert.False(cow.IsScared);
		Assert.True(cow.GetComponent<NavMeshAgent>().hasPath);
	}

	[Fact]
	public void FrogHopsAroundItsSpawnAndOnlyBarksWhileGrimy()
	{
		pcFrogGrime frog = null;
		GameObject grime = null;
		Begin("pcSwamp", () =>
		{
			Level(new Vector3(0, 0, -20));
			GameObject ground = new GameObject("Ground");
			ground.transform.position = new Vector3(0, -0.5f, 0);
			ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
			new GameObject("GrimeSystem").AddComponent<pcGrimeSystem>();
			frog = new GameObject("Frog").AddComponent<pcFrogGrime>();
			frog.transform.position = new Vector3(3, 0.2f, 0);
			frog.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
			frog.gameObject.AddComponent<Rigidbody>().drag = 1f;
			frog._HopInterval = 1f;
			frog._WanderRange = 1f;
			frog._BarkVFX = new GameObject("Ribbit").AddComponent<ParticleSystem>();
			grime = new GameObject("Grime");
			grime.transform.SetParent(frog.transform, false);
			grime.AddComponent<pcGrime>();
		});
		Stub.Step(2);
		int hops = 0;
		for (int f = 0; f < 60 * 5; f++)
		{
			float vy = frog.GetComponent<Rigidbody>().velocity.y;
			Stub.Step();
			if (frog.GetComponent<Rigidbody>().velocity.y > 1.2f && vy <= 1.2f) hops++;
		}
		Assert.InRange(hops, 4, 6);
		Assert.True(frog._BarkVFX.isPlaying);
		Assert.True(new Vector2(frog.transform.position.x - 3f, frog.transform.position.z).magnitude < 2.5f);

		grime.SetActive(false);
		frog._BarkVFX.Stop();
		Stub.Step(60 * 2);
		Assert.False(frog._BarkVFX.isEmitting);
	}

	/// <summary>A sprayer blob (trigger body) flying at the target.</summary>
	static void Blob(Vector3 inFrom, Vector3 inTo)
	{
		Stub.Build(() =>
		{
			GameObject go = new GameObject("Blob");
			go.transform.position = inFrom;
			go.AddComponent<SphereCollider>().isTrigger = true;
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.velocity = (inTo - inFrom).normalized * 10f;
			pcPlayer_Tool_Sprayer_Blob blob = go.AddComponent<pcPlayer_Tool_Sprayer_Blob>();
			blob._myPopVFX = new GameObject("Pop");
			blob._PopSFX = new CAudioClipList();
		});
	}

	[Fact]
	public void SprayedCatFreaksOutOnceHopsAwayAndComesBack()
	{
		pcCatHazard cat = null;
		pcAchivementDefinitionObject achievement = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		achievement._SteamID = System.Guid.NewGuid().ToString();
		Begin("pcApartment", () =>
		{
			Level(new Vector3(0, 0, -10));
			cat = new GameObject("CatHazard").AddComponent<pcCatHazard>();
			cat._JumpPointsHolder = Point("Points", Vector3.zero);
			Point("P1", Vector3.zero, cat._JumpPointsHolder);
			Point("P2", new Vector3(2, 0, 0), cat._JumpPointsHolder);
			Point("P3", new Vector3(2, 0, 2), cat._JumpPointsHolder);
			cat._FreakOutJumpAwayPoint = Point("Away", new Vector3(-5, 0, 0));
			cat._FreakOutJumpAwayPoint.gameObject.AddComponent<MeshRenderer>();
			cat._Cat = new GameObject("Cat").transform;
			cat._Cat.gameObject.AddComponent<BoxCollider>();
			cat._Cat.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			pcCat_Behavior behavior = cat._Cat.gameObject.AddComponent<pcCat_Behavior>();
			behavior._CatHazard = cat;
			behavior._OnSprayedAchievement = achievement;
			cat._CatAnimator = cat._Cat.gameObject.AddComponent<Animator>();
			cat._JumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			cat._CatScreamSFX = new CAudioClipList(); cat._CatNormalSFX = new CAudioClipList();
			cat._CatJumpSFX = new CAudioClipList(); cat._FreakOutMeows = new CAudioClipList();
		});
		List<Vector3> landings = new List<Vector3>();
		for (int f = 0; f < 60 * 8; f++)
		{
			Stub.Step();
			Vector3 p = cat._Cat.position;
			if (landings.Count == 0 || Vector3.Distance(landings[landings.Count - 1], p) > 0.5f && (p == new Vector3(2, 0, 0) || p == new Vector3(2, 0, 2) || p == Vector3.zero)) landings.Add(p);
		}
		Assert.True(landings.Count >= 3 && landings[1] == new Vector3(2, 0, 0) && landings[2] == new Vector3(2, 0, 2));
		Assert.True(cat._CatAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jump"));

		Blob(cat._Cat.position + new Vector3(0, 0.5f, -2), cat._Cat.position + new Vector3(0, 0.5f, 0));
		Stub.Step(20);
		Assert.True(cat.IsFreakedOut);
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		Assert.True(achievement.IsUnlocked());
		cat._Cat.GetComponent<pcCat_Behavior>().OnHitByCleaningBlob();
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		Stub.Step(60 * 5);
		Assert.True(cat._Cat.position == new Vector3(-5, 0, 0));
		Stub.Step(60 * 7);
		Assert.False(cat.IsFreakedOut);
		bool home = false;
		for (int f = 0; f < 60 * 2; f++) { Stub.Step(); home |= cat._Cat.position == Vector3.zero; }
		Assert.True(home);
	}

	[Fact]
	public void LivingCarFleesWhenItSpotsThePlayerAndTurnsToDebrisWhenVacuumed()
	{
		pcLivingCar car = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, 6));
			car = Critter<pcLivingCar>("Car", Vector3.zero);
			car.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			car._CarMesh = Point("Mesh", Vector3.zero, car.transform);
			for (int i = 0; i < 3; i++) new GameObject("Variant" + i).AddComponent<MeshRenderer>().transform.SetParent(car._CarMesh, false);
			car._TrashRB = new GameObject("Debris").AddComponent<Rigidbody>();
			car._TrashRB.transform.SetParent(car.transform, false);
			car._TrashRB.gameObject.SetActive(false);
			car._myVisionCone = new GameObject("Eyes").AddComponent<pcVisionConeDetectPlayer>();
			car._myVisionCone.transform.SetParent(car.transform, false);
			car._ExclamationPointHolder = Point("!", Vector3.up, car.transform);
			car._ExclamationParticleSystem = car._ExclamationPointHolder.gameObject.AddComponent<ParticleSystem>();
			ParticleSystem.MainModule main = car._ExclamationParticleSystem.main;
			main.playOnAwake = false;
			car._CrashSFX = new CAudioClipList();
			car._ScreamSFX = new CAudioClipList();
		});
		Assert.Single(car.GetComponentsInChildren<MeshRenderer>());
		Stub.Step(50);
		Assert.False(car._ExclamationParticleSystem.isPlaying);
		Stub.Step(35);
		Assert.True(car._ExclamationParticleSystem.isPlaying);
		Assert.True(car.transform.position.z < -0.3f);
		Assert.True(car.GetComponent<pcCreatureWalker>().IsRunning);

		Stub.Build(() =>
		{
			GameObject nozzle = new GameObject("SuctionZone") { layer = 11 };
			nozzle.transform.position = car.transform.position;
			nozzle.AddComponent<SphereCollider>().isTrigger = true;
			nozzle.AddComponent<Rigidbody>().isKinematic = true;
			nozzle.AddComponent<pcVacuum_SuctionZone>().enabled = false;
		});
		Stub.Step(2);
		Assert.False(car.gameObject.activeSelf);
		Assert.True(car._TrashRB.gameObject.activeInHierarchy);
		Assert.Null(car._TrashRB.transform.parent);
		Assert.Same(car._TrashRB.transform, car._CarMesh.parent);
		Assert.True(car._TrashRB.velocity.z > 0.5f && car._TrashRB.velocity.y > 1f);
	}

	[Fact]
	public void GhostPatrolsAndPunishesOnlyOneTouchPerCooldownUntilTheLevelEnds()
	{
		GameObject player = null;
		pcLibrary_GhostBehavior ghost = null;
		Light lamp = null;
		Begin("pcLibrary", () =>
		{
			player = Level(new Vector3(0, 0, -10));
			ghost = new GameObject("Ghost").AddComponent<pcLibrary_GhostBehavior>();
			ghost.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			ghost._WayPointHolder = Point("Route", Vector3.zero);
			for (int i = 0; i < 3; i++) Point("W" + i, new Vector3(i == 1 ? 4 : 0, 0, i == 2 ? 4 : 0), ghost._WayPointHolder);
			ghost._LightContainer = Point("Lights", Vector3.zero);
			lamp = new GameObject("Lamp").AddComponent<Light>();
			lamp.transform.SetParent(ghost._LightContainer, false);
			ghost._ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);
			ghost._LightningSFX = new CAudioClipList(); ghost._MonsterSFX = new CAudioClipList(); ghost._ScreamSFX = new CAudioClipList();
			ghost._ScareVFX = new GameObject("Scare").AddComponent<ParticleSystem>();
		});
		Stub.Step(60);
		Assert.Equal(new Vector3(2.5f, 0, 0), ghost.transform.position);
		player.transform.position = ghost.transform.position;
		Stub.Step(2);
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		Assert.True(player.GetComponent<Character>().velocity.y > 1f);
		Assert.False(lamp.enabled);
		Stub.Step(60);
		Assert.True(ghost.transform.localScale.x > 1.2f);

		player.transform.position = new Vector3(0, 0, -10);
		Stub.Step(5);
		player.transform.position = ghost.transform.position;
		Stub.Step(60);
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
		Assert.True(lamp.enabled);
		Assert.True(ghost.transform.position.x < 2.4f);
		pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding());
		player.transform.position = new Vector3(0, 0, -10);
		Stub.Step(60 * 4);
		player.transform.position = ghost.transform.position;
		Stub.Step(5);
		Assert.Equal(1, pcLevelPenaltySystem.Instance._PenaltyCount);
	}

	[Fact]
	public void PetSpawnsBesideThePlayerOnlyInNewGamePlusWithThePetSettingOnAndTheLevelAllowingIt()
	{
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "config.cfg"), "[GAME]\nEnablePet=true\n");
		GameObject pet = Stub.Prefab("Pet");
		foreach (bool allow in new[] { false, true })
		{
			Begin("pcPark", () =>
			{
				Level(new Vector3(4, 0, 0)).transform.forward = Vector3.right;
				pcLevelSettings.Instance._LevelDefinition._AllowPet = allow;
				new GameObject("Save").AddComponent<pcPersistentData>()._HasBeatenGame = true;
				new GameObject("PetSpawner").AddComponent<pcLevelPetSpawner>()._PetPrefab = pet;
			});
			Stub.Step();
			GameObject spawned = GameObject.Find("Pet(Clone)");
			Assert.Equal(allow, spawned != null);
			if (allow) Assert.True(spawned.transform.position == new Vector3(5, 2.5f, 0));
		}
	}

	[Fact]
	public void PetHopsToThePlayerEatsTrashGrowsUnlocksFeedingAndFollowsSuctionAndSpray()
	{
		GameObject player = null;
		pcPlayerPet pet = null;
		pcAchivementDefinitionObject fed = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		fed._SteamID = System.Guid.NewGuid().ToString();
		Begin("pcMoonBase", () =>
		{
			player = Level(Vector3.zero);
			new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(100, 0.2f, 100);
			pet = new GameObject("Pet").AddComponent<pcPlayerPet>();
			pet.transform.position = new Vector3(0, 0.1f, 6);
			pet.gameObject.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 0);
			pet.gameObject.AddComponent<Rigidbody>().drag = 1f;
			pet._myMesh = new GameObject("Mesh");
			pet._myMesh.transform.SetParent(pet.transform, false);
			pet._SpaceHelmet = new GameObject("Helmet");
			pet._BarksSFX = new CAudioClipList(); pet._EatSFX = new CAudioClipList();
			pet._EatsNeededToDoubleSize = 1;
			pet.gameObject.AddComponent<pcPlayerPet_Suckable>()._SprayerKnockbackForceMode = ForceMode.VelocityChange;
			pet.gameObject.AddComponent<pcPlayerPet_Achievements>()._FeedAchievement = fed;
			for (int i = 0; i < 2; i++)
			{
				GameObject trash = new GameObject("Trash" + i) { tag = "Trash" };
				trash.transform.position = new Vector3(0, 0.5f, 4.5f - i);
				trash.AddComponent<BoxCollider>().size = new Vector3(3, 1, 0.2f);
				trash.AddComponent<PC.CleaningUp.pcTrash>();
			}
		});
		Assert.True(pet._SpaceHelmet.activeSelf);
		Stub.Step(60 * 5);
		Assert.Equal(2, pet.TrashEaten);
		Assert.Equal(3f, pet.CurrentGrowthMul);
		Assert.Equal(Vector3.one * 3f, pet.transform.localScale);
		Assert.True(fed.IsUnlocked());
		Assert.False(pet.GetComponent<pcPlayerPet_Achievements>().enabled);
		Assert.True(pet.transform.position.z < 3f);

		pet._ShouldMove = false;
		Rigidbody rb = pet.GetComponent<Rigidbody>();
		rb.velocity = Vector3.zero;
		for (int f = 0; f < 30; f++) { pet.GetComponent<pcPlayerPet_Suckable>().ApplySuck(); Stub.Step(); }
		Assert.True(rb.velocity.z < -0.05f);
		rb.velocity = Vector3.zero;
		Vector3 at = pet.transform.position + new Vector3(0, 0.5f, 0);
		Blob(at - new Vector3(0, 0, 1.5f), at);
		Stub.Step(10);
		Assert.True(rb.velocity.z > 0.5f);

		player.transform.position = new Vector3(40, 0, 0);
		Stub.Step(2);
		Assert.True(Vector3.Distance(pet.transform.position, new Vector3(40, 2.5f, 0)) < 0.5f);
	}
}
