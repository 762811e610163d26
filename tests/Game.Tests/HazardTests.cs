/*
 * Tests in-game hazards (fire, soaking, water, explosions, damage, lava, electronics, shattering,
 * kinematic props, mesh denting, collision sounds and special zones). Each test builds a small
 * scene inside a level, steps the simulation with Stub.Step, and then checks component state,
 * playing sounds, live particle systems and the calls a Probe recorded. Crate, Throw and On make
 * half-unit boxes with a rigidbody and a renderer. Room adds an audio listener and a configured
 * fire system. Most tests step a frame or two after the build before they act, so the level has
 * settled first.
 */
using System.Collections.Generic;
using System.Linq;
using PC;
using UnityEngine;
using Xunit;
using static TrashTests;

public class HazardTests : EngineTest
{
	/// <summary>Hears the hazard messages sent to its object and the hazard events.</summary>
	sealed class Probe : MonoBehaviour, ISomethingGotInflamed, ISomethingGotSoaked, IShatterableShattering
	{
		/// <summary>
		/// Holds calls in the order they arrive, and tests compare the whole sequence, so any extra
		/// or reordered call makes the assertion fail.
		/// </summary>
		public List<string> Got = new List<string>();
		/// <summary>
		/// Registration is with the global event system, not with this object. A probe therefore
		/// also hears events raised for other objects, such as "Inflamed Second" or "Soaked Other".
		/// </summary>
		void Awake() { pcEventSystem.Register<ISomethingGotInflamed>(this); pcEventSystem.Register<ISomethingGotSoaked>(this); pcEventSystem.Register<IShatterableShattering>(this); }
		public void OnSomethingGotInflamed(pcFlammable inFlammable) => Got.Add("Inflamed " + inFlammable.name);
		public void OnSomethingGotSoaked(pcWettable inWettable) => Got.Add("Soaked " + inWettable.name);
		public void OnShatterableShattering(pcShatterable_Base inShatterable) => Got.Add("Shattering " + inShatterable.name);
		void MsgGotExtinguished() => Got.Add("Extinguished");
		void MsgTouchedWater(pcWater inWater) => Got.Add("Water");
		void MsgTouchedLava(pcLava inLava) => Got.Add("Lava");
		/// <summary>
		/// The distance factor is printed to one decimal. The explosion test expects "Blast 0.5"
		/// for a target 2.5 units from a radius-5 blast.
		/// </summary>
		void MsgExplosionHit(pcExplosionSystem.CExplosionInstance inExplosion) => Got.Add("Blast " + inExplosion._DistanceMul.ToString("0.0"));
		void MsgDamagableGotDamage(GameObject inAttacker) => Got.Add("Hurt");
		void MsgDamagableDied(GameObject inAttacker) => Got.Add("Died");
	}

	/// <summary>
	/// Adds a MeshRenderer with a white material so that Tint and the material-tinting components
	/// have a renderer to work on.
	/// </summary>
	static Rigidbody Crate(string inName, Vector3 inPos, float inMass = 1f)
	{
		Rigidbody rb = Box(inName, inPos, Vector3.one * 0.5f).AddComponent<Rigidbody>();
		rb.mass = inMass;
		rb.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { color = Color.white };
		return rb;
	}

	/// <summary>
	/// Defaults to mass 5, five times the Crate default, so thrown bodies hit harder than what they
	/// strike unless a mass is given.
	/// </summary>
	static Rigidbody Throw(string inName, Vector3 inFrom, Vector3 inVelocity, float inMass = 5f)
	{
		Rigidbody ball = Crate(inName, inFrom, inMass);
		ball.velocity = inVelocity;
		return ball;
	}

	/// <summary>
	/// Puts the component on a fresh crate, so it always sits on a body that has a rigidbody, a
	/// collider and a renderer.
	/// </summary>
	static T On<T>(string inName, Vector3 inPos) where T : Component => Crate(inName, inPos).gameObject.AddComponent<T>();

	/// <summary>
	/// Reads the property block of material slot 0, so it sees colour overrides applied through
	/// property blocks and not changes to the material asset.
	/// </summary>
	static Color Tint(Component inOn)
	{
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		inOn.GetComponent<Renderer>().GetPropertyBlock(block, 0);
		return block.GetColor("_Color");
	}

