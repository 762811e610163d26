/*
 * Checks the player's movement and feedback components by building a level scene in code, driving
 * it with Rewired input, and stepping the engine stub frame by frame. BuildLevelBasics adds the
 * engine object, event system and camera. BuildBody adds the player body, and the Begin helpers
 * add the mover or the vibrator on top. Each test then sets axes and buttons on player 0, calls
 * Stub.Step, and checks positions, velocities, component state, and the message names gathered by
 * MsgLog. Values read inside a Begin setup lambda are captured in locals, so tests use them only
 * after Begin returns.
 */
using System.Collections.Generic;
using ECM2;
using PC;
using Rewired;
using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
	/// <summary>Records the player messages the movers send.</summary>
	class MsgLog : MonoBehaviour
	{
		/// <summary>
		/// Names are added in the order the messages arrive, so tests can compare the whole
		/// sequence with one array.
		/// </summary>
		public List<string> _Got = new List<string>();
		void MsgJumpStart() => _Got.Add("JumpStart");
		void MsgSprintExhausted() => _Got.Add("SprintExhausted");
		void MsgCrouchStart() => _Got.Add("CrouchStart");
		void MsgCrouchEnd() => _Got.Add("CrouchEnd");
	}

	/// <summary>
	/// Every test reads and sets input through Rewired player 0.
	/// </summary>
	static Player Input0 => ReInput.players.GetPlayer(0);

	/// <summary>The player body as a level scene holds it: tag, rigidbody, capsule, pcPlayer, tool manager, message log.</summary>
	static GameObject BuildBody()
	{
		GameObject go = new GameObject("Player") { tag = "Player" };
		go.AddComponent<Rigidbody>();
		CapsuleCollider col = go.AddComponent<CapsuleCollider>();
		// A height of 2 centred one unit up puts the capsule's bottom at the body's origin. The
		// crouch check expects this height to drop to 1 and then come back to 2.
		col.height = 2f; col.center = Vector3.up;
		pcPlayer player = go.AddComponent<pcPlayer>();
		// The damage VFX is a separate object. Hit tests check its isPlaying to see that damage
		// was applied.
		player._PlayerDamagedVFX = new GameObject("HurtVFX", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		go.AddComponent<pcPlayer_ToolManager>();
		go.AddComponent<MsgLog>();
		return go;
	}

	static void BuildLevelBasics(float inCamYaw = 0f)
	{
		Scenes.BuildEngineObject();
		new GameObject("pcEventSystem").AddComponent<pcEventSystem>();
		GameObject cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		// The camera stands at (0, 5, -5) tilted 30 degrees down. inCamYaw turns it, so
		// camera-relative input points a different way.
		cam.transform.SetPositionAndRotation(new Vector3(0, 5, -5), Quaternion.Euler(30, inCamYaw, 0));
	}

	/// <summary>A level with the engine object, event system, main camera and a player on the ECM2 mover.</summary>
	static pcPlayer_Mover_ECM2 BeginWithMover(System.Action<GameObject> inExtra = null, float inCamYaw = 0f)
	{
		// The setup runs inside Begin, so the mover is passed out through this captured local.
		pcPlayer_Mover_ECM2 mover = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics(inCamYaw);
			GameObject go = BuildBody();
			go.AddComponent<Character>();
			mover = go.AddComponent<pcPlayer_Mover_ECM2>();
			mover._AimCursor = new GameObject("AimCursor").transform;
			GameObject vacuum = new GameObject("Vacuum");
			vacuum.transform.SetParent(go.transform);
			mover._VacuumHitbox = new GameObject("Hitbox").AddComponent<pcVacuum_Hitbox>();
			// The hitbox sits two levels deep, under a "Vacuum" child of the player, and follows
			// the player's transform.
			mover._VacuumHitbox.transform.SetParent(vacuum.transform);
			mover._VacuumHitbox._TransformToFollow = go.transform;
			// Runs after the whole body is built, so a test can add scene objects or more player
			// components on top of it.
			inExtra?.Invoke(go);
		});
		return mover;
	}

	static List<string> Log(Component inPlayer) => inPlayer.GetComponent<MsgLog>()._Got;

	[Fact]
	public void MoverWalksCameraRelativeAtLevelSpeedJumpsAndCrouches()
	{
		pcPlayer_Mover_ECM2 mover = BeginWithMover(go =>
		{
			pcLevelDefinition def = ScriptableObject.CreateInstance<pcLevelDefinition>();
			// With the player speed multiplier at 2, walking is expected to reach 6 units per
			// second below.
			def._PlayerSpeedMultiplier = 2f;
			new GameObject("LevelSettings").AddComponent<pcLevelSettings>()._LevelDefinition = def;
		}, inCamYaw: 90f);
		CapsuleCollider col = mover.GetComponent<CapsuleCollider>();

		Input0.SetAxis("Move Horizontal", 1f);
		Stub.Step(60);
		// After 60 steps of full right input, the speed is expected at 6, within two decimal
		// places.
		Assert.Equal(6f, mover.CurrentVelocity.magnitude, 2);
		Assert.InRange(mover.transform.position.z, -6f, -5f); // camera right is -Z
		// All motion goes along the camera's right axis, so x stays at 0.
		Assert.Equal(0f, mover.transform.position.x, 2);

		Input0.SetAxis("Move Horizontal", 0f);
		Input0.SetButton("Jump", true);
		Stub.Step(10);
		// After 10 steps holding Jump, the body is expected to be above 0.3. The 90 steps after
		// release let it land.
		Assert.True(mover.transform.position.y > 0.3f);
		Input0.SetButton("Jump", false);
		Stub.Step(90);
		Assert.True(mover.IsGrounded);

		Input0.SetButton("Crouch", true);
		Stub.Step();
		Assert.Equal(1f, col.height);
		Input0.SetButton("Crouch", false);
		Stub.Step();
		Assert.Equal(2f, col.height);
		// Nothing is logged while walking, so the log holds exactly one jump and one crouch start
		// and end, in that order.
		Assert.Equal(new[] { "JumpStart", "CrouchStart", "CrouchEnd" }, Log(mover));

		// Taking control away turns off both the mover and the tool manager.
		mover.GetComponent<pcPlayer>().ToggleControl(false);
		Assert.False(mover.enabled);
		Assert.False(mover.GetComponent<pcPlayer_ToolManager>().enabled);
	}

	[Fact]
	public void SprintExhaustsOnceThenCoolsDownAndConfigChangesAreReRead()
	{
		pcPlayer_Mover_ECM2 mover = BeginWithMover();
		Input0.SetAxis("Move Vertical", 1f);
		Input0.SetButton("Sprint", true);
		Stub.Step(60);
		// Sprinting starts at the default speed and is expected to match the doubled walk speed of
		// the first test, 6.
		Assert.True(mover.IsSprinting);
		Assert.Equal(6f, mover.CurrentVelocity.magnitude, 2);

		// 4 * 60 + 10 more steps of sprinting are expected to send exactly one SprintExhausted
		// message and end the sprint. After 3 * 60 + 5 steps of cooldown, sprinting resumes while
		// the button is still held.
		Stub.Step(4 * 60 + 10);
		Assert.Equal(new[] { "SprintExhausted" }, Log(mover));
		Assert.True(mover.IsSprintExhausted);
		Assert.False(mover.IsSprinting);
		Stub.Step(3 * 60 + 5);
		Assert.True(mover.IsSprinting);

		// A config change is read by the mover at once, with no step in between. Forward input
		// then drives velocity along -Z.
		pcConfig.Instance.SetBool("game.invertmovey", true);
		Assert.True(mover._InvertMoveY);
		Input0.SetButton("Sprint", false);
		Stub.Step(60);
		Assert.True(mover.CurrentVelocity.z < -2.9f);
	}

	[Fact]
	public void HitsLaunchOnceWithinHurtCooldownAndZombieAndLavaReachTheMover()
	{
		pcPlayer_Mover_ECM2 mover = BeginWithMover();
		Stub.Step();
		Character body = mover.GetComponent<Character>();
		// The zombie hit arrives as a Unity message. The launch is expected within 6 steps, with
		// an upward speed between 7 and 9.5.
		mover.SendMessage("MsgPlayerHitByZombie");
		Stub.Step(6);
		float vy = body.velocity.y;
		Assert.InRange(vy, 7f, 9.5f);
		Assert.True(mover.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);

		// A second hit within the hurt cooldown does not launch again, so the upward speed only
		// keeps falling.
		mover.TakeDamageAndLaunch();
		Stub.Step(3);
		Assert.True(body.velocity.y < vy);

		// Once the cooldown has passed, a new hit launches again, this time from a falling body,
		// with an upward speed of 6.5 to 7.
		Stub.Step(12);
		mover.TakeDamageAndLaunch();
		Stub.Step(3);
		Assert.InRange(body.velocity.y, 6.5f, 7f);

		Stub.Step(180);
		GameObject vfx = Stub.Prefab("BurnVFX");
		vfx.AddComponent<ParticleSystem>();
		GameObject lava = new GameObject("Lava");
		lava.AddComponent<BoxCollider>().isTrigger = true;
		// The lava trigger is built around the standing player. Its burn VFX pool holds one
		// instance and reuses it when full. Touching the lava is expected to launch the player
		// harder, at 9 to 10.
		lava.AddComponent<pcLava>()._BurnVFXPool = CGameObjectStaticPool.AddPoolToGameObject(lava, vfx, 1, true, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned);
		Stub.Step(3);
		Assert.InRange(body.velocity.y, 9f, 10f);
	}

	[Fact]
	public void LegacyMoverMovesTheRigidbodyAndJumpsOnRelease()
	{
		pcPlayer_Mover mover = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics();
			// A default box scaled to 100 × 1 × 100 has its top at y = 0.5, where the player body
			// is placed.
			new GameObject("Ground", typeof(BoxCollider)).transform.localScale = new Vector3(100, 1, 100);
			GameObject go = BuildBody();
			go.transform.position = new Vector3(0, 0.5f, 0);
			// Rigidbody gravity is switched off here. Low gravity is then expected to set the
			// global Physics.gravity to -3 once the scene starts.
			go.GetComponent<Rigidbody>().useGravity = false;
			mover = go.AddComponent<pcPlayer_Mover>();
			mover._GroundLayerMask = ~0;
			mover._AimCursor = new GameObject("AimCursor").transform;
			mover._UseLowGravity = true;
		});
		Stub.Step();
		Assert.Equal(-3f, Physics.gravity.y);

		Input0.SetAxis("Move Horizontal", 1f);
		Stub.Step(60);
		// 60 steps of right input move the rigidbody about 3 units along world x. Begin is called
		// without a camera yaw, so camera right is +X.
		Assert.InRange(mover.transform.position.x, 2.85f, 3.05f);
		Assert.True(mover.IsGrounded);

		// The jump fires on release, so JumpStart is logged only after the button goes up.
		Input0.SetButton("Jump", true);
		Stub.Step();
		Input0.SetButton("Jump", false);
		Stub.Step(2);
		Assert.Equal(new[] { "JumpStart" }, Log(mover));
		Assert.True(mover.GetComponent<Rigidbody>().velocity.y > 0f);
	}

	[Fact]
	public void FeedbackFollowsWalkSprintAndJump()
	{
		// Two one-second mono clips (44100 samples at 44100 Hz), so the test can tell which clip
		// the footstep source plays.
		AudioClip walk = AudioClip.Create("Walk", 44100, 1, 44100, false), sprint = AudioClip.Create("Sprint", 44100, 1, 44100, false);
		Animator anim = null;
		Transform mesh = null;
		pcPlayer_NoiseIndicator noise = null;
		pcPlayer_Mover_ECM2 mover = BeginWithMover(go =>
		{
			mesh = new GameObject("Mesh", typeof(Animator)).transform;
			mesh.SetParent(go.transform);
			anim = mesh.GetComponent<Animator>();
			go.AddComponent<pcPlayer_MoverAnimator>()._myAnimator = anim;
			pcPlayer_MoverSFX sfx = go.AddComponent<pcPlayer_MoverSFX>();
			sfx._WalkSFX = walk; sfx._SprintSFX = sprint;
			sfx._SprintBreathingSFX = new CAudioSourceChild { _Clip = AudioClip.Create("Breath", 44100, 1, 44100, false), _Loop = true };
			pcPlayer_MeshDeforms deforms = go.AddComponent<pcPlayer_MeshDeforms>();
			deforms._Mesh = mesh; deforms._Breathe = false;
			noise = go.AddComponent<pcPlayer_NoiseIndicator>();
			noise._NoiseIndicatorVFX = new GameObject("Noise", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		});
		Input0.SetAxis("Move Vertical", 1f);
		Stub.Step(60);
		// The SFX component makes its own child named "pcPlayer_MoverSFX" with an AudioSource, and
		// plays footsteps there.
		AudioSource steps = mover.transform.Find("pcPlayer_MoverSFX").GetComponent<AudioSource>();
		Assert.Equal(1f, anim.GetFloat("Speed"));
		Assert.True(steps.isPlaying && steps.clip == walk);
		Assert.Equal(pcSoundManager.Instance.SfxVolumeFloat, steps.volume);
		Assert.NotNull(mover.transform.Find("SprintBreathingSFX"));
		// Walking alone does not show the noise indicator. Sprinting turns it on within 2 steps.
		Assert.False(noise._NoiseIndicatorVFX.isPlaying);

		Input0.SetButton("Sprint", true);
		Stub.Step(2);
		Assert.True(anim.GetBool("IsSprinting") && steps.clip == sprint && noise._NoiseIndicatorVFX.isPlaying);

		Input0.SetButton("Jump", true);
		Stub.Step(15);
		// While airborne, footsteps stop and the mesh stretches taller than 1.15. After landing,
		// the mesh squashes below 0.95.
		Assert.True(anim.GetBool("Jump") && !anim.GetBool("IsGrounded") && !steps.isPlaying);
		Assert.True(mesh.localScale.y > 1.15f);
		Input0.SetButton("Jump", false);
		Stub.Step(75);
		Assert.True(anim.GetBool("JumpLand") && !anim.GetBool("Jump"));
		Assert.True(mesh.localScale.y < 0.95f);

		AudioSource breath = mover.transform.Find("SprintBreathingSFX").GetComponent<AudioSource>();
		// The breathing loop plays only after about three more seconds of sprinting, and stops
		// again after the sprint ends.
		Assert.False(breath.isPlaying);
		Stub.Step(60 * 3);
		Assert.True(breath.isPlaying);
		Input0.SetButton("Sprint", false);
		Stub.Step(60 * 3);
		Assert.False(breath.isPlaying);
	}

	[Fact]
	public void AudioListenerSitsOnEarsFacingTheCameraOrOnTheBody()
	{
		pcPlayer_AudioListener ears = null, body = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics(inCamYaw: 45f);
			ears = new GameObject("Player").AddComponent<pcPlayer_AudioListener>();
			body = new GameObject("Other").AddComponent<pcPlayer_AudioListener>();
			body._IsCameraDependent = false;
		});
		Stub.Step();
		// A listener on the object named "Player" goes on an "Ears" child that faces the same way
		// as the main camera.
		Transform child = ears.transform.Find("Ears");
		Assert.NotNull(child.GetComponent<AudioListener>());
		Assert.True(Vector3.Distance(Camera.main.transform.forward, child.forward) < 1e-4f);
		Assert.NotNull(body.GetComponent<AudioListener>());
		// Without camera dependence, the listener stays on the object itself and this component
		// turns itself off.
		Assert.False(body.enabled);
	}

	[Fact]
	public void FreezeArmPutsTheArmBackAtItsStartOffset()
	{
		pcPlayer_FreezeArmPosition freeze = null;
		Begin("pcLevel", () =>
		{
			freeze = new GameObject("Player").AddComponent<pcPlayer_FreezeArmPosition>();
			freeze._ArmTransform = new GameObject("Arm").transform;
			freeze._ArmTransform.SetParent(freeze.transform);
			freeze._ArmTransform.localPosition = new Vector3(0.5f, 1f, 0f);
		});
		Stub.Step();
		freeze.transform.SetPositionAndRotation(new Vector3(10, 0, 0), Quaternion.Euler(0, 90, 0));
		freeze._ArmTransform.position = new Vector3(3, 3, 3);
		Stub.Step();
		// The arm goes back to its starting local offset (0.5, 1, 0). With the parent turned 90
		// degrees, local x maps to world -z, so the expected position is (10, 0, 0) + (0, 1, -0.5)
		// = (10, 1, -0.5).
		Assert.True(Vector3.Distance(new Vector3(10, 1, -0.5f), freeze._ArmTransform.position) < 1e-4f);
	}

	[Fact]
	public void FloatingTextFadesInFloatsUpFadesOutAndHides()
	{
		pcPlayer_FloatingText floating = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics();
			floating = new GameObject("Player").AddComponent<pcPlayer_FloatingText>();
			floating._TextPrefab = new GameObject("Text", typeof(TMPro.TextMeshPro));
			floating._TextPrefab.transform.SetParent(floating.transform);
		});
		Stub.Step();
		// The prefab is hidden at start. Say shows its text on a copy, which is the second child,
		// index 1.
		Assert.False(floating._TextPrefab.activeSelf);
		floating.Say("Picked Up: Key");
		TMPro.TextMeshPro text = floating.transform.GetChild(1).GetComponent<TMPro.TextMeshPro>();
		Assert.Equal("Picked Up: Key", text.text);
		Stub.Step(7);
		// The alpha is partway through its fade-in after 7 steps, and full at 60, with the text
		// raised by about 1. The text fades out by step 176 and is hidden at step 186.
		Assert.InRange(text.color.a, 0.3f, 0.5f);
		Stub.Step(53);
		Assert.Equal(1f, text.color.a);
		Assert.InRange(text.transform.localPosition.y, 0.9f, 1.1f);
		Stub.Step(116);
		Assert.InRange(text.color.a, 0.01f, 0.5f);
		Stub.Step(10);
		Assert.False(text.gameObject.activeSelf);
	}

	/// <summary>A player with the vibrator (and its event hooks), a pad with two motors in use, rumble at full amount.</summary>
	static pcPlayer_ControllerVibrator BeginWithVibrator(out Joystick outPad, pcVibrationsDefinition inSprayCleaned = null)
	{
		pcPlayer_ControllerVibrator vib = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics();
			GameObject go = BuildBody();
			vib = go.AddComponent<pcPlayer_ControllerVibrator>();
			go.AddComponent<pcPlayer_ControllerVibratorEventHooks>()._SprayableCleanedVib = inSprayCleaned;
		});
		// The pad is connected after the scene is built, and pressing Use on it makes it the
		// active controller. Vibration amount 1 means the motor values below are read straight
		// from the definition.
		outPad = ReInput.ConnectJoystick("Pad");
		pcConfig.Instance.SetFloat("GAME.VibrationsAmount", 1f);
		Input0.SetButton("Use", true, outPad);
		Stub.Step();
		return vib;
	}

	static pcVibrationsDefinition Rumble(float inDuration)
	{
		pcVibrationsDefinition def = ScriptableObject.CreateInstance<pcVibrationsDefinition>();
		def._Duration = inDuration;
		// The second motor runs at half the first, so a first-motor value of about 0.5 pairs with
		// about 0.25.
		def._SecondMultiplier = 0.5f;
		return def;
	}

	[Fact]
	public void VibrationFollowsTheDefinitionCurvesThenStops()
	{
		pcPlayer_ControllerVibrator vib = BeginWithVibrator(out Joystick pad);
		vib.PlayVribration(Rumble(0.5f));
		Stub.Step(15);
		Assert.InRange(pad.GetVibration(0), 0.45f, 0.55f);
		Assert.InRange(pad.GetVibration(1), 0.2f, 0.3f);
		// After 31 steps a 0.5-second rumble has ended, the vibrator is idle, and the pad motor is
		// back to 0.
		Stub.Step(16);
		Assert.False(vib.IsPlayingVibration);
		Assert.Equal(0f, pad.GetVibration(0));
	}

	[Fact]
	public void VibrationStopsWhenPausedAtLevelEndWithoutPadOrWhenDisabled()
	{
		pcPlayer_ControllerVibrator vib = BeginWithVibrator(out Joystick pad);
		void PlayAndCheckStopped(System.Action inStop)
		{
			// The five-second rumble is still running after 30 steps, so each stop action below is
			// what cuts it off.
			vib.PlayVribration(Rumble(5f));
			Stub.Step(30);
			Assert.True(pad.GetVibration(0) > 0f);
			inStop();
			Stub.Step();
			Assert.Equal(0f, pad.GetVibration(0));
		}
		// A time scale of 0 counts as paused. The scale is set back to 1 so the next checks can
		// run.
		PlayAndCheckStopped(() => Time.timeScale = 0f);
		Time.timeScale = 1f;
		PlayAndCheckStopped(() => pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding()));
		// A Jump press not sent to the pad switches input away from it, which stops the rumble.
		// Pressing Use on the pad restores it for the last case.
		PlayAndCheckStopped(() => Input0.SetButton("Jump", true));
		Input0.SetButton("Use", true, pad);
		PlayAndCheckStopped(() => pcConfig.Instance.SetBool("GAME.VibrationsEnabled", false));
		// With vibrations turned off in config, a new rumble does not start at all.
		vib.PlayVribration(Rumble(5f));
		Assert.False(vib.IsPlayingVibration);
	}

	[Fact]
	public void CleaningASprayableRumblesWithItsDefinition()
	{
		pcVibrationsDefinition def = Rumble(1f);
		pcPlayer_ControllerVibrator vib = BeginWithVibrator(out Joystick pad, def);
		Stub.Step();
		// The cleaned event is sent with a null sprayable. The hooks play the definition given to
		// BeginWithVibrator.
		pcEventSystem.Execute<pcSprayable.ICleaned>((i, d) => i.OnSprayableCleaned(null));
		Stub.Step(30);
		Assert.True(vib.IsPlayingVibration);
		Assert.InRange(pad.GetVibration(0), 0.4f, 0.6f);
	}

	[Fact]
	public void AimCursorFollowsTheStickWithinRadiusOrTheMouseOnTheGround()
	{
		AimCursorMover aim = null;
		Begin("pcLevel", () =>
		{
			BuildLevelBasics();
			new GameObject("Ground", typeof(BoxCollider)) { layer = 8 }.transform.localScale = new Vector3(100, 0.01f, 100);
			aim = new GameObject("AimCursor").AddComponent<AimCursorMover>();
			aim._PlayerTransform = new GameObject("Player").transform;
			aim._AimMesh = new GameObject("AimMesh").transform;
			aim._AimMesh.SetParent(aim.transform);
			aim._MouseCanvas = new GameObject("Canvas").AddComponent<RectTransform>();
			aim._MouseIcon = new GameObject("Icon").AddComponent<RectTransform>();
			aim._MouseMask = 1 << 8;
		});
		Joystick pad = ReInput.ConnectJoystick("Pad");
		Input0.SetAxis("Move Horizontal", 1f, pad);
		Stub.Step(120);
		Assert.Equal(3f, aim.transform.position.x, 2);
		Assert.Equal(Vector3.one, aim._AimMesh.localScale);

		Input0.SetAxis("Move Horizontal", 0f, pad);
		Input0.SetButton("Jump", true);
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-1, 0, 1));
		Stub.Step(120);
		Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
		Assert.True(Vector3.Distance(new Vector3(-1, 0, 1), aim.transform.position) < 0.05f);

		aim.ToggleCursorActive(false);
		Stub.Step(25);
		Assert.Equal(Vector3.zero, aim._AimMesh.localScale);
	}
}
