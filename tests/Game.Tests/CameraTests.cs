/*
 * Drives camera, depth-of-field, view-blocking fade, photo mode, skybox and post-processing zone
 * behaviours through small scenes built inside Begin callbacks. Each test then advances the scene
 * with Stub.Step and checks transforms, volume values and material property blocks. Shared
 * builders make the tagged main camera, a kinematic capsule player and unit box colliders, so each
 * expected distance follows from the positions passed to them. Photo-mode tests press Rewired
 * buttons through Press, while mouse axes go through the engine Input class.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class CameraTests : EngineTest
{
	/// <summary>
	/// Player 0 receives every simulated button and movement axis in these tests.
	/// </summary>
	static Player Input0 => ReInput.players.GetPlayer(0);

	/// <summary>Reads the folder pcPhotoMode writes to (built once per process from persistentDataPath).</summary>
	class PhotoFolder : pcPhotoMode { public static string Path => ScreenshotsPath; }

	/// <summary>A child volume whose profile holds a depth of field, as the camera prefabs carry it.</summary>
	static void AddDOFVolume(GameObject inCam)
	{
		// The camera behaviours are expected to write focusDistance into this DepthOfField; the
		// volume sits under the camera object, where they look for it.
		VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
		profile.components.Add(ScriptableObject.CreateInstance<DepthOfField>());
		GameObject volume = new GameObject("PostProcess");
		volume.transform.SetParent(inCam.transform);
		volume.AddComponent<Volume>().sharedProfile = profile;
	}

	static GameObject MainCamera(Vector3 inPos)
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		cam.transform.position = inPos;
		return cam;
	}

	static GameObject BuildPlayer(Vector3 inPos)
	{
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.transform.position = inPos;
		// The kinematic body lets tests teleport the player by setting its position; the two-unit
		// capsule, centred one unit up, spans y 0 to 2 above inPos.
		player.AddComponent<Rigidbody>().isKinematic = true;
		CapsuleCollider col = player.AddComponent<CapsuleCollider>();
		col.height = 2f; col.center = Vector3.up;
		return player;
	}

	static GameObject Box(string inName, Vector3 inPos, bool inTrigger = false, int inLayer = 0)
	{
		// A BoxCollider defaults to a unit cube, so a box at z 3.5 has its near face at z 3; the
		// layer lets masks such as 1 << 9 pick it out.
		GameObject box = new GameObject(inName) { layer = inLayer };
		box.transform.position = inPos;
		box.AddComponent<BoxCollider>().isTrigger = inTrigger;
		return box;
	}

	[Fact]
	public void CameraControllerFocusesOnItsTargetUntilDisabled()
	{
		pcCameraController_Base cam = null;
		Transform target = null;
		Begin("pcLevel", () =>
		{
			GameObject go = MainCamera(Vector3.zero);
			AddDOFVolume(go);
			cam = go.AddComponent<pcCameraController_Base>();
			// A target at (0,3,4) is sqrt(9 + 16) = 5 from the camera at the origin, the focus
			// distance the first assertion expects.
			cam._DOFTarget = target = new GameObject("Target").transform;
			target.position = new Vector3(0, 3, 4);
		});
		PC.ICameraController controller = Camera.main.GetComponent<PC.ICameraController>();
		Assert.Equal(5f, controller.GetDOF().focusDistance.value, 3);
		target.position = new Vector3(0, 0, 7);
		Stub.Step();
		Assert.Equal(7f, cam.DOF.focusDistance.value, 3);
		// Once disabled, moving the target to z 9 must leave the focus at 7.
		controller.ToggleEnabled(false);
		target.position = new Vector3(0, 0, 9);
		Stub.Step();
		Assert.Equal(7f, cam.DOF.focusDistance.value, 3);
		Assert.Same(cam.transform, controller.GetTransform());
	}

	[Fact]
	public void AutofocusEasesToTheWallAheadAndSnapsToTheTarget()
	{
		CCameraSetDOFToLookPoint look = null;
		CCameraSetDOFToTarget toTarget = null;
		Begin("pcLevel", () =>
		{
			// The wall's near face is at z 3, three units ahead of the look camera at the origin
			// facing +z, and the mask below limits the look ray to layer 9.
			Box("Wall", new Vector3(0, 0, 3.5f), inLayer: 9);
			look = MainCamera(Vector3.zero).AddComponent<CCameraSetDOFToLookPoint>();
			AddDOFVolume(look.gameObject);
			look._LayerMask = 1 << 9;
			GameObject other = new GameObject("CutsceneCam");
			AddDOFVolume(other);
			toTarget = other.AddComponent<CCameraSetDOFToTarget>();
			toTarget._DOFTarget = new GameObject("Target").transform;
			toTarget._DOFTarget.position = new Vector3(4, 0, 0);
		});
		// The target-driven camera focuses at once on its target 4 units along x; the look-point
		// camera eases, near 5 after 30 steps and exactly 3 after 60.
		Assert.Equal(4f, toTarget.DOF.focusDistance.value, 3);
		Stub.Step(30);
		Assert.InRange(look.DOF.focusDistance.value, 4.9f, 5.2f);
		Stub.Step(30);
		Assert.Equal(3f, look.DOF.focusDistance.value, 3);
	}

	[Fact]
	public void EnteringACameraZoneMakesItsCameraLive()
	{
		CinemachineVirtualCamera a = null, b = null;
		GameObject player = null;
		Begin("pcLevel", () =>
		{
			GameObject main = MainCamera(Vector3.zero);
			main.AddComponent<CinemachineBrain>();
			player = BuildPlayer(Vector3.zero);
			foreach (float x in new[] { 0f, 20f })
			{
				// Scaled to 10 units, the zones cover x -5 to 5 and 15 to 25, so the player at x
				// 20 stands only in the second.
				GameObject zone = Box("Zone", new Vector3(x, 0, 0), inTrigger: true);
				zone.transform.localScale = new Vector3(10, 10, 10);
				CinemachineVirtualCamera vcam = new GameObject("VCam").AddComponent<CinemachineVirtualCamera>();
				vcam.transform.position = new Vector3(x, 5, -5);
				zone.AddComponent<pcCameraZone>()._MyCam = vcam;
				if (x == 0f) a = vcam; else b = vcam;
			}
		});
		Stub.Step(2);
		player.transform.position = new Vector3(20, 0, 0);
		Stub.Step(3);
		// The entered zone's camera wins with priority 9999, the other drops to 0, and the brain
		// puts the main camera at the winner's position.
		Assert.Equal(9999, b.Priority);
		Assert.Equal(0, a.Priority);
		Assert.Equal(new Vector3(20, 5, -5), Camera.main.transform.position);
	}

	/// <summary>Camera at z -10 looking at the player at the origin; a wall with a clip-threshold material at inWallZ.</summary>
	static pcFadeObjectWhenBlockingPlayerView_URP BeginWithFader(float inWallZ, Material inMat)
	{
		pcFadeObjectWhenBlockingPlayerView_URP wall = null;
		Begin("pcLevel", () =>
		{
			Scenes.BuildEngineObject();
			pcCamera_FadeObjectsWhenBlockingPlayerView fading = MainCamera(new Vector3(0, 1, -10)).AddComponent<pcCamera_FadeObjectsWhenBlockingPlayerView>();
			fading._FadingShader = Shader.Find("PC/Dither");
			fading._PlayerSphereRadiusMul = 1f;
			BuildPlayer(Vector3.zero);
			// With inWallZ at -5 the wall sits on the line from the camera at (0,1,-10) to the
			// player at the origin; a positive z puts it behind the player.
			GameObject go = Box("Wall", new Vector3(0, 1, inWallZ));
			go.AddComponent<MeshRenderer>().sharedMaterial = inMat;
			wall = go.AddComponent<pcFadeObjectWhenBlockingPlayerView_URP>();
		});
		return wall;
	}

	static Material ClipMaterial()
	{
		Material mat = new Material(Shader.Find("PC/Lit"));
		mat.SetFloat("_AlphaClipTreshold", 0f);
		mat.SetVector("_PlayerViewPosition", Vector4.zero);
		return mat;
	}

	static float Block(Component inWall, string inProperty = "_AlphaClipTreshold")
	{
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		inWall.GetComponent<Renderer>().GetPropertyBlock(block, 0);
		// For _BaseColor the alpha channel is returned, as transparent materials fade by it; any
		// other property is read as a float from the first material's block.
		return inProperty == "_BaseColor" ? block.GetColor(inProperty).a : block.GetFloat(inProperty);
	}

	[Fact]
	public void WallBetweenCameraAndPlayerFadesOutAndBackIn()
	{
		pcFadeObjectWhenBlockingPlayerView_URP wall = BeginWithFader(-5f, ClipMaterial());
		Renderer rend = wall.GetComponent<Renderer>();
		// A blocking wall with an alpha-clip material gets the dither shader set on the camera
		// fader as its shared material.
		Assert.Equal("PC/Dither", rend.sharedMaterial.shader.name);
		Stub.Step(31);
		// The threshold is about 0.4 after 31 steps and settles at 0.8, and the block also carries
		// the player's viewport position from the main camera.
		Assert.InRange(Block(wall), 0.35f, 0.45f);
		Stub.Step(40);
		Assert.Equal(0.8f, Block(wall), 3);
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		rend.GetPropertyBlock(block, 0);
		Assert.Equal((Vector4)Camera.main.WorldToViewportPoint(Vector3.zero), block.GetVector("_PlayerViewPosition"));

		// At z 5 the wall is behind the player, so the threshold must fall back to 0.
		wall.transform.position = new Vector3(0, 1, 5);
		Stub.Step(61);
		Assert.Equal(0f, Block(wall), 3);
	}

	[Fact]
	public void TransparentMaterialsFadeByAlphaAndFadingObeysConfigAndPauses()
	{
		Material mat = new Material(Shader.Find("Universal Render Pipeline/Lit"));
		// With the transparent keyword the material keeps its URP Lit shader and fades through
		// _BaseColor alpha, down to 0.25.
		mat.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
		pcFadeObjectWhenBlockingPlayerView_URP wall = BeginWithFader(-5f, mat);
		Assert.Equal("Universal Render Pipeline/Lit", wall.GetComponent<Renderer>().sharedMaterial.shader.name);
		Stub.Step(70);
		Assert.Equal(0.25f, Block(wall, "_BaseColor"), 3);

		// Turning the fader off mid-gameplay brings the wall back to full alpha.
		pcCamera_FadeObjectsWhenBlockingPlayerView.Instance.ToggleEnabledMidGameplay(false);
		Stub.Step(70);
		Assert.Equal(1f, Block(wall, "_BaseColor"), 3);

		// The static toggle writes the config key, and a fader added afterwards starts disabled.
		pcCamera_FadeObjectsWhenBlockingPlayerView.ToggleIsObjectFadingEnabled(false);
		Assert.False(pcConfig.Instance.GetBool("GAME.EnableObjectsFadingWhenObstructingPlayerView", true));
		Assert.False(pcCamera_FadeObjectsWhenBlockingPlayerView.IsObjectFadingEnabled);
		pcCamera_FadeObjectsWhenBlockingPlayerView late = new GameObject("Cam2").AddComponent<pcCamera_FadeObjectsWhenBlockingPlayerView>();
		Assert.False(late.enabled);
	}

	/// <summary>A level with HUD canvases, a player, a camera on a Cinemachine brain with a DOF volume, and photo mode.</summary>
	static pcPhotoMode BeginWithPhotoMode(out Canvas outHud, out Canvas outTouch, out GameObject outPlayer)
	{
		pcPhotoMode photo = null;
		Canvas hud = null, touch = null;
		GameObject player = null;
		Begin("pcLevel", () =>
		{
			Scenes.BuildEngineObject();
			new GameObject("pcSoundManager").AddComponent<pcSoundManager>();
			GameObject cam = MainCamera(new Vector3(0, 1, -10));
			cam.AddComponent<CinemachineBrain>();
			AddDOFVolume(cam);
			cam.AddComponent<pcCameraController_Base>();
			player = BuildPlayer(Vector3.zero);
			// The 10 degree pitch lets the movement test check that photo mode leaves this
			// rotation as it was.
			player.transform.rotation = Quaternion.Euler(10, 0, 0);
			// The statue's near face is at z -4, six units in front of the camera at z -10, and
			// _FocusMask picks out its layer 9.
			Box("Statue", new Vector3(0, 1, -3.5f), inLayer: 9);
			hud = new GameObject("HUD").AddComponent<Canvas>();
			// The toggle test expects this Ignore Raycast canvas to stay enabled while the HUD
			// canvas is hidden.
			touch = new GameObject("Touch") { layer = LayerMask.NameToLayer("Ignore Raycast") }.AddComponent<Canvas>();
			photo = new GameObject("PhotoMode").AddComponent<pcPhotoMode>();
			photo._PhotoCanvas = new GameObject("PhotoCanvas", typeof(CanvasGroup)).AddComponent<Canvas>();
			photo._TakeScreenshotWhiteout = new GameObject("Whiteout").AddComponent<CanvasGroup>();
			photo._DefaultModeCanvasInstructions = new GameObject("DefaultHelp");
			photo._MovePlayerModeCanvasInstructions = new GameObject("MoveHelp");
			photo._FocusMask = 1 << 9;
			photo._FocusSFX = AudioClip.Create("Focus", 44100, 1, 44100, false);
		});
		outHud = hud; outTouch = touch; outPlayer = player;
		Stub.Step();
		return photo;
	}

	static void Press(string inAction)
	{
		// The button is held for one step and released on the next, so both press and release are
		// seen on separate steps.
		Input0.SetButton(inAction, true);
		Stub.Step();
		Input0.SetButton(inAction, false);
		Stub.Step();
	}

	[Fact]
	public void PhotoModeTogglesOnAndRestoresEverythingOnExit()
	{
		BeginWithPhotoMode(out Canvas hud, out Canvas touch, out GameObject player);
		// Photo mode locks the cursor and must restore this unlocked state on exit.
		Cursor.lockState = CursorLockMode.None;
		Press("Photomode Toggle");
		Assert.True(pcPhotoMode.IsPhotomodeActive);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(hud.enabled);
		Assert.True(touch.enabled);
		Assert.False(Camera.main.GetComponent<CinemachineBrain>().enabled);
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate());

		Press("Photomode Toggle");
		Assert.False(pcPhotoMode.IsPhotomodeActive);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(hud.enabled);
		Assert.True(Camera.main.GetComponent<CinemachineBrain>().enabled);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);

		// Without a player the mode still opens and closes.
		Object.Destroy(player);
		Press("Photomode Toggle");
		Assert.True(pcPhotoMode.IsPhotomodeActive);
		Press("Photomode Toggle");
		Assert.Equal(1f, Time.timeScale);

		// Pausing closes photo mode, and with the time scale already at 0 the toggle must not open
		// it.
		Press("Photomode Toggle");
		Press("Pause");
		Assert.False(pcPhotoMode.IsPhotomodeActive);
		Time.timeScale = 0f;
		Press("Photomode Toggle");
		Assert.False(pcPhotoMode.IsPhotomodeActive);
	}

	[Fact]
	public void PhotoModeMovesTheCameraThenThePlayerAndPutsThemBack()
	{
		BeginWithPhotoMode(out _, out _, out GameObject player);
		Transform cam = Camera.main.transform;
		Press("Photomode Toggle");
		Input0.SetAxis("Move Vertical", 1f);
		Input.SetAxis("Mouse X", 1f);
		Stub.Step(30);
		Input.SetAxis("Mouse X", 0f);
		Input0.SetAxis("Move Vertical", 0f);
		// Thirty steps of full forward input move the camera from z -10 to about -7.5, and the
		// mouse turns it 20 to 25 degrees in yaw.
		Assert.InRange(cam.eulerAngles.y, 20f, 25f);
		Assert.InRange(cam.position.z, -7.6f, -7.4f);

		// Select moves control to the player: horizontal move, DPad Up lifting it to about y 2.5,
		// and mouse yaw, with the pitch kept at 10.
		Press("Select");
		Input0.SetAxis("Move Horizontal", 1f);
		Input0.SetButton("DPad Up", true);
		Input.SetAxis("Mouse X", 1f);
		Stub.Step(30);
		Assert.InRange(player.transform.position.y, 2.4f, 2.6f);
		Assert.InRange(player.transform.eulerAngles.y, 20f, 25f);
		Assert.Equal(10f, player.transform.eulerAngles.x, 2);

		Input0.SetAxis("Move Horizontal", 0f);
		Input0.SetButton("DPad Up", false);
		Press("Photomode Toggle");
		Assert.False(pcPhotoMode.IsPhotomodeActive);
		// Leaving photo mode returns camera and player to their starting positions.
		Assert.Equal(new Vector3(0, 1, -10), cam.position);
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.Equal(10f, player.transform.eulerAngles.x, 2);
	}

	[Fact]
	public void PhotoModeFocusesOnWhatItAimsAtOrOnThePlayer()
	{
		pcPhotoMode photo = BeginWithPhotoMode(out _, out _, out _);
		DepthOfField dof = Camera.main.GetComponent<pcCameraController_Base>().DOF;
		Press("Photomode Toggle");
		Press("Use");
		// Use focuses on the statue 6 units ahead and plays the focus clip through an AudioSource
		// in the scene.
		Assert.Equal(6f, dof.focusDistance.value, 3);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == photo._FocusSFX && a.isPlaying);

		Press("Select");
		Press("Use");
		// After Select the focus follows the player, sqrt(1 + 100) ≈ 10.05 from the camera.
		Assert.Equal(Vector3.Distance(new Vector3(0, 1, -10), Vector3.zero), dof.focusDistance.value, 3);
	}

	[Fact]
	public void ConfirmTakesAScreenshotOnlyAfterTheFirstSecond()
	{
		pcPhotoMode photo = BeginWithPhotoMode(out _, out _, out _);
		// Shots are counted against a starting total because the folder path is built once per
		// process, so it may already hold files.
		int Shots() => Directory.GetFiles(PhotoFolder.Path, "Screenshot_*.png").Length;
		int before = Shots();
		Press("Photomode Toggle");
		// A Confirm right after opening writes nothing, but after 60 more steps one new file must
		// appear.
		Press("Confirm");
		Assert.Equal(before, Shots());

		Stub.Step(60);
		Press("Confirm");
		Assert.Equal(before + 1, Shots());
		Stub.Step();
		Assert.Equal(1f, photo._TakeScreenshotWhiteout.alpha);
		Assert.True(pcPhotoMode.HasAnyPhotos());
	}

	[Fact]
	public void SkyboxCameraFollowsTheMainCameraScaledDown()
	{
		GameObject sky = null, main = null;
		Begin("pcLevel", () =>
		{
			main = MainCamera(new Vector3(40, 0, 40));
			main.AddComponent<UniversalAdditionalCameraData>();
			sky = new GameObject("SkyboxCamera", typeof(Camera), typeof(UniversalAdditionalCameraData));
			sky.transform.position = new Vector3(0, 100, 0);
			pcSkyboxCamera skybox = sky.AddComponent<pcSkyboxCamera>();
			skybox._SetupCameraSettingsOnAwake = true;
			skybox._BackgroundLayer = 1 << 10;
		});
		// The skybox camera becomes the base: main turns into an overlay in its stack, the skybox
		// draws only layer 10, and main stops drawing that layer.
		Assert.Equal(CameraRenderType.Overlay, main.GetComponent<UniversalAdditionalCameraData>().renderType);
		Assert.Contains(main.GetComponent<Camera>(), sky.GetComponent<UniversalAdditionalCameraData>().cameraStack);
		Assert.Equal(1 << 10, sky.GetComponent<Camera>().cullingMask);
		Assert.Equal(0, main.GetComponent<Camera>().cullingMask & (1 << 10));

		main.transform.SetPositionAndRotation(new Vector3(240, 0, 40), Quaternion.Euler(0, 90, 0));
		Stub.Step();
		// Moving main 200 units along x moves the skybox 2 units from (0,100,0), a scale of one
		// hundredth, and the skybox copies main's rotation.
		Assert.True(Vector3.Distance(new Vector3(2, 100, 0), sky.transform.position) < 1e-4f);
		Assert.True(Quaternion.Angle(main.transform.rotation, sky.transform.rotation) < 0.01f);
	}

	[Fact]
	public void PostProcessingZoneFadesItsVolumeInAndOut()
	{
		Volume volume = null;
		GameObject player = null;
		Begin("pcLevel", () =>
		{
			player = BuildPlayer(new Vector3(-20, 0, 0));
			GameObject zone = Box("Zone", Vector3.zero, inTrigger: true);
			zone.transform.localScale = new Vector3(10, 10, 10);
			zone.AddComponent<pcPostProcessingZone>();
			volume = new GameObject("Volume").AddComponent<Volume>();
			// The zone is expected to switch its child volume to global and hold its weight at 0
			// until the player enters.
			volume.isGlobal = false;
			volume.transform.SetParent(zone.transform);
		});
		Stub.Step(2);
		Assert.True(volume.isGlobal);
		Assert.Equal(0f, volume.weight);
		player.transform.position = Vector3.zero;
		// Inside the 10-unit trigger the weight reaches about half after 31 steps and 1 after 62;
		// leaving fades it back to 0 over another 62.
		Stub.Step(31);
		Assert.InRange(volume.weight, 0.4f, 0.6f);
		Stub.Step(31);
		Assert.Equal(1f, volume.weight);
		player.transform.position = new Vector3(-20, 0, 0);
		Stub.Step(62);
		Assert.Equal(0f, volume.weight);
	}
}
