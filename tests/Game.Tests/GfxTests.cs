// Area 21: graphics options, optimisation and material helpers, on scenes built as their scene files hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class GfxTests : EngineTest
{
	/// <summary>
	/// Shared by all instances. Entries read "&lt;LogType&gt;: &lt;message&gt;", so the asserts
	/// look for strings such as "Log: ...". The list is cleared each time a test instance is
	/// constructed.
	/// </summary>
	static readonly List<string> sLog = new List<string>();

	public GfxTests()
	{
		Application.logMessageReceived += (t, s, l) => sLog.Add(l + ": " + t);
		sLog.Clear();
	}

	/// <summary>Writes config.cfg as the settings menu saves it, then loads a scene holding the engine object with its event system and what inBuild adds.</summary>
	static void Scene(string inConfig, Action inBuild)
	{
		// The config is written before the scene loads so that components read their options on
		// start. Files use lower-case keys under [OPT], [GRAPHICS] or [GAMEPLAY], while tests
		// later set "OPT.SimpleShadows" or "GamePlay.ObjectGlintLevel", so section.key lookups
		// must match regardless of case.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "config.cfg"), inConfig);
		Begin("pcDiner", () =>
		{
			Scenes.BuildEngineObject().AddComponent<pcEventSystem>();
			inBuild();
		});
	}

	static GameObject Put(string inName, Vector3 inPos, GameObject inParent = null, params Type[] inTypes)
	{
		GameObject go = new GameObject(inName, inTypes);
		// The position is set after parenting, so it is a world position even for children.
		if (inParent) go.transform.SetParent(inParent.transform);
		go.transform.position = inPos;
		return go;
	}

	static Material Mat(string inName, Color inColor) => new Material((Shader)null) { name = inName, color = inColor };

	/// <summary>
	/// This reads the per-renderer property block for one material slot, which is where the
	/// components under test write overrides instead of editing shared materials.
	/// </summary>
	static T Block<T>(Renderer inRenderer, int inIndex, Func<MaterialPropertyBlock, T> inGet)
	{
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		inRenderer.GetPropertyBlock(block, inIndex);
		return inGet(block);
	}

	[Fact]
	public void LightOptionTurnsChildLightsOffOrDowngradesTheirShadows()
	{
		Light Rig(string inName, pcOptimize_Light.EOptimizationType inType, LightShadows inShadows)
		{
			GameObject rig = Put(inName, Vector3.zero);
			rig.AddComponent<pcOptimize_Light>()._OptimizationType = inType;
			Light light = Put("Bulb", Vector3.zero, rig).AddComponent<Light>();
			light.shadows = inShadows;
			return light;
		}
		Light off = null, hard = null, none = null, noShadow = null;
		Scene("[OPT]\nlights = true\n", () =>
		{
			off = Rig("Off", pcOptimize_Light.EOptimizationType.DisableLight, LightShadows.Soft);
			hard = Rig("Hard", pcOptimize_Light.EOptimizationType.SetShadowHard, LightShadows.Soft);
			noShadow = Rig("HardNone", pcOptimize_Light.EOptimizationType.SetShadowHard, LightShadows.None);
			none = Rig("None", pcOptimize_Light.EOptimizationType.SetShadowOff, LightShadows.Soft);
		});
		Stub.Step();
		Assert.False(off.enabled);
		// SetShadowHard turns Soft into Hard but leaves None as None. SetShadowOff forces None.
		// DisableLight switches the child light off.
		Assert.Equal((LightShadows.Hard, LightShadows.None, LightShadows.None), (hard.shadows, noShadow.shadows, none.shadows));

		pcConfig.Instance.SetBool(pcOptimize_Light.cConfigKey, false);
		Light later = Rig("Later", pcOptimize_Light.EOptimizationType.DisableLight, LightShadows.Soft);
		Stub.Step();
		// A rig created after the option is turned off leaves its light enabled.
		Assert.True(later.enabled);
	}

	[Fact]
	public void ProximityLightAndParticlesFollowThePlayersDistance()
	{
		Light light = null;
		ParticleSystem sparks = null;
		GameObject player = null;
		Scene("[OPT]\nproximityenabledlights = true\nproximityplayingparticles = true\n", () =>
		{
			player = Put("Player", new Vector3(20f, 0f, 0f));
			player.tag = "Player";
			light = Put("Lamp", Vector3.zero, null, typeof(Light)).GetComponent<Light>();
			light.gameObject.AddComponent<pcOptimize_ProximityEnabledLight>()._Distance = 10f;
			sparks = Put("Sparks", Vector3.zero, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			sparks.gameObject.AddComponent<pcOptimize_ProximityPlayingParticles>()._Distance = 10f;
		});
		// With the player 20 units away and a 10-unit distance, both components switch off. At 9
		// units both come back. Each check waits six frames for the components to update.
		Stub.Step(6);
		Assert.False(light.enabled);
		Assert.False(sparks.isPlaying);
		player.transform.position = new Vector3(9f, 0f, 0f);
		Stub.Step(6);
		Assert.True(light.enabled);
		Assert.True(sparks.isPlaying);
	}

	[Fact]
	public void ProximityOptionsOffDisableThemselves()
	{
		pcOptimize_ProximityEnabledLight light = null;
		pcOptimize_ProximityPlayingParticles sparks = null;
		Scene("", () =>
		{
			light = Put("Lamp", new Vector3(50f, 0f, 0f), null, typeof(Light)).AddComponent<pcOptimize_ProximityEnabledLight>();
			sparks = Put("Sparks", new Vector3(50f, 0f, 0f), null, typeof(ParticleSystem)).AddComponent<pcOptimize_ProximityPlayingParticles>();
		});
		Stub.Step(6);
		// With an empty config both components disable themselves, but they leave the light on and
		// the particles playing.
		Assert.False(light.enabled || sparks.enabled);
		Assert.True(light.GetComponent<Light>().enabled);
		Assert.True(sparks.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void SimpleShadowsSwapRealShadowsForTheProxyFacingTheSunAndBack()
	{
		pcOptimize_SimpleShadows shadows = null;
		MeshRenderer body = null, proxy = null;
		Scene("[OPT]\nsimpleshadows = true\n", () =>
		{
			Light sun = Put("Sun", Vector3.zero, null, typeof(Light)).GetComponent<Light>();
			(sun.type, sun.shadows) = (LightType.Directional, LightShadows.Soft);
			// A yaw of 90 degrees points the sun's horizontal heading along +x.
			sun.transform.rotation = Quaternion.Euler(50f, 90f, 0f);
			GameObject tree = Put("Tree", Vector3.zero);
			body = Put("Body", Vector3.zero, tree, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			proxy = Put("Shadow", Vector3.zero, tree, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			shadows = tree.AddComponent<pcOptimize_SimpleShadows>();
			(shadows._SimplifiedShadow, shadows._FaceTowardsMainLight) = (proxy.gameObject, true);
		});
		Stub.Step();
		Assert.Equal((ShadowCastingMode.Off, ShadowCastingMode.ShadowsOnly), (body.shadowCastingMode, proxy.shadowCastingMode));
		Assert.True(proxy.gameObject.activeSelf);
		// The proxy's forward x of 1 means it faces horizontally along the sun's heading, with the
		// sun's downward pitch dropped.
		Assert.Equal(Vector3.right.x, proxy.transform.forward.x, 3);

		pcConfig.Instance.SetBool("OPT.SimpleShadows", false);
		// Turning the option off restores shadows at once, without a frame step, so the component
		// reacts to the config change itself.
		Assert.Equal(ShadowCastingMode.On, body.shadowCastingMode);
		Assert.False(proxy.gameObject.activeSelf);
	}

	[Fact]
	public void SimpleTerrainMaterialIsBuiltFromTheSplatLayersAndSwappedBack()
	{
		Terrain terrain = null;
		Material original = Mat("TerrainLit", Color.white);
		Texture2D grass = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "Grass" };
		Scene("[OPT]\nterrainmaterial = true\n", () =>
		{
			pcOptimize_GlobalSettings global = Put("Optimize", Vector3.zero).AddComponent<pcOptimize_GlobalSettings>();
			(global._Terrain_SimpleShader_3splat, global._Terrain_SimpleShader_4splat) = (Shader.Find("Simple3"), Shader.Find("Simple4"));
			terrain = Put("Terrain", Vector3.zero).AddComponent<Terrain>();
			terrain.materialTemplate = original;
			// Three layers select the 3-splat shader. Tiling is 1 / tileSize, so 20 gives 0.05 and
			// the default layer's 15 gives 1/15.
			terrain.terrainData = new TerrainData { terrainLayers = new[] { new TerrainLayer { diffuseTexture = grass, tileSize = new Vector2(20f, 20f) }, new TerrainLayer(), new TerrainLayer() } };
			terrain.gameObject.AddComponent<pcOptimize_TerrainMaterial>();
		});
		Stub.Step();
		Material simple = terrain.materialTemplate;
		Assert.Equal("Simple3", simple.shader.name);
		Assert.Same(grass, simple.GetTexture("_Splat_A"));
		Assert.Equal(0.05f, simple.GetFloat("_Tiling_Splat_A"), 4);
		Assert.Equal(1f / 15f, simple.GetFloat("_Tiling_Splat_C"), 4);
		pcConfig.Instance.SetBool(pcOptimize_TerrainMaterial.cConfigKey, false);
		Assert.Same(original, terrain.materialTemplate);
		pcConfig.Instance.SetBool(pcOptimize_TerrainMaterial.cConfigKey, true);
		// Turning the option back on reuses the same built material rather than building a new
		// one.
		Assert.Same(simple, terrain.materialTemplate);
	}

	[Fact]
	public void TreeMaterialOptionSwapsItsSlotAtLoadAndOnChange()
	{
		Material leaves = Mat("Leaves", Color.green), bark = Mat("Bark", Color.gray), cheap = Mat("CheapLeaves", Color.green);
		MeshRenderer tree = null;
		Scene("[OPT]\nidyllicanimejapantreematerial = true\n", () =>
		{
			tree = Put("Tree", Vector3.zero, null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			tree.sharedMaterials = new[] { bark, leaves };
			pcOptimize_IdyllicAnimeJapanTree_Material opt = tree.gameObject.AddComponent<pcOptimize_IdyllicAnimeJapanTree_Material>();
			(opt._NewMaterial, opt._MaterialIndex) = (cheap, 1);
		});
		Stub.Step();
		// Only the slot at _MaterialIndex is replaced, and the original comes back when the option
		// is turned off.
		Assert.Equal(new[] { bark, cheap }, tree.sharedMaterials);
		pcConfig.Instance.SetBool(pcOptimize_IdyllicAnimeJapanTree_Material.cConfigKey, false);
		Assert.Equal(new[] { bark, leaves }, tree.sharedMaterials);
	}

	[Fact]
	public void DistanceDisappearHidesFarObjectsOnceTurnedOnAndHoomanShadowOptionDoesNothing()
	{
		MeshRenderer vase = null;
		Camera cam = null;
		Scene("", () =>
		{
			cam = Put("Main Camera", Vector3.zero, null, typeof(Camera)).GetComponent<Camera>();
			cam.tag = "MainCamera";
			vase = Put("Vase", new Vector3(0f, 0f, 2f), null, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			vase.gameObject.AddComponent<pcOptimize_DisappearAtDistance>();
			vase.gameObject.AddComponent<pcOptimize_Hooman_SimpleShadows>();
		});
		Stub.Step(30);
		Assert.True(vase.enabled);
		// With the options off, even after 30 frames the vase stays visible and neither component
		// adds a child.
		Assert.Equal(0, vase.transform.childCount);
		pcConfig.Instance.SetBool(pcOptimize_DisappearAtDistance.cConfigKey, true);
		cam.transform.position = new Vector3(0f, 0f, -10f);
		Stub.Step(60);
		// Once the option is on, a child copy of the renderer exists. With the camera 12 units
		// away, the original and the copy are both hidden.
		MeshRenderer copy = vase.transform.GetChild(0).GetComponent<MeshRenderer>();
		Assert.False(vase.enabled || copy.enabled);
		cam.transform.position = Vector3.zero;
		Stub.Step(60);
		Assert.True(copy.enabled);
		// Back near the camera, the copy is shown again at full scale.
		Assert.Equal(1f, copy.transform.localScale.x, 3);
	}

	[Fact]
	public void DynamicResolutionStepsDownWhenSlowUpWhenFastAndStopsWhenTurnedOff()
	{
		pcDynamicResolutionScaler scaler = null;
		Text stats = null;
		Scene("[GRAPHICS]\nEnableDynamicResolution = true\n", () =>
		{
			stats = Put("Stats", Vector3.zero, Put("Canvas", Vector3.zero, null, typeof(Canvas)), typeof(Text)).GetComponent<Text>();
			scaler = Put("DynamicResolution", Vector3.zero).AddComponent<pcDynamicResolutionScaler>();
			(scaler._StatsText, scaler._DisplayStats) = (stats, true);
		});
		// The creation message is logged during scene load, before the first frame.
		Assert.Contains("Log: pcDynamicResolutionScaler Created, enabled: True", sLog);
		Stub.FrameRate = 25;
		Stub.Step(30);
		Assert.Equal(0.9f, ScalableBufferManager.widthScaleFactor, 3);
		// At 25 fps the GPU time is 40 ms, so the scale steps down from 1.0 to 0.9, and 0.9 ×
		// 1920x1080 gives 1728x972.
		Assert.StartsWith("Scale: 0.90x0.90\nRes: 1728x972\nGPU: 40.00", stats.text);
		Stub.Step(240);
		// Sustained slow frames keep stepping the scale down until it stops at 0.5.
		Assert.Equal(0.5f, ScalableBufferManager.heightScaleFactor, 3);
		Stub.FrameRate = 60;
		Stub.Step(120);
		// At 60 fps the scale steps back up from 0.5 to 0.6 within 120 frames.
		Assert.Equal(0.6f, ScalableBufferManager.widthScaleFactor, 3);
		Assert.EndsWith("Change: ++++", stats.text);

		pcConfig.Instance.SetBool("GRAPHICS.EnableDynamicResolution", false);
		// Turning the option off hides the stats canvas at once, and the scale returns to 1 over
		// the following frames.
		Assert.False(stats.canvas.gameObject.activeSelf);
		Stub.Step(130);
		Assert.Equal(1f, ScalableBufferManager.widthScaleFactor, 3);
		UnityEngine.Object.Destroy(scaler.gameObject);
		Stub.Step();
		Assert.Contains("Log: pcDynamicResolutionScaler Destroying", sLog);
	}

	/// <summary>A glinting object (a 2-unit box with one material) and its definition with an overlay material and a sparkle particle.</summary>
	static pcObjectGlint Glint(pcObjectGlintScriptableObject inDef)
	{
		GameObject sparkle = Stub.Prefab("Sparkle");
		sparkle.AddComponent<ParticleSystem>();
		(inDef._ExtraMaterialOn, inDef._ExtraMaterial, inDef._ParticlePrefab) = (true, Mat("GlintOverlay", Color.white), sparkle);
		GameObject cup = Put("Cup", Vector3.zero, null, typeof(BoxCollider), typeof(MeshRenderer));
		cup.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 1f);
		cup.GetComponent<MeshRenderer>().sharedMaterial = Mat("Cup", Color.white);
		// The glint reads the overlay material and particle prefab from its definition. The box's
		// 2-unit width is what the sparkle scale is checked against.
		pcObjectGlint glint = cup.AddComponent<pcObjectGlint>();
		glint._GlintDefinition = inDef;
		return glint;
	}

	[Fact]
	public void GlintPulsesAndSparklesByPlayerDistanceAndGlintLevel()
	{
		pcObjectGlintScriptableObject def = ScriptableObject.CreateInstance<pcObjectGlintScriptableObject>();
		pcObjectGlint glint = null;
		GameObject player = null;
		Scene("[GAMEPLAY]\nObjectGlintLevel = 1\n", () =>
		{
			Put("Glints", Vector3.zero).AddComponent<pcObjectGlintManager>();
			glint = Glint(def);
			player = Put("Player", new Vector3(9f, 0f, 0f));
			player.tag = "Player";
		});
		Stub.Step(2);
		MeshRenderer cup = glint.GetComponent<MeshRenderer>();
		Transform sparkle = glint.transform.Find("Object Glint Particle");
		// The overlay is appended as a second material, and slot 0 gets emission 1.
		Assert.Equal(2, cup.sharedMaterials.Length);
		Assert.Equal(1, Block(cup, 0, b => b.GetFloat("_Emission")));
		Assert.True(sparkle.GetComponent<ParticleSystem>().isPlaying);
		// At level 1 the sparkle scale matches the box width of 2, and at level 2 it doubles to 4.
		Assert.Equal(2f, sparkle.localScale.x, 3);

		pcConfig.Instance.SetInt("GamePlay.ObjectGlintLevel", 2);
		Stub.Step(2);
		Assert.Equal(4f, sparkle.localScale.x, 3);
		player.transform.position = new Vector3(40f, 0f, 0f);
		Stub.Step(2);
		Assert.True(sparkle.gameObject.activeSelf);
		pcConfig.Instance.SetInt("GamePlay.ObjectGlintLevel", 1);
		Stub.Step(2);
		// At 40 units the sparkle stays active at level 2 but hides at level 1, so the higher
		// level reaches farther.
		Assert.False(sparkle.gameObject.activeSelf);

		player.transform.position = new Vector3(9f, 0f, 0f);
		pcConfig.Instance.SetInt("GamePlay.ObjectGlintLevel", 0);
		Stub.Step(2);
		Assert.Equal(0, Block(cup, 0, b => b.GetFloat("_Emission")));
		Assert.Equal(0f, Block(cup, 1, b => b.GetColor("_BaseColor").a));
		// Level 0 clears the emission and the overlay's alpha and stops the sparkle, even with the
		// player close.
		Assert.False(sparkle.GetComponent<ParticleSystem>().isPlaying);
	}

	/// <summary>
	/// An empty component whose only use is as a distinct owner key for SetColor and UnsetColor.
	/// </summary>
	sealed class Tinter : MonoBehaviour { }

	[Fact]
	public void MaterialAffectorMultipliesEveryRegisteredTintIntoBothColourNames()
	{
		MeshRenderer pot = null;
		Scene("", () =>
		{
			pot = Put("Pot", Vector3.zero, null, typeof(MeshRenderer), typeof(Tinter), typeof(pcObjectMaterialAffector)).GetComponent<MeshRenderer>();
			pot.sharedMaterials = new[] { Mat("Clay", new Color(1f, 0.5f, 0.5f)), Mat("Glaze", Color.white) };
		});
		Stub.Step();
		pcObjectMaterialAffector affector = pot.GetComponent<pcObjectMaterialAffector>();
		Tinter fire = pot.GetComponent<Tinter>(), soak = pot.gameObject.AddComponent<Tinter>();
		affector.SetColor(fire, Color.red);
		affector.SetColor(soak, new Color(0.5f, 0.5f, 0.5f, 0.2f));
		Stub.Step();
		// Each slot's own colour is multiplied by every registered tint. For Clay, (1, 0.5, 0.5) ×
		// red × 0.5 grey gives (0.5, 0, 0), and alpha stays 1 despite the tint's 0.2.
		Assert.Equal(new Color(0.5f, 0f, 0f, 1f), Block(pot, 0, b => b.GetColor("_Color")));
		Assert.Equal(new Color(0.5f, 0f, 0f, 1f), Block(pot, 1, b => b.GetColor("_BaseColor")));
		affector.UnsetColor(fire);
		Stub.Step();
		// With the red owner removed, only grey remains: (1, 0.5, 0.5) × 0.5 gives (0.5, 0.25,
		// 0.25). _BaseColor carries the same value as _Color.
		Assert.Equal(new Color(0.5f, 0.25f, 0.25f, 1f), Block(pot, 0, b => b.GetColor("_BaseColor")));
	}
}
