// Area 23 (setpiece): level set pieces, hazards and the finale, as their level scenes hold them.
using System.IO;
using System.Linq;
using System.Reflection;
using Cinemachine;
using UnityEngine;
using Xunit;
using static PuzzleTests;
using static TrashTests;

public class SetpieceTests : EngineTest
{
	static Transform Walker(Vector3 inPos)
	{
		// The kinematic body keeps physics from moving the player, so it stays wherever the test
		// places it.
		GameObject player = new GameObject("Player", typeof(CapsuleCollider), typeof(Rigidbody), typeof(pcPlayer)) { tag = "Player" };
		(player.transform.position, player.GetComponent<Rigidbody>().isKinematic) = (inPos, true);
		return player.transform;
	}

	static pcAudioSourceController Source(string inName, Transform inParent = null)
	{
		// The AudioSource is given a clip named after it before the controller is added.
		AudioSource source = Child<AudioSource>(inName, inParent);
		source.clip = Clip(inName);
		return source.gameObject.AddComponent<pcAudioSourceController>();
	}

	static pcAchivementDefinitionObject Achievement()
	{
		pcAchivementDefinitionObject achievement = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		// Each call gets a new random Steam ID, so the achievements of different tests never share
		// one.
		achievement._SteamID = System.Guid.NewGuid().ToString("N");
		return achievement;
	}

