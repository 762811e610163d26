using System.Collections.Generic;
using MineTo.AI;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class HoomanTests : EngineTest
{
	// A pedestrian as the prefabs hold it: upright kinematic body, agent, walker, brain (Idle default, Panic, ShakeFist), mesh child.
	static pcHooman Hooman(float inX, float inZ, System.Action<GameObject> inSetup = null)
	{
		GameObject go = new GameObject("Hooman") { tag = "pcHooman" };
		// The pedestrian stands at y 0, which is the top face of the street's ground box.
		go.transform.position = new Vector3(inX, 0f, inZ);
		Rigidbody rb = go.AddComponent<Rigidbody>();
		// Kinematic with drag 1 is the resting body that the panic test expects to get back after
		// a rigid-body run, during which drag reads 0.5.
		rb.isKinematic = true; rb.drag = 1f;
		rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		CapsuleCollider col = go.AddComponent<CapsuleCollider>();
		// The capsule is 2 high and centred 1 m up, so it spans y 0 to 2, and Bump's body at
		// height 1 strikes its middle.
		col.center = Vector3.up; col.height = 2f; col.radius = 0.3f;
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<pcCreatureWalker>();
		// Idle is the default brain state. Setup callbacks that need another starting state
		// overwrite _DefaultState later in this method.
		go.AddComponent<pcAIStateMachine>()._DefaultState = go.AddComponent<pcAIState_Idle>();
		go.AddComponent<pcAIState_Panic>();
		go.AddComponent<pcAIState_ShakeFistAtPlayer>();
		pcHooman hooman = go.AddComponent<pcHooman>();
		// This child carries the Animator that Anim finds and the renderer whose materials the
		// appearance test checks. The explosion test also looks it up by this exact name.
		GameObject mesh = new GameObject("HumanMesh (Mixamo)", typeof(Animator), typeof(SkinnedMeshRenderer));
		mesh.transform.SetParent(go.transform, false);
		// The callback runs after every default component exists, so it can fetch them with
		// GetComponent.
		inSetup?.Invoke(go);
		return hooman;
	}

	// Loads a street with ground, event system and the player at (0, 0, inPlayerZ), built by inBuild.
	static GameObject Street(float inPlayerZ, System.Action inBuild)
	{
		// This is assigned inside the build callback that Begin registers for the scene.
		GameObject player = null;
		Begin("pcCity", () =>
		{
			BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
			// The box is 200 by 1 by 200 and centred at y -0.5, so its top face lies at y 0.
			ground.center = new Vector3(0, -0.5f, 0); ground.size = new Vector3(200f, 1f, 200f);
			// FreefallWatch registers with pcEventSystem in Start, which needs this object in the
			// scene.
			new GameObject("EventSystem").AddComponent<pcEventSystem>();
			player = new GameObject("Player") { tag = "Player" };
			player.transform.position = new Vector3(0, 0, inPlayerZ);
			// Runs after the player exists, so pedestrians are created with the player already
			// present.
			inBuild();
		});
		Stub.Step(2);
		return player;
	}

	// Throws a body with the given tag at the hooman at (inX, 0, 0) from 1 m in front.
	static void Bump(string inTag, float inX)
	{
		GameObject go = new GameObject("Bumper", typeof(SphereCollider)) { tag = inTag };
		// The bumper starts 1 m in front at capsule height and moves along +z at 5 with gravity
		// off. Its default sphere radius of 0.5 plus the capsule's 0.3 leaves a 0.2 m gap, which
		// it closes well within the ten steps.
		go.transform.position = new Vector3(inX, 1, -1);
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.velocity = new Vector3(0, 0, 5);
		Stub.Step(10);
	}

	static pcAIStateMachine Brain(Component inC) => inC.GetComponent<pcAIStateMachine>();
	static Animator Anim(Component inC) => inC.GetComponentInChildren<Animator>();
	/// <summary>
	/// Only layer 0 is checked. IsName accepts either a bare state name or a layer-qualified one
	/// such as Base Layer.Death.
	/// </summary>
	static bool Playing(Component inC, string inState) => Anim(inC).GetCurrentAnimatorStateInfo(0).IsName(inState);

	[Fact]
	public void BrainSwitchesStatesOnTheNextFrameAndIdleStatesParkAndAnimate()
	{
		pcHooman h = null;
		Animator hat = null;
		Street(20, () => h = Hooman(0, 0, go =>
		{
			// With _DisableAnimator set, Idle is expected to have switched the mesh Animator off
			// by step 125.
			go.GetComponent<pcAIState_Idle>()._DisableAnimator = true;
			pcAIState_IdleCustomAnim custom = go.AddComponent<pcAIState_IdleCustomAnim>();
			custom._AnimName = new[] { "Wave", "Sit" };
			custom._SetColliderAsTrigger = true;
			// The root is the pedestrian itself, and the Hat child has its own Animator. Both are
			// expected to play Death, so Sleep reaches Animators beyond the mesh.
			go.AddComponent<pcAIState_Sleep>()._RootAnimatorObject = go;
			hat = new GameObject("Hat", typeof(Animator)).GetComponent<Animator>();
			hat.transform.SetParent(go.transform, false);
		}));
		pcAIStateMachine brain = Brain(h);
		Assert.True(brain.IsState<pcAIState_Idle>() && h.GetComponent<pcAIState_Idle>().enabled && !h.GetComponent<pcAIState_Panic>().enabled);
		// Idle is expected to leave the agent off, and the custom-animation state turns it back
		// on.
		Assert.False(h.GetComponent<NavMeshAgent>().enabled);
		Stub.Step(125);
		Assert.False(Anim(h).enabled);
		brain.ChangeState<pcAIState_IdleCustomAnim>();
		// Right after ChangeState the request is only pending: IsStateOrPending already sees it,
		// while IsState still reports Idle until the next step.
		Assert.True(brain.IsStateOrPending<pcAIState_IdleCustomAnim>() && brain.IsState<pcAIState_Idle>());
		Stub.Step();
		// The switch disables the old state component, re-enables the Animator and, through
		// _SetColliderAsTrigger, makes the capsule a trigger.
		Assert.True(!h.GetComponent<pcAIState_Idle>().enabled && Anim(h).enabled && h.GetComponent<NavMeshAgent>().enabled && h.myCollider.isTrigger);
		// The state may pick either of the two names given in _AnimName.
		Assert.True(Playing(h, "Wave") || Playing(h, "Sit"));
		brain.ChangeState<pcAIState_Sleep>();
		Stub.Step();
		// Leaving the custom state is expected to make the collider solid again.
		Assert.True(Playing(h, "Base Layer.Death") && hat.GetCurrentAnimatorStateInfo(0).IsName("Death") && !h.myCollider.isTrigger);
		// A null state is expected to fall back to the default, Idle, and both Animators are
		// expected to return to Idle.
		brain.ChangeState(null);
		Stub.Step();
		Assert.True(brain.IsState<pcAIState_Idle>() && Playing(h, "Idle") && hat.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
	}

	[Fact]
	public void WalkStatesFollowTheRouteAndTheirTargets()
	{
		pcHooman router = null, follower = null, wanderer = null;
		Transform target = null;
		Street(0, () =>
		{
			target = new GameObject("Target").transform;
			Transform[] points = { new GameObject("P0").transform, new GameObject("P1").transform, new GameObject("P2").transform };
			// The points lie left, right, then left and 3 m ahead. With _Loop set, the route is
			// expected to cycle through them as 0, 1, 2, 0 and so on.
			points[0].position = new Vector3(-3, 0, 0); points[1].position = new Vector3(3, 0, 0); points[2].position = new Vector3(-3, 0, 3);
			router = Hooman(0, 0, go =>
			{
				pcAIState_WalkAlongRoute route = go.AddComponent<pcAIState_WalkAlongRoute>();
				route._NavPoints = points;
				route._Loop = true;
				Brain(route)._DefaultState = route;
			});
			follower = Hooman(5, 0, go =>
			{
				pcAIState_WalkToPoint walk = go.AddComponent<pcAIState_WalkToPoint>();
				walk._Destination = target;
				walk._UpdateFrequency = 0.5f;
				Brain(walk)._DefaultState = walk;
			});
			// The wanderer stands 10 m behind the others, and its destination is measured from
			// that spot below.
			wanderer = Hooman(0, -10, go => Brain(go.transform)._DefaultState = go.AddComponent<pcAIState_WalkRandomly>());
		});
		List<int> visited = new List<int>();
		for (int f = 0; f < 60 * 12; f++)
		{
			Stub.Step();
			int index = router.GetComponent<pcAIState_WalkAlongRoute>().TargetIndex;
			// An index is recorded only when it is non-negative and differs from the last one, so
			// visited holds the order of targets without repeats.
			if (index >= 0 && (visited.Count == 0 || visited[visited.Count - 1] != index)) visited.Add(index);
			// At step 60 the target jumps 8 m ahead. The follower must still end exactly on it, so
			// the destination is re-read after the walk has begun.
			if (f == 60) target.position = new Vector3(5, 0, 8);
		}
		Assert.Equal(new[] { 0, 1, 2, 0, 1, 2, 0 }, visited.GetRange(0, 7));
		Assert.True(follower.myWalker.HasReachedDestination && follower.transform.position == target.position);
		// A walk uses _WalkSpeed on the agent, while the panic test expects _RunSpeed.
		Assert.Equal(follower.myWalker._WalkSpeed, follower.GetComponent<NavMeshAgent>().speed);
		Vector3 d = wanderer.GetComponent<NavMeshAgent>().destination - new Vector3(0, 0, -10);
		// Each axis of the offset must lie between 1.25 and 2.5 in size. For example, a
		// destination of (-2, 0, -8.5) gives (-2, 0, 1.5) and passes.
		Assert.True(Mathf.Abs(d.x) >= 1.25f && Mathf.Abs(d.x) <= 2.5f && Mathf.Abs(d.z) >= 1.25f && Mathf.Abs(d.z) <= 2.5f);
	}

	[Fact]
	public void BumpedHoomansPanicAwayFromPlayerSpreadingItOneLevelOrShakeTheirFistPerTheirSetting()
	{
		pcHooman bumped = null, near = null, far = null, grumpy = null;
		Street(-6, () =>
		{
			// Only bumped is given the Panic reaction. grumpy keeps the default, which is expected
			// to be shaking a fist.
			bumped = Hooman(0, 0, go => go.GetComponent<pcHooman>()._PlayerBumpReaction = pcHooman.EReactionType.Panic);
			near = Hooman(4, 0);
			// near is 4 m from bumped and far is 7 m, so panic must spread to near but stop short
			// of far.
			far = Hooman(-7, 0);
			grumpy = Hooman(30, 0);
		});
		// The pcCubeJR tag sets off bumped's reaction, while the Player tag is used for grumpy.
		Bump("pcCubeJR", 0);
		Assert.True(bumped.IsPanicking && near.IsPanicking && !far.IsPanicking);
		Assert.True(Anim(bumped).GetBool("IsPanicked") && Playing(bumped, "Run_Panic"));
		Bump("Player", 30);
		Assert.True(Brain(grumpy).IsState<pcAIState_ShakeFistAtPlayer>() && Playing(grumpy, "ShakeFist") && !grumpy.IsPanicking);
		Stub.Step(130);
		// The player is behind at z -6, so running away should carry bumped past z 2 at run speed.
		Assert.True(bumped.transform.position.z > 2f && bumped.GetComponent<NavMeshAgent>().speed == bumped.myWalker._RunSpeed);
		// (-30, 0, -6) points from grumpy at (30, 0, 0) to the player at (0, 0, -6). grumpy must
		// face within 30 degrees of that direction and then go back to Idle.
		Assert.True(Vector3.Angle(grumpy.transform.forward, new Vector3(-30, 0, -6)) < 30f && Brain(grumpy).IsState<pcAIState_Idle>() && Playing(grumpy, "Idle"));
		Stub.Step(60 * 9);
		Assert.True(Brain(bumped).IsState<pcAIState_Idle>() && !Anim(bumped).GetBool("IsPanicked"));
	}

	/// <summary>
	/// Records the order of freefall notices. One arrives through the interface after registration
	/// in Start, and the other two come through private methods that only a by-name call such as
	/// SendMessage can reach.
	/// </summary>
	class FreefallWatch : MonoBehaviour, IHoomanEnterFreeFall
	{
		public List<string> _Seen = new List<string>();
		void Start() => pcEventSystem.Register<IHoomanEnterFreeFall>(this);
		public void OnHoomanEnterFreefall(pcHooman inHooman) => _Seen.Add("event");
		void MsgHoomanStartedFreefall() => _Seen.Add("started");
		void MsgHoomanExitingFreefall() => _Seen.Add("exiting");
	}

	[Fact]
	public void ExplosionTumblesHoomanUntilItStandsUpAndPlayerCarriesAndDropsIt()
	{
		pcHooman h = null;
		Street(20, () =>
		{
			h = Hooman(0, 0, go => go.AddComponent<FreefallWatch>());
			pcExplosionScriptableObject boom = ScriptableObject.CreateInstance<pcExplosionScriptableObject>();
			boom._ParticleSystemPrefab = Stub.Prefab("BoomVFX");
			boom._ParticleSystemPrefab.AddComponent<ParticleSystem>();
			new GameObject("Explosions").AddComponent<pcExplosionSystem>()._ExplosionDefinitions = new[] { boom };
		});
		// The blast is 1 m to the pedestrian's +x side, so it is expected to throw the pedestrian
		// toward -x, past x -1.
		pcExplosionSystem.SpawnExplosion(null, new Vector3(1, 0.5f, 0), 4f, 5f);
		Stub.Step();
		Transform mesh = h.transform.Find("HumanMesh (Mixamo)");
		Assert.True(h.IsFreefalling() && !h.GetComponent<NavMeshAgent>().enabled && !h.myRigidBody.isKinematic);
		// During freefall the mesh child is expected at this exact offset, and once the pedestrian
		// stands up again the offset is expected back at zero.
		Assert.Equal(new Vector3(-1.1f, 1.26f, -0.25f), mesh.localPosition);
		Stub.Step(60);
		Assert.True(h.transform.position.x < -1f && Brain(h).IsState<pcAIState_Freefloating>());
		Stub.Step(60 * 4);
		Assert.True(Brain(h).IsState<pcAIState_Idle>() && h.myRigidBody.isKinematic && mesh.localPosition == Vector3.zero);
		Assert.Equal(new[] { "started", "event", "exiting" }, h.GetComponent<FreefallWatch>()._Seen);

		// The counter is reset so that the carried pedestrian's scream counts as exactly 1.
		pcHooman.sCurrentScreamerCount = 0;
		h.SendMessage("MsgAboutToBePlayerPickedUp", GameObject.FindWithTag("Player"));
		Stub.Step(2);
		Assert.True(Brain(h).IsState<pcAIState_CarriedByPlayer>() && !h.GetComponent<NavMeshAgent>().enabled && pcHooman.sCurrentScreamerCount == 1);
		Assert.Equal(new Vector3(-1.1f, 1.26f, -0.25f), mesh.localPosition);
		// A panic started while carried must not take effect.
		h.StartPanic(true);
		Stub.Step();
		Assert.False(h.IsPanicking);
		h.SendMessage("MsgPlayerDropped");
		Stub.Step();
		Assert.True(Brain(h).IsState<pcAIState_Freefloating>() && !h.myRigidBody.isKinematic);
	}

	[Fact]
	public void PanicRespectsItsGatesCapsScreamersAndRestoresTheBody()
	{
		List<pcHooman> crowd = new List<pcHooman>();
		pcHooman calm = null, rigid = null;
		GameObject player = Street(-30, () =>
		{
			// Seven pedestrians stand at x 0 to 6, all within 3 m of the spread point. calm is
			// about 4.24 m away, inside the radius but barred by _CanPanic, and rigid is about 20
			// m away, so it is started directly.
			for (int i = 0; i < 7; i++) crowd.Add(Hooman(i, 0));
			calm = Hooman(0, 3, go => go.GetComponent<pcHooman>()._CanPanic = false);
			rigid = Hooman(0, 20, go =>
			{
				go.GetComponent<pcAIState_Panic>()._RunMode = pcAIState_Panic.ERunMode.RigidBodyMove;
				go.GetComponent<pcAIState_Panic>()._PanicDuration = 1f;
			});
		});
		Stub.Step(13);
		pcHooman.sCurrentScreamerCount = 0;
		pcHooman.SpreadPanic(new Vector3(3, 0, 0), 10f);
		rigid.StartPanic(false);
		Stub.Step(3);
		// Three steps in only 2 screamers are counted. Although eight pedestrians end up
		// panicking, the count stops at 5.
		Assert.Equal(2, pcHooman.sCurrentScreamerCount);
		Stub.Step(10);
		Assert.All(crowd, h => Assert.True(h.IsPanicking));
		Assert.False(calm.IsPanicking);
		Assert.Equal(5, pcHooman.sCurrentScreamerCount);
		Assert.True(!rigid.myRigidBody.isKinematic && rigid.myRigidBody.drag == 0.5f);
		Vector3 v = rigid.myRigidBody.velocity;
		// In RigidBodyMove mode the horizontal velocity must equal _RunSpeed to one decimal place.
		Assert.Equal(rigid.myWalker._RunSpeed, new Vector3(v.x, 0f, v.z).magnitude, 1);
		Stub.Step(90);
		// After a 1 s panic and 90 steps the body is expected back to the kinematic, drag 1 setup
		// from Hooman.
		Assert.True(!rigid.IsPanicking && rigid.myRigidBody.isKinematic && rigid.myRigidBody.drag == 1f);
		Assert.True(Vector3.Distance(rigid.transform.position, new Vector3(0, 0, 20)) > 1.5f);

		// With the cloud distance negative, the run must point straight away from the player at z
		// -30: velocity within 2 degrees of the player-to-pedestrian direction and a gain of more
		// than 2 m in z.
		rigid.GetComponent<pcAIState_Panic>()._RunFromCloudIfCloudWithinDistance = -1f;
		float startZ = rigid.transform.position.z;
		rigid.StartPanic(false);
		Stub.Step(30);
		Assert.True(rigid.transform.position.z - startZ > 2f && Vector3.Angle(rigid.myRigidBody.velocity, rigid.transform.position - player.transform.position) < 2f);
	}

	[Fact]
	public void HearingSphereHearsThePlayerWithinTheWalkingRadiusAndNotThroughAWall()
	{
		pcHearingSphereDetectPlayer ears = null;
		// Hearing is expected to reach the player at 8 m but not at 12 m, where the heard duration
		// must also reset to 0.
		GameObject player = Street(-8, () => ears = Hooman(0, 0, go => go.AddComponent<pcHearingSphereDetectPlayer>()).GetComponent<pcHearingSphereDetectPlayer>());
		Assert.True(ears.IsPlayerHeard && ears.DurationPlayerHeard > 0f);
		player.transform.position = new Vector3(0, 0, -12);
		Stub.Step();
		Assert.False(ears.IsPlayerHeard);
		Assert.Equal(0f, ears.DurationPlayerHeard);
		player.transform.position = new Vector3(0, 0, -8);
		// The 4 by 4 by 0.5 box sits at z -4, midway between the player at -8 and the pedestrian
		// at 0, so it stands on the straight line between them.
		BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.transform.position = new Vector3(0, 0, -4);
		wall.size = new Vector3(4f, 4f, 0.5f);
		Stub.Step();
		Assert.False(ears.IsPlayerHeard);
	}

	[Fact]
	public void PanicDropsTheHeldBagAndSpawnsOnceWhileForcePanicReopensPanicForAWhile()
	{
		pcHooman h = null;
		Rigidbody bag = null;
		Material head = new Material(Shader.Find("Standard")), body = new Material(Shader.Find("Standard"));
		Street(-10, () => h = Hooman(0, 0, go =>
		{
			// With _CanPanic false the plain StartPanic below does nothing, and only ForcePanic
			// gets through.
			go.GetComponent<pcHooman>()._CanPanic = false;
			go.GetComponent<pcAIState_Panic>()._PanicDuration = 1f;
			go.AddComponent<pcHoomanHelper_ForcePanic>()._PanicTime = 2f;
			pcHooman_ObjectHolder holder = go.AddComponent<pcHooman_ObjectHolder>();
			holder._ObjectHolderRoot = new GameObject("Hand").transform;
			holder._ObjectHolderRoot.SetParent(go.transform, false);
			holder._DropOnPanic = true;
			bag = new GameObject("Bag").AddComponent<Rigidbody>();
			bag.transform.SetParent(holder._ObjectHolderRoot, false);
			pcHooman_SpawnObjects spawner = go.AddComponent<pcHooman_SpawnObjects>();
			spawner._Prefabs = new[] { Stub.Prefab("Coin") };
			spawner._Prefabs[0].AddComponent<Rigidbody>();
			spawner._OnPanic = true;
			go.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials = new Material[2];
			pcHoomanAppearanceRandomizer looks = go.AddComponent<pcHoomanAppearanceRandomizer>();
			// The first set is disabled, so the second set's only head and body materials are the
			// certain result.
			looks._Sets.Add(new pcHoomanAppearanceRandomizer.CSet { _Enabled = false });
			looks._Sets.Add(new pcHoomanAppearanceRandomizer.CSet());
			looks._Sets[1]._SubSets.Add(new pcHoomanAppearanceRandomizer.CSubSet { _HeadMaterials = new[] { head }, _BodyMaterials = new[] { body } });
			go.AddComponent<pcHearingSphereDetectPlayer>();
		}));
		Material[] mats = h.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials;
		// While held, the bag is expected to be kinematic.
		Assert.True(mats[0] == head && mats[1] == body && bag.isKinematic && h.GetComponent<pcHearingSphereDetectPlayer>().IsPlayerHeard);
		h.StartPanic(false);
		Assert.False(h.IsPanicking);
		h.GetComponent<pcHoomanHelper_ForcePanic>().ForcePanic();
		Stub.Step(5);
		// Panic is expected to drop the bag: it is unparented, no longer kinematic and still above
		// the ground after five steps.
		Assert.True(h.IsPanicking && !bag.isKinematic && bag.transform.parent == null && bag.transform.position.y > 0.05f);
		Assert.Single(Object.FindObjectsOfType<Rigidbody>(), rb => rb.name == "Coin(Clone)");
		Stub.Step(60 * 2);
		// Once _PanicTime has run out, _CanPanic is expected to be false again.
		Assert.False(h._CanPanic);
		h._CanPanic = true;
		h.StartPanic(false);
		Stub.Step();
		Assert.True(h.IsPanicking);
		// A second panic must not spawn another coin, so the spawner fires only once.
		Assert.Single(Object.FindObjectsOfType<Rigidbody>(), rb => rb.name == "Coin(Clone)");
	}
}