	/// <summary>
	/// The effect neither loops nor plays on awake and lasts 0.5 seconds, so spawned effects finish
	/// quickly and tests can check that they are gone.
	/// </summary>
	static GameObject FxPrefab(string inName)
	{
		GameObject prefab = Stub.Prefab(inName);
		ParticleSystem.MainModule main = prefab.AddComponent<ParticleSystem>().main;
		main.loop = main.playOnAwake = false;
		main.duration = main.startLifetime = 0.5f;
		return prefab;
	}

	/// <summary>
	/// Counts only root objects with exactly this name. Pieces still parented under their vase are
	/// not counted, so a count shows how many were released.
	/// </summary>
	static int Named(string inName) => Object.FindObjectsOfType<GameObject>().Count(g => g.name == inName && g.transform.parent == null);

	/// <summary>A level with an audio listener and the fire system, whose fire particle carries a light.</summary>
	static void Room()
	{
		// The fire effect's light starts at intensity 2, which is why the fire tests expect more
		// than 1.5 once the flame has grown. The pool allows at most four fire particles.
		BuildRoom();
		new GameObject("Listener").AddComponent<AudioListener>();
		GameObject fx = FxPrefab("FireFX");
		fx.AddComponent<pcFireParticleVFX>();
		Child<Light>("Light", fx.transform).intensity = 2f;
		pcFireSystem fire = new GameObject("FireSystem").AddComponent<pcFireSystem>();
		fire._FireParticlesPrefab = fx;
		fire._MaxFireParticles = 4;
		fire._FireSFX = Clip("fireloop");
		fire._FlammableInflameSFX = Sfx();
		fire._FlammableExtinguishSFX = Sfx();
	}

	[Fact]
	public void FireSpreadsToItsNeighbourDarkensAndBurnsOut()
	{
		pcFlammable first = null, second = null;
		Probe probe = null;
		Begin("pcLevel", () =>
		{
			Room();
			first = On<pcFlammable>("First", Vector3.zero);
			first.gameObject.AddComponent<pcObjectMaterialAffector>(); // below the flammable, so level updates run first in a frame
			first._FireDuration = 3f;
			probe = first.gameObject.AddComponent<Probe>();
			second = On<pcFlammable>("Second", Vector3.right);
		});
		// Swaps in a clip after the build so the test can check that the inflame sound plays. Only
		// the first clip of the new Sfx is kept for the check.
		AudioClip whoosh = (pcFireSystem.Instance._FlammableInflameSFX = Sfx(Clip("whoosh")))._Clips[0];
		Stub.Step(2);
		first.Inflame();
		pcFireParticleVFX flame = first.GetComponentInChildren<pcFireParticleVFX>();
		Assert.True(Playing(whoosh) && flame.GetComponent<ParticleSystem>().isPlaying);
		// After 60 frames the flame light is near full, the burning crate is darkened to a red
		// channel between 0.1 and 0.6, and the fire loop is near full volume, but the neighbour
		// one unit away has not yet caught.
		Stub.Step(60);
		Assert.True(flame.GetComponentInChildren<Light>().intensity > 1.5f);
		Assert.InRange(Tint(first).r, 0.1f, 0.6f);
		Assert.True(pcFireSystem.Instance.GetComponentInChildren<pcAudioSourceController>().BaseVolume > 0.9f);
		Assert.False(second.IsInflamed);
		// By 150 frames the fire has spread; the probe on First hears Second's event because it
		// listens globally.
		Stub.Step(90);
		Assert.Equal(new[] { "Inflamed First", "Inflamed Second" }, probe.Got);
		// The extinguish message arrives through First's own object, so only it appears in Got.
		Stub.Step(40);
		Assert.True(first.HasExtinguished && !first.IsInflamed);
		Assert.Contains("Extinguished", probe.Got);
	}