	/// <summary>
	/// Raises the level-ending event on its listeners directly through the event system, without
	/// playing a level to its end.
	/// </summary>
	static void EndLevel() => pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding());
	/// <summary>
	/// For each child floor in order, reports whether its mesh renderer is enabled and its lamp is
	/// active. "True False False" means only the first floor shows.
	/// </summary>
	static string Shown(Component inFloors) => string.Join(" ", inFloors.transform.Cast<Transform>().Select(f => f.GetComponent<MeshRenderer>().enabled && f.GetComponentInChildren<Light>(true).gameObject.activeSelf));

	[Fact]
	public void OnlyThePlayersFloorShowsOrThoseBelowWhenAdditiveAndAllShowAtLevelEnd()
	{
		pcTenement_FloorVisibilityManager floors = null;
		Transform player = null;
		Begin("pcTenement", () =>
		{
			BuildRoom();
			player = Child<Transform>("Player", null, "Player");
			floors = new GameObject("Floors").AddComponent<pcTenement_FloorVisibilityManager>();
			for (int i = 0; i < 3; i++)
			{
				Transform floor = Child<MeshRenderer>("Floor" + i, floors.transform).transform;
				Child<Light>("Lamp", floor);
				Source("Radio", floor).gameObject.AddComponent<pcTenement_AudioSourceFadeIn>();
			}
		});
		Stub.Step();
		// The player starts at the origin, so only the bottom floor shows.
		Assert.Equal("True False False", Shown(floors));
		player.position = V(0f, 5f, 0f);
		// At y = 5 the second floor becomes the only one shown within the 31 frames.
		Stub.Step(31);
		Assert.Equal("False True False", Shown(floors));
		AudioSource radio = floors.transform.GetChild(1).GetComponentInChildren<AudioSource>();
		// The new floor's radio is mid fade-in here. After 40 more frames it should reach the
		// sound manager's SFX volume exactly.
		Assert.InRange(radio.volume, 0.1f, 0.4f);
		Stub.Step(40);
		Assert.Equal(pcSoundManager.Instance.SfxVolumeFloat, radio.volume);
		(floors._IsAdditive, player.position) = (true, V(0f, 9f, 0f));
		Stub.Step();
		Assert.Equal("True True True", Shown(floors));
		player.position = V(0f, 0f, 0f);
		Stub.Step();
		Assert.Equal("True False False", Shown(floors));
		// Level end shows every floor, whichever floor the player stands on.
		EndLevel();
		Stub.Step();
		Assert.Equal("True True True", Shown(floors));
	}

	[Fact]
	public void WallsShrinkKeepingTheirCollidersWhileThePlayerIsPastOrInFrontOfThem()
	{
		Transform player = null, frame = null, wall = null, hide = null, mall = null;
		Begin("pcTenement", () =>
		{
			BuildRoom();
			player = Walker(V(0f, 1f, 0f));
			frame = Box("Frame", V(2f, 1f, 0f), V(1f, 2f, 1f)).AddComponent<pcTenement_ShrinkDoorFrame>().transform;
			frame.GetComponent<pcTenement_ShrinkDoorFrame>()._ObjsToDisappear = new[] { new GameObject("Lintel") };
			wall = Box("Wall", V(2f, 1f, 3f), V(1f, 2f, 1f)).AddComponent<pcTenement_ShrinkWall>().transform;
			hide = Box("Hull", V(0f, 1f, 4f), V(4f, 2f, 1f)).AddComponent<pcSpaceStation_HideWall>().transform;
			(mall = Box("Shop", V(2f, 1f, -3f), V(1f, 2f, 1f)).AddComponent<pcMall_HideWall>().transform).GetComponent<pcMall_HideWall>()._ScaleSpeed = 0.1f;
		});
		Stub.Step(30);
		// A box of size (1, 2, 1) has a local y scale of 2, and nothing shrinks while the player
		// stands at the start.
		Assert.All(new[] { frame, wall, hide, mall }, t => Assert.Equal(2f, t.localScale.y));
		// This position lies past the frame and wall and in front of the hull and shop, and all of
		// them shrink.
		player.position = V(3f, 1f, 6f);
		Stub.Step(90);
		Assert.Equal(0.46f, frame.localScale.y, 3);
		// The scale drops from 2 to 0.46 (0.23 of it). The collider grows to 1 / 0.23 ≈ 4.348, so
		// its world height stays 4.348 × 0.46 = 2.
		Assert.Equal(1f / 0.23f, frame.GetComponent<BoxCollider>().size.y, 3);
		Assert.False(frame.GetComponent<pcTenement_ShrinkDoorFrame>()._ObjsToDisappear[0].activeSelf);
		// The wall's centre drops from 1 to 0.2 while its scale drops to 0.4. Its base therefore
		// stays at 0.2 − 0.2 = 0.
		Assert.Equal(0.2f, wall.localPosition.y, 3);
		Assert.Equal(0.4f, wall.localScale.y, 3);
		Assert.True(hide.localScale.y < 0.5f && mall.localScale.y < 0.5f);
		// As with the frame, collider size times scale stays at the original height of 2.
		Assert.Equal(2f, hide.GetComponent<BoxCollider>().size.y * hide.localScale.y, 2);
	}

	[Fact]
	public void LevelEndHidesTheListedObjects()
	{
		GameObject ghost = null, scaffold = null;
		Begin("pcTenement", () =>
		{
			BuildRoom();
			// The null entries in both lists check that level end skips them and still hides the
			// real objects.
			new GameObject("TenementEnd").AddComponent<pcTenement_EndLevelScript>()._DeactivateGOs.AddRange(new[] { ghost = new GameObject("Ghost"), null });
			new GameObject("StatueEnd").AddComponent<pcStatue_LevelLogic>()._OnEndDisappearObjects = new[] { null, scaffold = new GameObject("Scaffold") };
		});
		Stub.Step();
		EndLevel();
		Assert.False(ghost.activeSelf || scaffold.activeSelf);
	}

	[Fact]
	public void ResearchMusicWaitsForThePlayerOnceAndTheMonorailSoundsAfterItsDelay()
	{
		pcResearchFacility_MusicController music = null;
		Transform player = null;
		Begin("pcResearchFacility", () =>
		{
			BuildRoom();
			player = Walker(V(0f, 1f, -6f));
			// The player starts at z = −6, outside the trigger, so only the timed parts run at
			// first.
			music = Trigger("MusicZone", V(0f, 1f, 0f), V(6f, 2f, 1f)).AddComponent<pcResearchFacility_MusicController>();
			(music._MusicGO, music._IntroAmbiance, music._MonorailSFX) = (new GameObject("Music"), Source("Ambiance"), Sfx("monorail"));
		});
		Assert.False(music._MusicGO.activeSelf);
		Stub.Step(55);
		// The monorail sound must not have played after 55 frames but must play once by frame 65,
		// which brackets its delay.
		Assert.Equal(0, Sounds(music._MonorailSFX));
		Stub.Step(10);
		Assert.Equal(1, Sounds(music._MonorailSFX));
		player.position = V(0f, 1f, 0f);
		Stub.Step(2);
		// On entry the music starts, the ambiance fades, and the controller disables itself.
		Assert.True(music._MusicGO.activeSelf && music._IntroAmbiance.IsFadingOut && !music.enabled);
		music._MusicGO.SetActive(false);
		player.position = V(0f, 1f, -6f);
		Stub.Step(2);
		player.position = V(0f, 1f, 0f);
		Stub.Step(2);
		// Because the controller disabled itself, a second entry does not turn the music back on.
		Assert.False(music._MusicGO.activeSelf);
	}

	[Fact]
	public void WarehouseZoneTakesTheCameraTheButtonRunsTheLiftAndTheHangingLiftFadesWhenInTheWay()
	{
		pcWarehouse_CameraZone zone = null;
		pcWarehouse_LiftButton button = null;
		pcWarehouse_LiftBehavior lift = null;
		MeshRenderer hanging = null;
		Level(r =>
		{
			(zone = Trigger("CamZone", V(9f, 1f, 0f), V(2f, 2f, 2f)).AddComponent<pcWarehouse_CameraZone>())._VirtualCamera = Child<CinemachineVirtualCamera>("Cam", zone.transform);
			Rigidbody body = Box("Lift", V(0f, 0.5f, 3f), Vector3.one).AddComponent<Rigidbody>();
			(body.mass, lift) = (20f, body.gameObject.AddComponent<pcWarehouse_LiftBehavior>());
			(lift._LiftPlatform, lift._LiftBlackFiller) = (T("Platform", lift), T("Filler", lift));
			(lift._UpLiftAudioSource, lift._DownLiftAudioSource) = (Source("Up"), Source("Down"));
			button = Trigger("Button", V(9f, 0.5f, 0f), Vector3.one).AddComponent<pcWarehouse_LiftButton>();
			(button._ButtonMesh, button._DefaultButtonMaterial, button._PressedButtonMaterial, button._LiftBehavior) = (Child<MeshRenderer>("Mesh", button.transform), Mat(), Mat(), lift);
			pcWarehouse_HangingLiftTransparency fade = new GameObject("Hanging").AddComponent<pcWarehouse_HangingLiftTransparency>();
			fade._CollisionObjects = new[] { Box("Chain", V(5f, 5f, 5f), Vector3.one), Box("HangingLift", V(0f, 5f, -4f), Vector3.one) };
			(fade._MeshRenderers = new[] { hanging = fade._CollisionObjects[1].AddComponent<MeshRenderer>() })[0].sharedMaterial = Mat();
		});
		// The test expects the zone and button to register as occupied here: camera priority 100,
		// the lift rising with its up sound, and the pressed material.
		zone.transform.position = button.transform.position = V(0f, 0.5f, 0f);
		Stub.Step(30);
		Assert.True(zone._VirtualCamera.Priority == 100 && lift._UpLiftAudioSource.IsPlay && button._ButtonMesh.sharedMaterial == button._PressedButtonMaterial);
		Assert.True(lift._LiftPlatform.localPosition.y is > 0.9f and < 1.1f && lift._LiftBlackFiller.localScale.y > 3f);
		// The hanging lift at (0, 5, −4) is faded with _Cutoff 0.8 while its own position is left
		// unchanged.
		Assert.Equal(0.8f, hanging.material.GetFloat("_Cutoff"), 3);
		// Moving all three away releases the camera and the button and clears the fade back to
		// _Cutoff 0.
		zone.transform.position = button.transform.position = hanging.transform.position = V(9f, 0.5f, 0f);
		Stub.Step(30);
		Assert.True(zone._VirtualCamera.Priority == 0 && !lift._UpLiftAudioSource.IsPlay && button._ButtonMesh.sharedMaterial == button._DefaultButtonMaterial);
		Assert.Equal(0f, hanging.material.GetFloat("_Cutoff"));
		Rigidbody rb = lift.GetComponent<Rigidbody>();
		SuckUntil(() => rb.velocity.z < -1f);
		float speed = rb.velocity.z;
		Blob(lift.transform.position);
		Stub.Step(3);
		// One blob hitting the lift while it slides adds 0.25 to its z velocity.
		Assert.Equal(speed + 0.25f, rb.velocity.z, 2);
	}

	[Fact]
	public void TaxiAndGoKartHitThePlayerOncePerPassAndTheMonorailDrivesOff()
	{
		pcNewYorkStreet_CrazyTaxi taxi = null;
		pcSpaceStation_GoKart kart = null;
		pcMonorail_Controller rail = null;
		Level(r =>
		{
			Scores();
			taxi = new GameObject("Taxi").AddComponent<pcNewYorkStreet_CrazyTaxi>();
			(taxi._ZoomIntervalRange, taxi._TravelTime, taxi._BeepNoiseSFX) = (new Vector2(1f, 1f), 1f, Sfx("horn"));
			((taxi._StartPosition = T("Start")).position, (taxi._EndPosition = T("End")).position) = (V(-10f, 1f, 0f), V(10f, 1f, 0f));
			(taxi._Car = Trigger("Car", V(-10f, 1f, 0f), V(2f, 1f, 1f)).AddComponent<Rigidbody>()).isKinematic = true;
			(taxi._CarHitBox = taxi._Car.gameObject.AddComponent<pcNewYorkStreet_CrazyTaxiHitBox>())._SmackNoiseSFX = Sfx("smack");
			taxi._CarVariants = new[] { T("Yellow", taxi._Car), T("Checker", taxi._Car) };
			(taxi._EngineAudioSource = Source("Engine"))._FadeOutDuration = 0.25f;
			(kart = Trigger("Kart", V(0f, 1f, -4f), V(1f, 4f, 1f)).AddComponent<pcSpaceStation_GoKart>()).gameObject.AddComponent<Rigidbody>().isKinematic = true;
			(kart._SpeedMin, kart._SpeedMax, kart._MoveDistance, kart._RespawnHorizontalRange, kart._InitialDelay, kart._CanHitPlayer, kart._SmackNoiseSFX) = (10f, 10f, 8f, 0f, 2.5f, true, Sfx("bonk"));
			(rail = new GameObject("Monorail").AddComponent<pcMonorail_Controller>())._DisappearTime = 3f;
		});
		Stub.Step(70);
		// Within 70 frames the taxi has appeared, its engine plays, it has honked, and exactly one
		// car variant is visible.
		Assert.True(taxi._Car.gameObject.activeSelf && taxi._EngineAudioSource.IsPlay && Sounds(taxi._BeepNoiseSFX) > 0);
		Assert.Single(taxi._CarVariants, v => v.gameObject.activeSelf);
		Stub.Step(40);
		// The pass hits the player once: one penalty and one smack sound.
		Assert.True(Penalties._PenaltyCount == 1 && Sounds(taxi._CarHitBox._SmackNoiseSFX) == 1);
		Stub.Step(20);
		// After the pass the car hides and the engine is faded to 0, still with a single penalty.
		Assert.True(!taxi._Car.gameObject.activeSelf && taxi._EngineAudioSource.myAudioSource.volume == 0f && Penalties._PenaltyCount == 1);
		Stub.Step(60);
		// The kart's own hit adds the second penalty with its own sound.
		Assert.True(Penalties._PenaltyCount == 2 && Sounds(kart._SmackNoiseSFX) == 1);
		Stub.Step(30);
		Assert.Equal(V(0f, 1f, -4f), kart.transform.position);
		// The monorail drives off along +z, and after its disappear time it is deactivated.
		Assert.True(rail.gameObject.activeSelf && rail.transform.position.z > 4f);
		Stub.Step(60);
		Assert.False(rail.gameObject.activeSelf);
	}

	/// <summary>
	/// Calls a private parameterless instance method by name. A misspelled name makes GetMethod
	/// return null, and Invoke then throws a NullReferenceException.
	/// </summary>
	static void Menu(object inTarget, string inMethod) => inTarget.GetType().GetMethod(inMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(inTarget, null);

	[Fact]
	public void ScaffoldFadesAwayFromThePlayersHeightAndTheGeneratorFillsTheStatueWithASprayableShell()
	{
		Transform player = null;
		Renderer plank = null;
		pcStatue_Generator gen = null;
		Begin("pcStatue", () =>
		{
			BuildRoom();
			player = Walker(V(0f, 1f, 0f));
			pcStatue_Scaffold_Fading scaffold = new GameObject("Scaffold").AddComponent<pcStatue_Scaffold_Fading>();
			(plank = Child<MeshRenderer>("Plank", scaffold.transform)).sharedMaterial = Mat();
			// The faded material's alpha of 0.3 is what the plank should show while the player is
			// high up.
			scaffold._FadedMaterial = new Material((Shader)null) { color = new Color(1f, 1f, 1f, 0.3f) };
			(gen = new GameObject("Generator").AddComponent<pcStatue_Generator>()).transform.position = V(10f, 0.25f, 0f);
			(gen._Root, gen._SampleMesh) = (T("Cubes", gen), Box("Sample", V(10f, 1.25f, 0f), Vector3.one * 1.9f));
			(gen._CubePrefab = Stub.Prefab("Cube")).AddComponent<BoxCollider>().transform.localScale = Vector3.one * 0.5f;
			(gen._AreaSize, gen._SampleLayerMask, gen._OuterCheckLayerMask, gen._SprayableAmount) = (Vector3.one * 2f, ~0, ~0, 5);
		});
		Stub.Step(10);
		Assert.Equal(1f, plank.material.color.a);
		player.position = V(0f, 3.5f, 0f);
		Stub.Step(20);
		// At y = 3.5 the plank takes the faded alpha; returning to y = 1 restores it to 1.
		Assert.Equal(0.3f, plank.material.color.a, 3);
		player.position = V(0f, 1f, 0f);
		Stub.Step(20);
		Assert.Equal(1f, plank.material.color.a);
		Menu(gen, "Generate");
		// Generating fills the root with 27 cubes and hides the sample mesh.
		Assert.True(gen._Root.childCount == 27 && !gen._SampleMesh.activeSelf);
		Menu(gen, "ApplySprayables");
		Stub.Step();
		pcSprayable[] shell = gen._Root.GetComponentsInChildren<pcSprayable>(true);
		// Applying sprayables removes the cube at the sample centre (10, 1.25, 0), so 26 shell
		// cubes remain. Each one needs 5 blobs to clean.
		Assert.True(gen._Root.childCount == 26 && shell.Length == 26);
		Assert.All(shell, s => Assert.True(s._BlobsNeededToClean == 5 && s.name.EndsWith("(Sprayable)") && s.transform.position != V(10f, 1.25f, 0f)));
	}

	[Fact]
	public void BallBouncesOffThePlayerIntoTheGoalWhichCelebratesOnce()
	{
		Rigidbody ball = null;
		pcStadium_GoalTrigger goal = null;
		Level(r =>
		{
			(ball = Box("Ball", V(0f, 0.5f, 2f), Vector3.one * 0.5f).AddComponent<Rigidbody>()).gameObject.AddComponent<pcStadium_SoccerBall>()._KickSFX = Sfx("kick");
			goal = Trigger("Goal", V(0f, 1f, 8f), V(6f, 2f, 1f)).AddComponent<pcStadium_GoalTrigger>();
			(goal._GoalVFX, goal._GoalSFX, goal._Achievement) = (Vfx("Confetti", goal.transform), Sfx("goal"), Achievement());
		});
		Stub.Step(30);
		// The ball is sent toward −z. The test expects it to rebound toward the goal with z speed
		// above 2 and exactly one kick sound.
		ball.velocity = V(0f, 0f, -4f);
		Stub.Step(20);
		Assert.True(ball.velocity.z > 2f && Sounds(ball.GetComponent<pcStadium_SoccerBall>()._KickSFX) == 1 && !goal._Achievement.IsUnlocked());
		Stub.Step(120);
		Assert.True(goal._GoalVFX.isPlaying && goal._Achievement.IsUnlocked() && !goal.enabled && Sounds(goal._GoalSFX) == 1);
		// A second DoEffects call must not play the goal sound again, so the celebration happens
		// once.
		goal.DoEffects();
		Assert.Equal(1, Sounds(goal._GoalSFX));
	}

	static Rigidbody Part(string inName, Vector3 inPos, float inMass = 1f)
	{
		Rigidbody part = Box(inName, inPos, Vector3.one * 0.4f).AddComponent<Rigidbody>();
		(part.isKinematic, part.useGravity, part.mass) = (true, false, inMass);
		return part;
	}

	[Fact]
	public void SprayedCampfireGoesOutAndTheSnowmanBreaksThenIsVacuumedForABonus()
	{
		pcCamping_CampfireBehavior fire = null;
		pcXmas_SnowmanBehavior snow = null;
		Level(r =>
		{
			Scores();
			new GameObject("SprayerSystem").AddComponent<pcSprayerSystem>()._CleanedSparkleVFX = Stub.Prefab("Sparkle");
			// The fire needs two blobs. After the first the flames still play and the collider
			// stays on; the second puts the fire out.
			fire = Box("Campfire", V(4f, 0.5f, 0f), Vector3.one).AddComponent<pcCamping_CampfireBehavior>();
			(fire._BlobsNeededToClean, fire._ExtinguishSFX, fire._Light) = (2, Sfx("hiss"), Child<Light>("Glow", fire.transform));
			(fire._ParticleSystems, fire._ExtinguishVFX) = (new[] { Child<ParticleSystem>("Flames", fire.transform) }, Vfx("Steam", fire.transform));
			fire._ExtinguishDisableCollider = Box("Heat", Vector3.up, Vector3.one, fire.transform, true).GetComponent<Collider>();
			snow = Part("Snowman", V(0f, 0.5f, 3f), 11f).gameObject.AddComponent<pcXmas_SnowmanBehavior>();
			(snow._AttachedMiddleRigidbody, snow._AttachedRigidbodyBottom, snow._HatRigidbody) = (Part("Middle", V(0f, 1f, 3f)), Part("Bottom", V(0.5f, 0.5f, 3f)), Part("Hat", V(0f, 3f, 6f)));
			(snow._DeathParticle, snow._MagicSpellSFX, snow._ScreamSFX, snow._SuckUpSFX) = (Vfx("Magic", snow.transform), Sfx("spell"), Sfx("scream"), Sfx("slurp"));
		});
		Blob(fire.transform.position);
		Stub.Step(3);
		Assert.True(fire._ParticleSystems[0].isPlaying && fire._ExtinguishDisableCollider.enabled);
		Blob(fire.transform.position);
		Stub.Step(3);
		Assert.True(fire._ExtinguishVFX.isPlaying && !fire._ParticleSystems[0].isPlaying && !fire._ExtinguishDisableCollider.enabled && Sounds(fire._ExtinguishSFX) == 1);
		Stub.Step(60);
		// Within 60 frames of going out, the light has faded to 0. The hat stays kinematic until
		// the snowman is vacuumed.
		Assert.True(fire._Light.intensity == 0f && snow._HatRigidbody.isKinematic);
		SuckUntil(() => !snow.gameObject.activeSelf);
		Assert.False(snow._HatRigidbody.isKinematic || snow.gameObject.activeSelf);
		// Vacuuming the snowman releases the hat, plays the death effect, and gives exactly one
		// bonus and one of each sound.
		Assert.True(snow._DeathParticle.isPlaying && Bonuses._BonusCount == 1);
		Assert.All(new[] { snow._MagicSpellSFX, snow._ScreamSFX, snow._SuckUpSFX }, s => Assert.Equal(1, Sounds(s)));
	}

	[Fact]
	public void MineCeilingHidesOverThePlayerAndTheBathroomCameraKeepsThePivotBehindThePlayer()
	{
		Transform player = null, cam = null;
		pcCubeLand_MineCeilingTrigger mine = null, bare = null;
		Begin("pcCubeLand", () =>
		{
			BuildRoom();
			player = Walker(V(0f, 1f, -6f));
			(mine = Trigger("Mine", V(0f, 1f, 0f), V(4f, 2f, 4f)).AddComponent<pcCubeLand_MineCeilingTrigger>())._VisibilityBlocker = new GameObject("Ceiling");
			bare = Trigger("Bare", V(10f, 1f, 0f), Vector3.one).AddComponent<pcCubeLand_MineCeilingTrigger>();
			pcCorporateBathroom_SpinnyCamera spinny = (cam = T("Camera")).gameObject.AddComponent<pcCorporateBathroom_SpinnyCamera>();
			((spinny._Pivot = T("Pivot")).position, spinny._OffsetZ, spinny._OffsetY) = (V(4f, 0f, -6f), 3f, 2f);
		});
		Stub.Step(2);
		// "bare" has no blocker, so it disables itself. The camera sits 3 beyond the player on the
		// line from the pivot, and 2 above the player. With pivot (4, 0, −6) and player (0, 1,
		// −6), the direction is (−1, 0, 0), which gives (−3, 3, −6).
		Assert.True(mine._VisibilityBlocker.activeSelf && !bare.enabled && cam.position == V(-3f, 3f, -6f));
		player.position = V(0f, 1f, 0f);
		Stub.Step(2);
		Assert.False(mine._VisibilityBlocker.activeSelf);
		// From pivot to player (0, 1, 0) the flat direction is (−4, 0, 6). The camera sits 3 along
		// it from the player, at height 1 + 2 = 3.
		Assert.Equal(V(-4f, 0f, 6f).normalized * 3f + V(0f, 3f, 0f), cam.position);
		// The camera looks at the point one unit above the player, within one degree.
		Assert.Equal(0f, Vector3.Angle(cam.forward, player.position + Vector3.up - cam.position), 1);
		player.position = V(0f, 1f, -6f);
		Stub.Step(2);
		Assert.True(mine._VisibilityBlocker.activeSelf);
	}

	static pcCutscenePlayer_SingleSpeaker Talk(string inKey, string inLines)
	{
		// Builds the cutscene managers with the given lines, then adds the save and sound managers
		// the finale logic uses.
		CutsceneTests.Managers(inLines);
		Object.FindObjectOfType<pcEngineObject>().gameObject.AddComponent<pcSaveGameManager>();
		new GameObject("Sound").AddComponent<pcSoundManager>();
		pcCutscenePlayer_SingleSpeaker player = CutsceneTests.Cutscene("Talk", inKey, typeof(pcCutscenePlayer_SingleSpeaker)).GetComponent<pcCutscenePlayer_SingleSpeaker>();
		player._Speaker = CutsceneTests.Speaker(player.gameObject);
		return player;
	}

	static bool Playing(Component inTalk) => inTalk.GetComponent<pcCutscene>().IsPlaying;
	/// <summary>
	/// Presses Confirm until the cutscene stops, at most 9 times with 10 frames each, so a cutscene
	/// that never ends cannot hang the test.
	/// </summary>
	static void Confirm(Component inTalk) { for (int i = 0; i < 9 && Playing(inTalk); i++) { CutsceneTests.Press("Confirm"); Stub.Step(10); } }

	[Fact]
	public void PreFinaleShowsTheSpotlightThenTheCutsceneWithFacesAndSideTextsThenLoadsTheFinale()
	{
		CutsceneTests.Listen();
		pcCutscenePlayer_SingleSpeaker talk = null;
		pcFinale_Pre_Cinematic_Logic logic = null;
		pcFinale_Pre_Cinematic_FacesController faces = null;
		pcFinale_Pre_Cinematic_TextsController texts = null;
		Sprite eye = Sprite.Create(new Texture2D(2, 2, TextureFormat.RGBA32, false), new Rect(0, 0, 2, 2), Vector2.zero);
		Begin("pcFinale_Pre", () =>
		{
			// The two side lines share one key, so either "Help" or "Run" may be shown.
			talk = Talk("pre", "pre,Hello\npre,Bye\npcFinale_Pre_Cutscene_Side_1,Help\npcFinale_Pre_Cutscene_Side_1,Run\n");
			logic = new GameObject("Logic").AddComponent<pcFinale_Pre_Cinematic_Logic>();
			(logic._SpotlightContainer, logic._Cutscene, logic._ShowSpotlightSFX, logic._OnEndSFX) = (new GameObject("Spotlight"), talk.GetComponent<pcCutscene>(), Sfx("spot"), Sfx("end"));
			faces = new GameObject("Faces").AddComponent<pcFinale_Pre_Cinematic_FacesController>();
			// ??= creates the Face prefab on the first pass only; every part is then added under
			// that same prefab.
			foreach (string part in new[] { "EyeLeft", "EyeRight", "Mouth" }) Child<SpriteRenderer>(part, (faces._FacePrefab ??= Stub.Prefab("Face")).transform);
			faces._FaceDefinitions.Add(new pcFinale_Pre_Cinematic_FacesController.CFaceDefinition { _EyeLeft = eye, _EyeRight = eye, _Mouth = eye });
			texts = new GameObject("Texts").AddComponent<pcFinale_Pre_Cinematic_TextsController>();
			Child<TMPro.TextMeshProUGUI>("Text", (texts._CanvasPrefab = Stub.Prefab("Side")).transform);
			texts._Colors.Add(Color.red);
			// Faces and texts share the same three spots.
			faces._PositionsRoot = texts._PositionsRoot = T("Spots");
			for (int i = 0; i < 3; i++) T("Spot", faces._PositionsRoot);
			faces._ScaleCurve = texts._ScaleCurve = AnimationCurve.Constant(0f, 1f, 1f);
			talk._OnLineStartedEvent.AddListener(texts.CutsceneLineStarted);
		});
		pcConfig.Instance.SetBool("ENGINE.SceneLoadScreenEnable", false);
		Stub.Step(62);
		Assert.True(logic._SpotlightContainer.activeSelf && Sounds(logic._ShowSpotlightSFX) == 1);
		// The one face shown uses the only face definition, so its mouth is the test sprite.
		Assert.Same(eye, faces._Faces.Single(f => f._FaceObject.activeSelf)._Mouth.sprite);
		Stub.Step(200);
		Assert.True(Playing(talk) && !texts._Texts.Any(t => t._Object.activeSelf));
		CutsceneTests.Press("Confirm");
		Stub.Step(130);
		// After the first line advances, exactly one side text is visible, holding one of the two
		// side lines.
		Assert.Contains(texts._Texts.Single(t => t._Object.activeSelf)._Text.text, new[] { "Help", "Run" });
		Confirm(talk);
		Assert.True(!Playing(talk) && Sounds(logic._OnEndSFX) == 1);
		Stub.Step(360);
		Assert.Contains("Log: Marking as Game Beaten!", CutsceneTests.Log);
		// Once the cutscene ends, the game is marked beaten and the finale scene loads.
		Assert.Equal("pcFinale", ActiveScene);
	}

	[Fact]
	public void FinaleCityFacesPopTreesGrowOnceToxicGlowPulsesAndTheBroomBreaksGrime()
	{
		pcFinale_CityFaces city = null;
		pcFinale_CityTree tree = null;
		Material toxic = Mat();
		pcFinale_BreakableObject grime = null;
		ToolsTests.Level<object>(() =>
		{
			new GameObject("GrimeSystem").AddComponent<pcGrimeSystem>();
			new GameObject("Toxic").AddComponent<pcFinale_ToxicMaterialEffect>()._ToxicMaterial = toxic;
			city = new GameObject("Building").AddComponent<pcFinale_CityFaces>();
			(city._RightEye, city._LeftEye, city._Mouth, city._ScaleCurve) = (T("R", city), T("L", city), T("M", city), Linear);
			tree = Child<pcFinale_CityTree>("Tree", null);
			(tree.transform.localScale, tree._GrowCurve, tree._GrowSFX, tree._GrowVFX) = (Vector3.one * 2f, Linear, Sfx("grow"), Vfx("Leaves", tree.transform));
			pcPlayer_Tool_Broom broom = ToolsTests.Child<pcPlayer_Tool_Broom>(ToolsTests.NewPlayer().transform, "Broom");
			Rigidbody box = ToolsTests.Body("Hitbox", Vector3.zero, true, broom);
			(box.gameObject.layer, box.GetComponent<SphereCollider>().isTrigger, box.GetComponent<SphereCollider>().radius) = (11, true, 0.5f);
			pcBroom_Hitbox hitbox = broom._BroomHitbox = ToolsTests.Add<pcBroom_Hitbox>(box.gameObject);
			(hitbox._myBroom, hitbox._TransformToFollow, hitbox._BroomVisuals, hitbox._Mesh) = (broom, broom.transform, broom.transform, broom.transform);
			(grime = Box("Goo", V(0f, 0f, 1.6f), Vector3.one).AddComponent<pcFinale_BreakableObject>())._BreakSFX = Sfx("crack");
			(grime._TrashRB = Child<Rigidbody>("Trash", grime.transform)).gameObject.SetActive(false);
			return null;
		});
		Stub.Step(2);
		Color glow = toxic.GetColor("_EmissionColor");
		// The tree starts at zero scale even though it was set to 2, and grows back to that scale.
		Assert.Equal(Vector3.zero, tree.transform.localScale);
		tree.GrowTree();
		Stub.Step(20);
		// Growing plays its effect and sound once, and the toxic emission has changed from its
		// first value.
		Assert.True(tree._GrowVFX.isPlaying && Sounds(tree._GrowSFX) == 1 && glow != toxic.GetColor("_EmissionColor"));
		Stub.Step(70);
		Assert.Equal(Vector3.one * 2f, tree.transform.localScale);
		ToolsTests.Hold(true);
		Stub.Step(5);
		// A broom swing breaks the grime. It hides, its trash is detached and activated, and the
		// trash flies upward.
		Assert.True(!grime.gameObject.activeSelf && grime._TrashRB.gameObject.activeSelf && grime._TrashRB.transform.parent == null && grime._TrashRB.velocity.y > 0f);
		Assert.True(pcGrimeSystem.Instance._GrimeCleaned == 1 && Sounds(grime._BreakSFX) == 1);
		// The second GrowTree call leaves the already-grown tree at scale 2.
		tree.GrowTree();
		// Starting at 99 makes the range below count roughly from scene start rather than from
		// this loop. The cap of 2000 makes a face that never opens fail the range check instead of
		// looping forever.
		int waited = 99;
		for (; city._RightEye.localScale.y == 0f && waited < 2000; waited++) Stub.Step();
		Assert.Equal(Vector3.one * 2f, tree.transform.localScale);
		Assert.InRange(waited, 600, 1800);
		Stub.Step(400);
		// After the eyes open, the mouth is back at zero and the right eye is at full height.
		Assert.True(city._Mouth.localScale == Vector3.zero && city._RightEye.localScale.y == 1f);
	}

	[Fact]
	public void FinalCutsceneEndMarksTheGameBeatenSavesAndReturnsToTheMainMenu()
	{
		CutsceneTests.Listen();
		pcCutscenePlayer_SingleSpeaker talk = null;
		Begin("pcFinale", () =>
		{
			talk = Talk("fin", "fin,The end\n");
			GameObject level = new GameObject("Level", typeof(pcLevelSettings_CU));
			pcLevelDefinition def = level.GetComponent<pcLevelSettings_CU>()._LevelDefinition = ScriptableObject.CreateInstance<pcLevelDefinition>();
			(def._LevelID, level.AddComponent<pcLevelLogic_CU>().enabled) = ("pcFinale", true);
			pcEndLevel_Logic end = new GameObject("EndLogic").AddComponent<pcEndLevel_Logic>();
			(end._SpotlightContainer, end._Cutscene) = (new GameObject("Spotlight"), talk.GetComponent<pcCutscene>());
		});
		pcConfig.Instance.SetBool("ENGINE.SceneLoadScreenEnable", false);
		Stub.Step(190);
		// After 190 frames the end logic has started the final cutscene.
		Assert.True(Playing(talk));
		Confirm(talk);
		// The game is not marked beaten the moment the cutscene ends; that comes during the next
		// 240 frames.
		Assert.False(pcPersistentData.Instance._HasBeatenGame);
		Stub.Step(240);
		Assert.Contains("Log: Marking as Game Beaten!", CutsceneTests.Log);
		Assert.True(pcPersistentData.Instance._HasBeatenGame && pcPersistentData.Instance.GetLevelData("PCFINALE")._IsBeaten);
		// The save folder then holds exactly one file, which records the beaten game.
		Assert.Contains("\"_HasBeatenGame\":true", File.ReadAllText(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "saves")).Single()));
		Stub.Step(120);
		// After the save, the main menu loads.
		Assert.Equal("pcMainMenu", ActiveScene);
	}
}
