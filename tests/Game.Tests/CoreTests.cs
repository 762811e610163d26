/*
 * Exercises the event bus, the central and per-level update loops, and a set of small scene
 * behaviours: timed destruction and pooling, delayed activation, attaching, followers, trigger and
 * collision relays, trackers, fall recovery, and mode or platform filters. Most tests build their
 * scene through Level, which adds a pcEventSystem before the test's own objects. They then step
 * the scene with Stub.Step and compare counters, transforms or activity flags with hand-worked
 * values. Static state such as the sandbox flag or Application.platform is set before Level builds
 * the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class CoreTests : EngineTest
{
	/// <summary>
	/// Never unregisters, so N shows how the bus treats duplicate registrations.
	/// </summary>
	class EndHandler : ILevelEndingEvent { public int N; public void OnLevelEnding() => N++; }
	/// <summary>
	/// Removes itself inside the callback, which shows whether removal during Execute skips the
	/// handler registered after it.
	/// </summary>
	class OneShotHandler : ILevelEndingEvent { public int N; public void OnLevelEnding() { N++; pcEventSystem.Unregister<ILevelEndingEvent>(this); } }
	public class Counter : pcMonoBehaviour { public int N; public override void pcUpdate() => N++; }
	public class LevelCounter : pcLevelMonoBehavior
	{
		public int Starts, Updates, Ends;
		public override void OnLevelStart() => Starts++;
		public override void OnLevelUpdate() => Updates++;
		public override void OnLevelEnd() => Ends++;
	}
	/// <summary>
	/// Deactivates its own object during OnLevelEnd; the test still expects that end to be counted
	/// once.
	/// </summary>
	public class QuittingCounter : LevelCounter { public override void OnLevelEnd() { base.OnLevelEnd(); gameObject.SetActive(false); } }
	public class Receiver : MonoBehaviour { public int N; public void MsgGone(GameObject inGO) => N++; }

	/// <summary>A level scene: the event system and whatever inBuild adds.</summary>
	static void Level(Action inBuild) => Begin("pcLevel", () => { new GameObject("pcEventSystem").AddComponent<pcEventSystem>(); inBuild(); });

	static GameObject Go(string inName, Vector3 inPos = default, Transform inParent = null)
	{
		GameObject go = new GameObject(inName);
		// Parenting with worldPositionStays false and then setting position makes inPos a world
		// position whatever the parent.
		go.transform.SetParent(inParent, false);
		go.transform.position = inPos;
		return go;
	}

	static void Press(string inAction)
	{
		Rewired.ReInput.players.GetPlayer(0).SetButton(inAction, true); Stub.Step();
		Rewired.ReInput.players.GetPlayer(0).SetButton(inAction, false); Stub.Step();
	}

	[Fact]
	public void EventBusCallsEveryRegistrationOfTheType()
	{
		EndHandler h = new EndHandler();
		// With no level loaded, the call with null data logs two errors, and the overload without
		// data throws NullReferenceException.
		pcEventSystem.Execute<ILevelEndingEvent>(null, (i, d) => i.OnLevelEnding());
		Assert.Equal(2, Errors.Count);
		Assert.Throws<NullReferenceException>(() => pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding()));

		pcEventSystem second = null;
		Level(() => second = Go("Second").AddComponent<pcEventSystem>());
		// The second pcEventSystem disables itself and the first stays the instance.
		Assert.False(second.enabled);
		Assert.True(pcEventSystem.HasInstance && pcEventSystem.Instance != second);
		pcEventSystem.Register<ILevelEndingEvent>(h);
		// The same handler registered twice is called twice per Execute, and its
		// IConfigSettingChanged registration adds nothing, so N goes from 0 to 2.
		pcEventSystem.Register<ILevelEndingEvent>(h);
		pcEventSystem.Register<IConfigSettingChanged>(h);
		pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding());
		Assert.Equal(2, h.N);
		// Unregister removes only one of the two registrations, so the next Execute adds 1, giving
		// 3.
		pcEventSystem.Unregister<ILevelEndingEvent>(h);
		pcEventSystem.Execute<ILevelEndingEvent>(null, (i, d) => i.OnLevelEnding());
		Assert.Equal(3, h.N);

		OneShotHandler once = new OneShotHandler();
		EndHandler after = new EndHandler();
		pcEventSystem.Register<ILevelEndingEvent>(once);
		pcEventSystem.Register<ILevelEndingEvent>(after);
		// Both handlers must run once, even though the first removes itself during dispatch.
		pcEventSystem.Execute<ILevelEndingEvent>(null, (i, d) => i.OnLevelEnding());
		Assert.Equal((1, 1), (once.N, after.N));
	}

	[Fact]
	public void CentralUpdateRunsEachEnabledBehaviourOncePerFrame()
	{
		Counter c = null, off = null;
		Level(() => { c = Go("A").AddComponent<Counter>(); off = Go("B").AddComponent<Counter>(); off.enabled = false; });
		// Ten steps give the enabled counter 10 calls and the disabled one none, and disabling
		// stops further counting.
		Stub.Step(10);
		Assert.Equal((10, 0), (c.N, off.N));
		c.enabled = false;
		Stub.Step(5);
		Assert.Equal(10, c.N);
	}

	[Fact]
	public void LevelUpdateStartsOncePausesWithTheMenuAndEndsWithTheLevel()
	{
		LevelCounter c = null, quitter = null;
		Level(() =>
		{
			Go("EventSystem").AddComponent<EventSystem>();
			pcLevelPauseMenu menu = Go("PauseMenu").AddComponent<pcLevelPauseMenu>();
			Go("Canvas", default, menu.transform).AddComponent<Canvas>();
			quitter = Go("Quitter").AddComponent<QuittingCounter>();
			c = Go("Counter").AddComponent<LevelCounter>();
		});
		Stub.Step(3);
		// Three steps give one start and two updates.
		Assert.Equal((1, 2), (c.Starts, c.Updates));
		Press("Pause");
		Assert.True(pcLevelPauseMenu.IsShowing);
		// Level updates stop while the pause menu shows, so after unpausing the count is only 4.
		Stub.Step(3);
		Press("Pause");
		Assert.False(pcLevelPauseMenu.IsShowing);
		Assert.Equal(4, c.Updates);

		// After the level-ending event the counter ends once and takes no more updates, and the
		// self-deactivating quitter still records its end.
		pcEventSystem.Execute<ILevelEndingEvent>((i, d) => i.OnLevelEnding());
		Stub.Step(3);
		Assert.Equal((1, 4, 1), (c.Starts, c.Updates, c.Ends));
		Assert.Equal(1, quitter.Ends);
		Assert.False(pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate());
	}

	[Fact]
	public void DestroySelfShrinksCallsBackThenIsDestroyedOrReturnedToItsPool()
	{
		pcDestroySelfAfterDelay d = null; Receiver r = null; CGameObjectStaticPool pool = null;
		GameObject prefab = Stub.Prefab("Splash");
		// The pooled prefab has a delay of 1 at scale 3; the puff below has a delay of 2 and
		// shrinks from scale 2.
		prefab.AddComponent<pcDestroySelfAfterDelay>()._Delay = 1;
		prefab.transform.localScale = Vector3.one * 3;
		Level(() =>
		{
			r = Go("Receiver").AddComponent<Receiver>();
			d = Go("Puff").AddComponent<pcDestroySelfAfterDelay>();
			d.transform.localScale = Vector3.one * 2;
			d._Delay = 2; d._ShrinkScaleToZero = true;
			// AddPersistentCall is not public on UnityEventBase, so reflection adds a persistent
			// call that targets Receiver.MsgGone.
			typeof(UnityEventBase).GetMethod("AddPersistentCall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d._OnDestroyCallback, new object[] { r, "MsgGone" });
			pool = CGameObjectStaticPool.AddPoolToGameObject(Go("Pool"), prefab, 1, true, true, CGameObjectStaticPool.EFullBehvior.ReturnNull);
		});
		GameObject splash = pool.SpawnInactive();
		splash.SetActive(true);
		Stub.Step(91);
		Assert.Equal(1f, d.transform.localScale.x, 1);
		Assert.Equal(0, r.N);
		// After 91 steps the pooled splash is deactivated and reset to scale 3 instead of
		// destroyed, and the pool hands the same object out again.
		Assert.False(splash.activeSelf);
		Assert.Equal(Vector3.one * 3, splash.transform.localScale);
		Assert.Same(splash, pool.SpawnInactive());
		// Thirty-one more steps pass the puff's delay: it is destroyed and MsgGone has run once.
		Stub.Step(31);
		Assert.True(d == null && r.N == 1);
	}

	[Fact]
	public void DelayedActionsFireOnceAfterTheirDelayThenDisable()
	{
		GameObject on = null, off = null; Light light = null; int calls = 0;
		CActivateGameObjectsOnAwake act = null; CStartCallbacks now = null;
		Level(() =>
		{
			(on, off, light) = (Go("On"), Go("Off"), Go("Lamp").AddComponent<Light>());
			on.SetActive(false); light.enabled = false;
			act = Go("Act").AddComponent<CActivateGameObjectsOnAwake>();
			// The array holds a null entry next to the real object, and activation waits 3 frames.
			act._GameObjects = new[] { on, null }; act._Type = CActivateGameObjectsOnAwake.EDelayType.Frames; act._FrameDelay = 3;
			CDeactivateGameObjectsOnAwake de = Go("De").AddComponent<CDeactivateGameObjectsOnAwake>();
			de._GameObjects = new[] { off }; de._TimeDelay = 0.1f;
			CEnableComponentsOnAwake en = Go("En").AddComponent<CEnableComponentsOnAwake>();
			en._Components = new Behaviour[] { light }; en._Type = CEnableComponentsOnAwake.EDelayType.Frames; en._FrameDelay = 1;
			(now = Go("Now").AddComponent<CStartCallbacks>())._CallBacks = new UnityEvent();
			now._CallBacks.AddListener(() => calls++);
		});
		Stub.Step(2);
		// After 2 steps only the one-frame light enable and the start callback have fired, and an
		// error containing "can BREAK" has been logged.
		Assert.True(!on.activeSelf && light.enabled && off.activeSelf && calls == 1);
		Assert.Contains(Errors, e => e.Contains("can BREAK"));
		Stub.Step(5);
		Assert.True(on.activeSelf && calls == 1);
		// Five steps later the 3-frame and 0.1 delays have run, the callback is still at 1, and
		// act and now have disabled themselves.
		Assert.False(off.activeSelf || act.enabled || now.enabled);
	}

	[Fact]
	public void AttachDetachAndForceApplyOnce()
	{
		GameObject parent = null, onAwake = null, onStart = null, loose = null; Rigidbody rb = null;
		Level(() =>
		{
			parent = Go("Parent", new Vector3(5, 0, 0));
			parent.transform.localScale = Vector3.one * 2;
			CAttachToGameObjectOnAwake a = (onAwake = Go("OnAwake", Vector3.one)).AddComponent<CAttachToGameObjectOnAwake>();
			// Both options take effect in Awake, so right after Begin the child sits at the
			// parent's origin with lossy scale 2.
			a._Parent = parent; a._ResetLocalPositionToZero = true; a._ApplyParentScale = true;
			(onStart = Go("OnStart", new Vector3(0, 3, 0))).AddComponent<CAttachToGameObjectOnStart>()._Parent = parent;
			(loose = Go("Loose", default, parent.transform)).AddComponent<CDetachGameObjectOnStart>();
			rb = Go("Thrown").AddComponent<Rigidbody>();
			rb.useGravity = false;
			CApplyForceOnStart f = rb.gameObject.AddComponent<CApplyForceOnStart>();
			// VelocityChange with force 3 along (0,0,5) must give velocity (0,0,3), so the length
			// of the direction has no effect.
			f._Direction = new Vector3(0, 0, 5); f._Force = 3; f._ForceMode = ForceMode.VelocityChange;
		});
		Assert.Same(parent.transform, onAwake.transform.parent);
		Assert.Equal((Vector3.zero, Vector3.one * 2), (onAwake.transform.localPosition, onAwake.transform.lossyScale));
		Stub.Step(2);
		// After two steps the Start attach keeps the world position (0,3,0), and the Start detach
		// has cleared the parent.
		Assert.True(onStart.transform.parent == parent.transform && loose.transform.parent == null);
		Assert.Equal((new Vector3(0, 3, 0), new Vector3(0, 0, 3)), (onStart.transform.position, rb.velocity));
	}

	[Fact]
	public void AwakeSetupHidesKeepsAndRandomizes()
	{
		GameObject kids = null, self = null, kept = null; MeshRenderer mr = null, childMr = null, colored = null; SpriteRenderer sprite = null;
		Level(() =>
		{
			kids = Go("Kids");
			Go("A", default, kids.transform); Go("B", default, kids.transform);
			// The children go inactive while the parent itself stays active.
			kids.AddComponent<CDisableChildrenOnAwake>();
			mr = Go("Mesh").AddComponent<MeshRenderer>();
			childMr = Go("Child", default, mr.transform).AddComponent<MeshRenderer>();
			// Only this object's own renderer is disabled; its child's renderer stays enabled.
			mr.gameObject.AddComponent<CDisableRenderedOnAwake>();
			(self = Go("Self")).AddComponent<CDisableSelfOnAwake>();
			(kept = Go("Kept")).AddComponent<CDontDestroyOnLoad>();
			colored = Go("Colored").AddComponent<MeshRenderer>();
			// A material on a null shader still holds a colour, which must become one of the two
			// listed.
			colored.sharedMaterial = new Material((Shader)null);
			colored.gameObject.AddComponent<CRandomizeMaterialColorOnAwake>()._Colors = new[] { Color.red, Color.blue };
			sprite = Go("Sprite").AddComponent<SpriteRenderer>();
			CRandomlyFlipSpriteComponenetOnAwake flip = sprite.gameObject.AddComponent<CRandomlyFlipSpriteComponenetOnAwake>();
			flip._FlipX = false; flip._FlipY = true;
		});
		Assert.False(kids.transform.GetChild(0).gameObject.activeSelf || kids.transform.GetChild(1).gameObject.activeSelf);
		Assert.True(kids.activeSelf && childMr.enabled);
		Assert.False(mr.enabled || self.activeSelf || sprite.flipX);
		Assert.Contains(colored.sharedMaterial.color, new[] { Color.red, Color.blue });
		// Loading another scene destroys the self-disabled object and keeps the DontDestroyOnLoad
		// one.
		Begin("pcDiner");
		Assert.True(kept != null && self == null);
	}

	[Fact]
	public void FollowersTrackTheirTargets()
	{
		Transform target = null, exact = null, leash = null, ahead = null, smooth = null, spin = null, plane = null; LineRenderer line = null;
		T Follow<T>(string inName, Vector3 inPos = default) where T : Component => Go(inName, inPos).AddComponent<T>();
		Level(() =>
		{
			Follow<Camera>("Camera", new Vector3(0, 5, -10)).tag = "MainCamera";
			target = Go("Target").transform;
			FollowObject e = Follow<FollowObject>("Exact"), l = Follow<FollowObject>("Leash", Vector3.left), a = Follow<FollowObject>("Ahead");
			e._ObjectToFollow = l._ObjectToFollow = a._ObjectToFollow = target;
			// Starting at (-1,0,0), the leash follower trails the target at (4,0,0) by its string
			// of 2 and ends at (2,0,0).
			l._FollowMode = FollowObject.FollowMode.DrawString; l._StringDistance = 2;
			// The look-ahead follower is expected at the target plus this direction: (4,0,0) + up
			// = (4,1,0).
			a._FollowMode = FollowObject.FollowMode.LookAhead; a._LookAheadDirection = Vector3.up;
			(exact, leash, ahead) = (e.transform, l.transform, a.transform);
			FollowObjectSmooth s = Follow<FollowObjectSmooth>("Smooth");
			(s._ObjectToFollow, smooth) = (target, s.transform);
			CRotateObject r = Follow<CRotateObject>("Spin");
			(r._Speed, spin) = (60, r.transform);
			plane = Follow<CCameraFacingPlane>("Plane").transform;
			line = Follow<LineRenderer>("Line");
			CLineRendererHelper h = line.gameObject.AddComponent<CLineRendererHelper>();
			(h._StartPoint, h._EndPoint) = (target, ahead);
		});
		Stub.Step();
		target.position = new Vector3(4, 0, 0);
		// Sixty steps in all: the smooth follower ends within 0.1 of x 4, and the spinner at speed
		// 60 reaches 60 degrees of yaw.
		Stub.Step(59);
		Assert.Equal((new Vector3(4, 0, 0), new Vector3(2, 0, 0), new Vector3(4, 1, 0)), (exact.position, leash.position, ahead.position));
		Assert.InRange(smooth.position.x, 3.9f, 4f);
		Assert.Equal(60f, spin.eulerAngles.y, 1);
		Assert.Equal(Camera.main.transform.forward, plane.forward);
		// The line's points are read from LineRenderer's private m_Positions field and must equal
		// the target and the look-ahead follower.
		Assert.Equal(new[] { target.position, ahead.position }, (Vector3[])typeof(LineRenderer).GetField("m_Positions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(line));
	}

	/// <summary>A trigger box with inRelay on it, and kinematic bodies (tag, layer) that move into it on frame 2.</summary>
	static GameObject[] Visitors(Action<GameObject> inRelay, params (string tag, int layer)[] inVisitors)
	{
		GameObject[] v = new GameObject[inVisitors.Length];
		Level(() =>
		{
			GameObject zone = Go("Zone");
			zone.AddComponent<BoxCollider>().isTrigger = true;
			inRelay(zone);
			for (int i = 0; i < v.Length; i++)
			{
				// Visitors start 10, 20, 30 units along x, clear of the unit trigger at the
				// origin, and all move into it after the first step.
				v[i] = Go("Visitor" + i, new Vector3(10 * (i + 1), 0, 0));
				(v[i].tag, v[i].layer) = inVisitors[i];
				v[i].AddComponent<BoxCollider>();
				v[i].AddComponent<Rigidbody>().isKinematic = true;
			}
		});
		Stub.Step();
		foreach (GameObject go in v) go.transform.position = Vector3.zero;
		Stub.Step(3);
		return v;
	}

	[Fact]
	public void TriggerRelayFiresForObjectsPassingTheTagAndLayerFilters()
	{
		List<string> entered = new List<string>();
		Visitors(z =>
		{
			CTriggerCallbacks relay = z.AddComponent<CTriggerCallbacks>();
			relay._FilterByTag = true; relay._ExcludeTags.Add("Enemy");
			relay._FilterByLayer = true; relay._LayerMask = 1 << 8;
			relay._OnTriggerEnter.AddListener(c => entered.Add(c.name));
		}, ("Player", 0), ("Enemy", 0), ("Player", 8), ("Player", 3));
		// Visitor1 is dropped for its excluded Enemy tag and Visitor2 for layer 8, the masked
		// layer; the other two enter.
		Assert.Equal(new[] { "Visitor0", "Visitor3" }, entered);
	}

	[Fact]
	public void CollisionRelayFiltersByLayer()
	{
		List<string> hits = new List<string>();
		Level(() =>
		{
			CCollisionCallbacks relay = Go("Floor").AddComponent<CCollisionCallbacks>();
			relay.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
			// Only the layer-0 crate is recorded; the ghost on the masked layer 8 is left out.
			relay._FilterByLayer = true; relay._LayerMask = 1 << 8;
			relay._OnCollisionEnter.AddListener(c => hits.Add(c.gameObject.name));
			foreach ((string name, int layer, float x) in new[] { ("Crate", 0, -3f), ("Ghost", 8, 3f) })
			{
				GameObject box = Go(name, new Vector3(x, 2, 0));
				box.layer = layer;
				box.AddComponent<BoxCollider>();
				box.AddComponent<Rigidbody>();
			}
		});
		Stub.Step(60);
		Assert.Equal(new[] { "Crate" }, hits);
	}

	[Fact]
	public void TrackersCountTouchingObjectsAndDropDeactivatedOnes()
	{
		CCollisionTracker objects = null; CCollisionTracker_RigidBodies bodies = null;
		GameObject[] v = Visitors(z =>
		{
			// The zone is 2 by 4 by 6, so its smallest half-extent, 1, is the expected minimum
			// bound radius.
			z.GetComponent<BoxCollider>().size = new Vector3(2, 4, 6);
			objects = z.AddComponent<CCollisionTracker>();
			objects._FilterByLayer = true; objects._LayerMask = 1 << 8;
			bodies = z.AddComponent<CCollisionTracker_RigidBodies>();
		}, ("Untagged", 8), ("Untagged", 8), ("Untagged", 0));
		// Here the object tracker counts only the two layer-8 visitors, while the body tracker
		// counts all three.
		Assert.Equal((2, 3), (objects._CollidingObjects.Count, bodies._CollidingRBs.Count));
		v[0].SetActive(false);
		Stub.Step();
		// The deactivated visitor leaves both trackers on the next step.
		Assert.Equal(new[] { v[1] }, objects._CollidingObjects);
		Assert.Equal(2, bodies._CollidingRBs.Count);
		Assert.Equal(1f, objects.GetMinBoundRadius());
	}

	[Fact]
	public void FallenObjectIsPutBackAboveTheGround()
	{
		Rigidbody rb = null;
		Level(() =>
		{
			Go("Ground").AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);
			rb = Go("Crate", new Vector3(3, -20, 2)).AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.velocity = Vector3.down * 5;
			rb.gameObject.AddComponent<CPreventObjectFromFallingUnderground>();
		});
		Stub.Step();
		// The ground's top face is at y 0.5, and the crate is expected at y 5.5, five above it,
		// with its velocity cleared.
		Assert.Equal((new Vector3(3, 5.5f, 2), Vector3.zero), (rb.position, rb.velocity));
	}

	[Fact]
	public void ModeSpecificObjectsHideOutsideTheirMode()
	{
		pcEngineObject.sIsSandboxMode = true;
		Dictionary<string, GameObject> o = new Dictionary<string, GameObject>();
		void Add<T>(string inName, Action<T> inSet) where T : Component => inSet((o[inName] = Go(inName)).AddComponent<T>());
		Level(() =>
		{
			Scenes.BuildEngineObject();
			Add<CDemoSpecificObject>("Demo", c => { c._ShowIn = CDemoSpecificObject.EShowWhen.Demo; c._Destroy = true; });
			Add<CDemoSpecificObject>("NotDemo", c => c._ShowIn = CDemoSpecificObject.EShowWhen.NotDemo);
			Add<CPirateSpecificObject>("Pirate", c => c._ShowIn = CPirateSpecificObject.EType.Pirate);
			Add<CPirateSpecificObject>("NotPirate", c => c._ShowIn = CPirateSpecificObject.EType.NotPirate);
			Add<CNewGamePlusSpecificObject>("NG+", c => c._ShowIn = CNewGamePlusSpecificObject.EType.NewGamePlus);
			Add<CSandboxModeSpecificObject>("Sandbox", c => c._ShowIn = CSandboxModeSpecificObject.EType.SandboxMode);
			Add<CSandboxModeSpecificObject>("NotSandbox", c => c._ShowIn = CSandboxModeSpecificObject.EType.NotSandboxMode);
		});
		// The Demo object, set to destroy itself, is gone; of the rest, only NotDemo, Pirate and
		// Sandbox stay active.
		Assert.True(o["Demo"] == null);
		Assert.Equal(new[] { "NotDemo", "Pirate", "Sandbox" }, o.Keys.Where(k => o[k] != null && o[k].activeSelf));
	}

	[Fact]
	public void PlatformObjectsKeepOnlyTheRunningPlatformsOnes()
	{
		Application.platform = RuntimePlatform.Switch;
		GameObject hidden = null, gone = null, kept = null, pc = null, sw = null;
		Level(() =>
		{
			(hidden = Go("NoSwitch")).AddComponent<CPlatformSpecificGameObject>()._NintendoSwitch = false;
			CPlatformSpecificGameObject g = (gone = Go("Gone")).AddComponent<CPlatformSpecificGameObject>();
			g._NintendoSwitch = false; g._DestroySelf = true;
			(kept = Go("NoPS5")).AddComponent<CPlatformSpecificGameObject>()._PS5 = false;
			CPlatformSpecificMultiSelector m = Go("Selector").AddComponent<CPlatformSpecificMultiSelector>();
			m._PC_Windows = pc = Go("PCPrompt"); m._NintendoSwitch = m._PS4 = sw = Go("SwitchPrompt");
			sw.SetActive(false);
		});
		// On Switch the objects excluded from Switch hide or, with _DestroySelf, are destroyed;
		// the PS5-only exclusion stays; the selector hides the PC prompt and activates the Switch
		// one.
		Assert.False(hidden.activeSelf || pc.activeSelf);
		Assert.True(gone == null);
		Assert.True(kept.activeSelf && sw.activeSelf);

		Application.platform = RuntimePlatform.PS5;
		Level(() =>
		{
			CPlatformSpecificMultiSelector m = Go("Selector").AddComponent<CPlatformSpecificMultiSelector>();
			m._PC_Windows = pc = Go("PCPrompt"); m._PS4 = sw = Go("PSPrompt");
		});
		// On PS5 the prompt in the PS4 slot is the one shown.
		Assert.True(sw.activeSelf && !pc.activeSelf);
	}
}