	[Fact]
	public void BurningFlammableSwitchedOffAndOnKeepsOneFireEffect()
	{
		pcFlammable pooled = null, unpooled = null;
		Begin("pcLevel", () =>
		{
			Room();
			pooled = On<pcFlammable>("Pooled", Vector3.zero);
			unpooled = On<pcFlammable>("Unpooled", Vector3.right * 5f);
			unpooled._SpawnUnpooledFireParticle = true;
		});
		Stub.Step(2);
		pooled.Inflame();
		unpooled.Inflame();
		// Toggles the component on one and the whole GameObject on the other while both burn. The
		// checks expect a single active fire effect afterwards, not a duplicate from re-enabling.
		pooled.enabled = false;
		pooled.enabled = true;
		unpooled.gameObject.SetActive(false);
		unpooled.gameObject.SetActive(true);
		Stub.Step();
		Assert.Single(pooled.GetComponentsInChildren<pcFireParticleVFX>(), f => f.gameObject.activeInHierarchy);
		// Includes inactive children, so the unpooled flame must not have been respawned beside an
		// old one.
		Assert.Single(unpooled.GetComponentsInChildren<pcFireParticleVFX>(true));
		Assert.True(unpooled.GetComponentInChildren<ParticleSystem>().isPlaying);
		Stub.Step(60);
		Assert.True(unpooled.GetComponentInChildren<Light>().intensity > 1.5f);
	}

	[Fact]
	public void SoakingPutsOutFireTintsAndPlaysOnePooledSplash()
	{
		pcWettable crate = null, other = null;
		AudioClip drip = Clip("drip");
		Begin("pcLevel", () =>
		{
			Room();
			pcWettableSystem system = new GameObject("WetSystem").AddComponent<pcWettableSystem>();
			system._SoakedSFX = drip;
			system._SoakedVFXPrefab = FxPrefab("Drops");
			system._MaxSoakedVFX = 1;
			crate = On<pcWettable>("Crate", Vector3.zero);
			crate._SoakColor = Color.blue;
			crate.gameObject.AddComponent<pcFlammable>();
			other = On<pcWettable>("Other", Vector3.right * 3f);
		});
		// Added after the build; it still receives the flammable's extinguish message because it
		// sits on the same object.
		Probe probe = crate.gameObject.AddComponent<Probe>();
		Stub.Step(2);
		crate.GetComponent<pcFlammable>().Inflame();
		crate.Soak();
		other.Soak();
		// Soaking a burning crate puts the fire out before the soaked event is raised, which gives
		// this exact order.
		Assert.Equal(new[] { "Inflamed Crate", "Extinguished", "Soaked Crate", "Soaked Other" }, probe.Got);
		Assert.True(Playing(drip));
		Stub.Step(2);
		Assert.Equal(Color.blue, Tint(crate));
		// With a pool of one soaked effect and two soaks, the test expects the one playing Drops
		// effect to be at the crate, the first object soaked.
		Assert.Equal(crate.transform.position, Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name.StartsWith("Drops") && p.isPlaying).transform.position);
	}

	[Fact]
	public void WaterDousesSoaksAndFloatsWhatFallsIn()
	{
		pcFlammable crate = null;
		Rigidbody opted = null;
		Begin("pcLevel", () =>
		{
			Room();
			pcPrefabLibrary library = new GameObject("Library").AddComponent<pcPrefabLibrary>();
			library._WaterSplashVFX = FxPrefab("Splash");
			library._WaterSplashSmallVFX = FxPrefab("SmallSplash");
			library._WaterSplashSFX = new[] { Clip("splash") };
			// The pool's top face is at y = 0 (centre −10, height 20). Removing the floor lets
			// both crates drop from y = 0.6 into the water.
			Box("Pool", new Vector3(0f, -10f, 0f), new Vector3(20f, 20f, 20f), null, true).AddComponent<pcWater>();
			Object.Destroy(GameObject.Find("Floor"));
			crate = On<pcFlammable>("Crate", Vector3.up * 0.6f);
			crate.gameObject.AddComponent<pcWettable>();
			opted = Crate("Opted", new Vector3(4f, 0.6f, 0f));
			opted.gameObject.AddComponent<pcWaterFloatable>()._FloatOnWater = false;
		});
		Probe probe = crate.gameObject.AddComponent<Probe>();
		Rigidbody body = crate.GetComponent<Rigidbody>();
		// Gravity stays off for the first 125 frames so nothing enters the water before the crate
		// is lit.
		body.useGravity = opted.useGravity = false;
		Stub.Step(125);
		crate.Inflame();
		body.useGravity = opted.useGravity = true;
		Stub.Step(120);
		// Only the first four calls are checked, because more may follow while the crate stays in
		// the water.
		Assert.Equal(new[] { "Inflamed Crate", "Extinguished", "Soaked Crate", "Water" }, probe.Got.Take(4));
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Splash"));
		// The floating crate must have slowed and stay above −1.5, while the opted-out crate, with
		// _FloatOnWater false, sinks below −3.
		Assert.True(body.velocity.y > -1f && body.position.y > -1.5f);
		Assert.True(opted.position.y < -3f);
	}

	[Fact]
	public void KilledExplosivePushesReleasesHitsAndIgnitesWhatIsInRange()
	{
		AudioClip boom = Clip("boom");
		Rigidbody near = null, far = null, held = null;
		pcDamagable barrel = null, hooman = null;
		pcFlammable straw = null;
		Begin("pcLevel", () =>
		{
			Room();
			pcExplosionScriptableObject blast = ScriptableObject.CreateInstance<pcExplosionScriptableObject>();
			blast._ParticleSystemPrefab = FxPrefab("Boom");
			blast._SFX = Sfx(boom);
			new GameObject("Explosions").AddComponent<pcExplosionSystem>()._ExplosionDefinitions = new[] { blast };
			barrel = On<pcDamagable>("Barrel", Vector3.zero);
			pcExplosive explosive = barrel.gameObject.AddComponent<pcExplosive>();
			explosive._Radius = 5f;
			explosive._PushForce = 10f;
			explosive._ExplodeOnKilled = true;
			near = Crate("Near", new Vector3(2f, 0.25f, 0f));
			far = Crate("Far", new Vector3(8f, 0.25f, 0f));
			held = Crate("Held", new Vector3(-2f, 0.25f, 0f));
			// Held stays kinematic until a collision. The test expects the blast to release it and
			// push it away along −x.
			held.gameObject.AddComponent<CRigidBodyKinematicUntilCollison>();
			// Hooman (2.5 units) and Straw (4 units) are inside the radius of 5, and Far (8 units)
			// is outside it.
			hooman = On<pcDamagable>("Hooman", new Vector3(0f, 0.25f, 2.5f));
			straw = On<pcFlammable>("Straw", new Vector3(0f, 0.25f, -4f));
		});
		Probe probe = hooman.gameObject.AddComponent<Probe>();
		Stub.Step(2);
		barrel.DealDamage(1000f, null);
		// All three calls arrive during DealDamage itself, before any frame is stepped: the hurt,
		// then the blast hit, then the straw catching.
		Assert.Equal(new[] { "Hurt", "Blast 0.5", "Inflamed Straw" }, probe.Got);
		Assert.Equal(50f, hooman._Health, 1);
		Assert.True(Playing(boom));
		Stub.Step();
		// The push shows up after one step as motion away from the barrel, with lift and spin.
		Assert.True(near.velocity.x > 1f && near.velocity.y > 0f && near.angularVelocity.sqrMagnitude > 0f);
		Assert.True(!held.isKinematic && held.velocity.x < -1f);
		Assert.Equal(Vector3.zero, far.velocity);
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Boom"));
		Stub.Step(90);
		Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Boom"));
		// Calling the died handler again must not set off a second blast.
		barrel.GetComponent<pcExplosive>().MsgDamagableDied(null);
		Assert.Single(probe.Got, g => g.StartsWith("Blast"));
	}

	[Fact]
	public void DamageHurtsThenKillsOnceAndTheListenersReact()
	{
		pcDamagable target = null, rammed = null, lit = null;
		GameObject lamp = null;
		AudioClip crunch = Clip("crunch");
		Begin("pcLevel", () =>
		{
			Room();
			target = On<pcDamagable>("Target", Vector3.zero);
			// Health 10: the first 4 damage leaves 6, the next 6 kills, and the third hit must not
			// cause a second Died.
			target._Health = 10f;
			target._OnKilledSFX = Sfx(crunch);
			target._OnKilledVFX = FxPrefab("Debris");
			lamp = new GameObject("Lamp");
			// The list has a null entry, and the test still expects the lamp to be disabled on
			// death.
			target.gameObject.AddComponent<pcOnDamageKilled_DisableGOs>()._GameObjects = new[] { lamp, null };
			target.gameObject.AddComponent<pcOnDamageKilled_SpreadPanic>();
			rammed = On<pcDamagable>("Rammed", new Vector3(5f, 0.25f, 0f));
			rammed._CollisionKill = true;
			// Lit sits inside the Beam trigger, and after 60 frames of light damage its health is
			// expected to be between 78 and 82.
			lit = On<pcDamagable_DamageByLight>("Lit", new Vector3(10f, 0.25f, 0f)).gameObject.AddComponent<pcDamagable>();
			Box("Beam", new Vector3(10f, 1f, 0f), new Vector3(2f, 2f, 2f), null, true).AddComponent<pcTriggerDealingLightDamage>();
		});
		Probe probe = target.gameObject.AddComponent<Probe>();
		Stub.Step(2);
		target.DealDamage(4f, null);
		Assert.Equal(new[] { "Hurt" }, probe.Got);
		target.DealDamage(6f, null);
		target.DealDamage(6f, null);
		Assert.Equal(new[] { "Hurt", "Died" }, probe.Got);
		Assert.True(Playing(crunch) && target.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.False(lamp.activeSelf);

		// The ram starts two units from Rammed at 8 units per second, so the hit lands within the
		// stepped frames, and _CollisionKill lets it kill.
		Throw("Ram", new Vector3(3f, 0.25f, 0f), new Vector3(8f, 0f, 0f));
		Stub.Step(60);
		Assert.True(rammed.IsDead);
		Assert.InRange(lit._Health, 78f, 82f);
	}

	[Fact]
	public void LavaThrowsThePlayerUpAndBurnsWhatTouchesIt()
	{
		Rigidbody crate = null;
		AudioClip sizzle = Clip("sizzle");
		Rig rig = Level(r =>
		{
			pcLava lava = Box("Lava", new Vector3(0f, 0f, 6f), new Vector3(4f, 0.4f, 4f), null, true).AddComponent<pcLava>();
			lava._BurnSFX = Sfx(sizzle);
			GameObject burn = FxPrefab("Burn");
			burn.AddComponent<pcLavaBehavior>();
			// Holds up to four burn effects and reuses spawned ones when the pool is full.
			lava._BurnVFXPool = CGameObjectStaticPool.AddPoolToGameObject(lava.gameObject, burn, 4, true, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned);
			crate = Crate("Crate", new Vector3(1f, 1f, 6f));
		});
		Probe probe = crate.gameObject.AddComponent<Probe>();
		Stub.Step(40);
		// A crate dropped onto the lava is thrown upward and receives a single lava message, with
		// a burn effect near it.
		Assert.True(crate.position.y > 1f);
		Assert.Equal(new[] { "Lava" }, probe.Got);
		Assert.Contains(Object.FindObjectsOfType<pcLavaBehavior>(), b => (b.transform.position - crate.position).magnitude < 3f);
		Assert.True(Playing(sizzle));

		// Holds forward input and records the player's highest point, since the bounce off the
		// lava is brief.
		Pad.SetAxis("Move Vertical", 1f);
		float top = 0f;
		for (int i = 0; i < 90; i++) { Stub.Step(); top = Mathf.Max(top, rig.Player.transform.position.y); }
		Assert.True(top > 1f, "peak " + top);
		Stub.Step(200);
		// Once nothing touches the lava for a while, every burn effect has been returned.
		Assert.Empty(Object.FindObjectsOfType<pcLavaBehavior>());
	}

	[Fact]
	public void ElectronicsBreakOnTheFirstSprayBlobOnly()
	{
		pcElectric tv = null;
		Begin("pcLevel", () =>
		{
			Room();
			tv = On<pcElectric>("TV", Vector3.up * 0.5f);
			// The TV's box is 0.5 wide, and the test expects it to grow by 15% to 0.575 after the
			// first blob.
			tv._GrowCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			tv._BreakSFX = Sfx();
			tv._BreakVFX = new ParticleSystem[0];
			Vfx("Sparks", tv.transform);
		});
		// Builds a blob 0.3 units in front of or behind the TV, close enough to touch its
		// half-unit box.
		void Blob(float inZ) => Stub.Build(() =>
		{
			pcPlayer_Tool_Sprayer_Blob blob = Box("Blob", new Vector3(0f, 0.5f, inZ), Vector3.one * 0.2f, null, true).AddComponent<pcPlayer_Tool_Sprayer_Blob>();
			blob.gameObject.AddComponent<Rigidbody>().useGravity = false;
			blob._myPopVFX = Child<Transform>("Pop", blob.transform).gameObject;
			blob._PopSFX = Sfx();
		});
		Stub.Step();
		Blob(0.3f);
		Stub.Step(70);
		Material screen = tv.GetComponent<MeshRenderer>().material;
		Assert.Equal(tv._BreakColor, screen.color);
		Assert.True(tv.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.Equal(0.5f * 1.15f, tv.transform.localScale.x, 3);
		// Resets the screen colour so that a second break would show. The second blob must leave
		// it white, and all blobs must be gone.
		screen.color = Color.white;
		Blob(-0.3f);
		Stub.Step(10);
		Assert.Equal(Color.white, screen.color);
		Assert.Empty(Object.FindObjectsOfType<pcPlayer_Tool_Sprayer_Blob>());
	}

	/// <summary>
	/// Three rigidbody pieces under one root, one required hit, two trash items to spill and at
	/// least two loot spawns.
	/// </summary>
	static pcSimpleShatterable Vase(Vector3 inPos, GameObject inTrash, GameObject inLoot)
	{
		pcSimpleShatterable vase = On<pcSimpleShatterable>("Vase", inPos);
		vase._ShatterObjectRoot = Child<Transform>("Pieces", vase.transform).gameObject;
		for (int i = 0; i < 3; i++) Box("Piece", Vector3.zero, Vector3.one * 0.2f, vase._ShatterObjectRoot.transform).AddComponent<Rigidbody>();
		vase._OptionalExtraAudio = Sfx();
		vase._NumberOfHitsRequired = 1;
		vase.gameObject.AddComponent<pcCollisionFXObject>();
		pcTrashContainer spill = vase.gameObject.AddComponent<pcTrashContainer>();
		spill._TrashPrefab = inTrash;
		spill._TrashCount = 2;
		pcOnShatter_SpawnObjects loot = vase.gameObject.AddComponent<pcOnShatter_SpawnObjects>();
		loot._Prefabs = new[] { inLoot };
		loot._SpawnCountMin = 2;
		return vase;
	}

	[Fact]
	public void ShatterableBreaksOnTheSecondHardHitAndSpillsItsContents()
	{
		GameObject junk = Stub.Prefab("Junk"), coin = Stub.Prefab("Coin");
		coin.AddComponent<Rigidbody>().useGravity = false;
		AudioClip crash = Clip("crash");
		pcSimpleShatterable vase = null, urn = null;
		pcLevelPenaltySystem penalties = null;
		Begin("pcLevel", () =>
		{
			Room();
			penalties = new GameObject("Penalties").AddComponent<pcLevelPenaltySystem>();
			penalties._PenaltySFX = Sfx();
			pcCollisionFXManager fx = new GameObject("CollisionFX").AddComponent<pcCollisionFXManager>();
			fx._DefaultCollsionFX = ScriptableObject.CreateInstance<pcCollisionFXDefinitionScriptableObject>();
			fx._DefaultCollsionFX._AudioClips = new[] { crash };
			vase = Vase(new Vector3(0f, 0.25f, 0f), junk, coin);
			// Kinematic so the impacts do not knock the vase away.
			vase.GetComponent<Rigidbody>().isKinematic = true;
			urn = Vase(new Vector3(10f, 0.25f, 0f), junk, coin);
			// Early is thrown during the build and Litter is tagged Trash. With one hit required,
			// the test still expects the vase intact after the first ball and broken after the
			// second.
			Throw("Early", new Vector3(1f, 0.25f, 0f), new Vector3(-20f, 0f, 0f), 0.4f);
		});
		Probe probe = new GameObject("Probe").AddComponent<Probe>();
		Stub.Step(40);
		Throw("Litter", new Vector3(0f, 0.25f, -1f), new Vector3(0f, 0f, 20f)).tag = "Trash";
		Throw("Ball", new Vector3(-1f, 0.25f, 0f), new Vector3(20f, 0f, 0f), 0.4f);
		Stub.Step(20);
		Assert.False(vase.HasShattered);
		Throw("Ball", new Vector3(0f, 0.25f, 1f), new Vector3(0f, 0f, -20f), 0.4f);
		Stub.Step(10);
		Assert.False(vase.gameObject.activeSelf);
		// Three pieces are released to the root, plus two junk and two coins. The coins have no
		// gravity, so they stay where they spawned.
		Assert.Equal(new[] { 3, 2, 2 }, new[] { Named("Piece"), Named("Junk(Clone)"), Named("Coin(Clone)") });
		Assert.Equal(1, penalties._PenaltyCount);
		Assert.Equal(new[] { "Shattering Vase" }, probe.Got);
		Assert.True(Playing(crash));

		// Breaks the urn without a collision, and it still adds a second penalty.
		urn.ReduceHealth(1f);
		Assert.True(urn.HasShattered);
		Assert.Equal(2, penalties._PenaltyCount);
	}

	[Fact]
	public void KinematicPropWakesOnceOnAHardHitWithAnUpwardPush()
	{
		Rigidbody prop = null;
		UnityEngine.AI.NavMeshObstacle obstacle = null;
		Begin("pcLevel", () =>
		{
			Room();
			new GameObject("Settings").AddComponent<pcGameSettings>();
			prop = Crate("Prop", new Vector3(0f, 0.25f, 0f));
			prop.gameObject.AddComponent<CRigidBodyKinematicUntilCollison>();
			obstacle = prop.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
			// A slow nudge during the build must leave the prop kinematic.
			Throw("Nudge", new Vector3(-0.55f, 0.25f, 0f), new Vector3(0.5f, 0f, 0f), 1f);
		});
		Stub.Step(30);
		Assert.True(prop.isKinematic);
		// A rock falling onto the prop wakes it. Its obstacle and wake component are switched off,
		// and it gets an upward and sideways push.
		Throw("Rock", new Vector3(0f, 0.8f, 0f), new Vector3(1f, -3f, 0f), 1f);
		Stub.Step(4);
		Assert.False(prop.isKinematic || obstacle.enabled || prop.GetComponent<CRigidBodyKinematicUntilCollison>().enabled);
		Assert.True(prop.velocity.y > 2f && prop.velocity.x > 1f, prop.velocity.ToString());
	}

	[Fact]
	public void FastHitsDentTheMeshNearTheImpactOncePerSecond()
	{
		pcDeformMeshOnCollision car = null;
		// Eight cube corners at ±0.5: bit 0 of i picks x, bit 1 picks y and bit 2 picks z. For
		// example, i = 5 gives (0.5, −0.5, 0.5).
		Mesh shared = new Mesh { vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray() };
		Begin("pcLevel", () =>
		{
			Room();
			car = Child<pcDeformMeshOnCollision>("Car", null);
			car.transform.position = Vector3.up;
			car._MeshFilter = car.gameObject.AddComponent<MeshFilter>();
			car._MeshFilter.sharedMesh = shared;
			car.gameObject.AddComponent<MeshCollider>().sharedMesh = shared;
			car._PlayerOnly = false;
			car._ForceMul = 0.3f;
		});
		Stub.Step(70);
		// At 2 units per second the hit is too slow to dent, so the −x face stays at −0.5.
		Throw("Slow", new Vector3(-0.8f, 1f, 0f), new Vector3(2f, 0f, 0f)).useGravity = false;
		Stub.Step(10);
		Assert.Equal(-0.5f, car._MeshFilter.mesh.vertices.Min(v => v.x));
		// A fast hit from +x moves that face in to between 0.4 and 0.49. The shared mesh stays
		// untouched, so the dent lands on an instance that is also given to the collider.
		Throw("Fast", new Vector3(1.3f, 1f, 0f), new Vector3(-8f, 0f, 0f)).useGravity = false;
		Stub.Step(10);
		Vector3[] dented = car._MeshFilter.mesh.vertices;
		Assert.InRange(dented.Max(v => v.x), 0.4f, 0.49f);
		Assert.Equal(-0.5f, dented.Min(v => v.x));
		Assert.Equal(-0.5f, shared.vertices.Min(v => v.x));
		Assert.Same(car._MeshFilter.mesh, car.GetComponent<MeshCollider>().sharedMesh);
		// A third hit within the same second must leave the vertices unchanged.
		Throw("Again", new Vector3(0f, 1f, 1.3f), new Vector3(0f, 0f, -8f)).useGravity = false;
		Stub.Step(10);
		Assert.Equal(dented, car._MeshFilter.mesh.vertices);
	}

	[Fact]
	public void ImpactsAndTriggersPlayTheirSoundsOnceTheLevelHasSettled()
	{
		AudioClip thud = Clip("thud"), chime = Clip("chime");
		Begin("pcLevel", () =>
		{
			Room();
			pcCollisionFXManager fx = new GameObject("CollisionFX").AddComponent<pcCollisionFXManager>();
			fx._DefaultCollsionFX = ScriptableObject.CreateInstance<pcCollisionFXDefinitionScriptableObject>();
			fx._DefaultCollsionFX._AudioClips = new[] { thud };
			// Early lands during the build, and Visitor falls into the doorway then too. Neither
			// plays a sound.
			On<pcCollisionFXObject>("Early", Vector3.up);
			pcCollisionFXTrigger bell = Box("Doorway", new Vector3(5f, 1f, 0f), new Vector3(2f, 2f, 2f), null, true).AddComponent<pcCollisionFXTrigger>();
			bell._Definition = ScriptableObject.CreateInstance<pcCollisionFXDefinitionScriptableObject>();
			bell._Definition._AudioClips = new[] { chime };
			Crate("Visitor", new Vector3(5f, 3f, 0f));
		});
		Stub.Step(100);
		Assert.False(Playing(thud) || Playing(chime));
		// Late is spawned after the level has settled and falls onto the floor. It must play a 3D
		// thud at a small fraction of the sound-effect volume.
		On<pcCollisionFXObject>("Late", new Vector3(0f, 4f, 3f));
		Stub.Step(60);
		AudioSource played = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip == thud);
		Assert.True(played.isPlaying && played.spatialBlend == 1f);
		Assert.InRange(played.volume / pcSoundManager.Instance.SfxVolumeFloat, 0.04f, 0.07f);
		Stub.Step(60);
		// A second visitor entering the doorway after the level has settled rings the chime.
		Crate("Visitor2", new Vector3(5f, 3f, 0f));
		Stub.Step(40);
		Assert.True(Playing(chime));
	}

	[Fact]
	public void ZonesBonkSlideSpikeAndLightenWhatEntersThem()
	{
		Rigidbody bonk = null, slider = null, hooman = null;
		Rig rig = Level(r =>
		{
			bonk = Crate("Bonk", new Vector3(0f, 0.25f, 2.5f));
			// A 5-unit trigger gives the bonkable a wide reach, and walking the player into it
			// should knock the crate up and along +z.
			BoxCollider reach = bonk.gameObject.AddComponent<BoxCollider>();
			reach.isTrigger = true;
			reach.size = Vector3.one * 5f;
			bonk.gameObject.AddComponent<pcBonkable>();
			Box("Ice", new Vector3(20f, 1f, 0f), new Vector3(6f, 2f, 6f), null, true).AddComponent<pcSlipperyZone>();
			slider = Crate("Slider", new Vector3(20f, 0.25f, 0f));
			hooman = Crate("Hooman", new Vector3(21f, 0.5f, 1f));
			// Hooman floats as a trigger inside the ice zone, and the test expects the zone to set
			// it moving.
			hooman.tag = "pcHooman";
			hooman.useGravity = false;
			hooman.GetComponent<Collider>().isTrigger = true;
			Box("Spikes", new Vector3(-10f, 0.2f, 0f), new Vector3(2f, 0.4f, 2f), null, true).AddComponent<pcSpikePlayerZone>();
			Box("Moon", new Vector3(10f, 2f, 0f), new Vector3(4f, 4f, 4f), null, true).AddComponent<pcClimb_LowGravityZone>();
		});
		Pad.SetAxis("Move Vertical", 1f);
		Stub.Step(30);
		Pad.SetAxis("Move Vertical", 0f);
		Assert.True(bonk.velocity.y > 1f && bonk.velocity.z > 0.5f, bonk.velocity.ToString());
		// The slider starts at 0.5 and must speed up past 1 on the ice.
		slider.velocity = new Vector3(0.5f, 0f, 0f);
		Stub.Step(30);
		Assert.True(slider.velocity.x > 1f && hooman.velocity.magnitude > 0.5f);

		// Gravity becomes −4 inside the low-gravity zone, returns to −9.81 once the player leaves,
		// and the spike zone throws the player upward and plays the damaged effect.
		ECM2.Character character = rig.Player.GetComponent<ECM2.Character>();
		rig.Player.transform.position = new Vector3(10f, 0f, 0f);
		Stub.Step(80);
		Assert.Equal(-4f, character.gravity.y, 3);
		rig.Player.transform.position = Vector3.zero;
		Stub.Step(80);
		Assert.Equal(-9.81f, character.gravity.y, 3);
		rig.Player.transform.position = new Vector3(-10f, 0f, 0f);
		Stub.Step(20);
		Assert.True(rig.Player.transform.position.y > 1.5f && rig.Player.GetComponent<pcPlayer>()._PlayerDamagedVFX.isPlaying);
	}
}
