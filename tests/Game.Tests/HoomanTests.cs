using System.Collections.Generic;
using MineTo.AI;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class HoomanTests : EngineTest
{
	/// <summary>A pedestrian as the level prefabs hold it: kinematic upright body, agent, walker, brain with Idle as default.</summary>
	static pcHooman Hooman(Vector3 inPos, System.Action<GameObject> inSetup = null)
	{
		GameObject go = new GameObject("Hooman") { tag = "pcHooman" };
		go.transform.position = inPos;
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		rb.drag = 1f;
		rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		CapsuleCollider col = go.AddComponent<CapsuleCollider>();
		col.center = Vector3.up; col.height = 2f; col.radius = 0.3f;
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<pcCreatureWalker>();
		pcAIStateMachine brain = go.AddComponent<pcAIStateMachine>();
		brain._DefaultState = go.AddComponent<pcAIState_Idle>();
		go.AddComponent<pcAIState_Panic>();
		go.AddComponent<pcAIState_ShakeFistAtPlayer>()._GrumbleSFX = new PC.CAudioClipList();
		pcHooman hooman = go.AddComponent<pcHooman>();
		hooman._Screams.Add(AudioClip.Create("Scream", 44100, 1, 44100, false));
		GameObject mesh = new GameObject("HumanMesh (Mixamo)");
		mesh.transform.SetParent(go.transform, false);
		mesh.AddComponent<Animator>();
		mesh.AddComponent<SkinnedMeshRenderer>();
		inSetup?.Invoke(go);
		return hooman;
	}

	/// <summary>Ground, the event system and the player (a body that can bump people).</summary>
	static GameObject Level(Vector3 inPlayerPos)
	{
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
		new GameObject("EventSystem").AddComponent<pcEventSystem>();
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.transform.position = inPlayerPos;
		return player;
	}

	/// <summary>A dynamic body with the given tag, thrown at the target.</summary>
	static void Bump(string inTag, Vector3 inFrom, Vector3 inTarget, float inSpeed)
	{
		GameObject go = new GameObject("Bumper") { tag = inTag };
		go.transform.position = inFrom;
		go.AddComponent<SphereCollider>().radius = 0.3f;
		Rigidbody rb = go.AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.velocity = (inTarget - inFrom).normalized * inSpeed;
	}

	static pcAIStateMachine Brain(Component inC) => inC.GetComponent<pcAIStateMachine>();
	static pcAIStateMachine Brain(GameObject inGO) => inGO.GetComponent<pcAIStateMachine>();
	static Animator Anim(Component inC) => inC.GetComponentInChildren<Animator>();

	[Fact]
	public void BrainStartsInDefaultAndAppliesChangesOnTheNextFrame()
	{
		pcHooman hooman = null;
		Begin("pcCity", () => { Level(new Vector3(0, 0, 20)); hooman = Hooman(Vector3.zero); });
		pcAIStateMachine brain = Brain(hooman);
		Stub.Step(2);
		Assert.True(brain.IsState<pcAIState_Idle>());
		Assert.True(hooman.GetComponent<pcAIState_Idle>().enabled);
		Assert.False(hooman.GetComponent<pcAIState_Panic>().enabled);

		brain.ChangeState<pcAIState_Panic>();
		Assert.True(brain.IsStateOrPending<pcAIState_Panic>());
		Assert.True(brain.IsState<pcAIState_Idle>());
		Stub.Step();
		Assert.True(brain.IsState<pcAIState_Panic>());
		Assert.False(hooman.GetComponent<pcAIState_Idle>().enabled);
		Assert.True(hooman.GetComponent<pcAIState_Panic>().enabled);

		brain.ChangeState(null);
		Stub.Step();
		Assert.True(brain.IsState<pcAIState_Idle>());
	}

	[Fact]
	public void IdleParksTheAgentAndCustomIdlePlaysOneOfItsAnims()
	{
		pcHooman hooman = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, 20));
			hooman = Hooman(Vector3.zero, go =>
			{
				go.GetComponent<pcAIState_Idle>()._DisableAnimator = true;
				pcAIState_IdleCustomAnim custom = go.AddComponent<pcAIState_IdleCustomAnim>();
				custom._AnimName = new[] { "Wave", "Sit" };
				custom._SetColliderAsTrigger = true;
			});
		});
		Stub.Step(2);
		Assert.False(hooman.GetComponent<NavMeshAgent>().enabled);
		Assert.True(Anim(hooman).enabled);
		Stub.Step(125);
		Assert.False(Anim(hooman).enabled);

		Brain(hooman).ChangeState<pcAIState_IdleCustomAnim>();
		Stub.Step();
		Assert.True(Anim(hooman).enabled);
		Assert.True(hooman.GetComponent<NavMeshAgent>().enabled);
		AnimatorStateInfo info = Anim(hooman).GetCurrentAnimatorStateInfo(0);
		Assert.True(info.IsName("Wave") || info.IsName("Sit"));
		Assert.True(hooman.myCollider.isTrigger);

		Brain(hooman).ChangeStateToDefault();
		Stub.Step();
		Assert.True(Anim(hooman).GetCurrentAnimatorStateInfo(0).IsName("Idle"));
		Assert.False(hooman.myCollider.isTrigger);
	}

	[Fact]
	public void WalkStatesFollowTheRouteAndTheirTargets()
	{
		pcHooman router = null, follower = null, wanderer = null;
		Transform target = null;
		Transform[] points = new Transform[3];
		Begin("pcCity", () =>
		{
			Level(Vector3.zero);
			for (int i = 0; i < 3; i++)
			{
				points[i] = new GameObject("Point" + i).transform;
				points[i].position = new Vector3(i == 1 ? 3f : -3f, 0f, i == 2 ? 3f : 0f);
			}
			router = Hooman(new Vector3(0, 0, 0), go =>
			{
				pcAIState_WalkAlongRoute route = go.AddComponent<pcAIState_WalkAlongRoute>();
				route._NavPoints = points;
				route._Loop = true;
				Brain(go)._DefaultState = route;
			});
			target = new GameObject("Target").transform;
			target.position = new Vector3(10, 0, 0);
			follower = Hooman(new Vector3(5, 0, 0), go =>
			{
				pcAIState_WalkToPoint walk = go.AddComponent<pcAIState_WalkToPoint>();
				walk._Destination = target;
				walk._UpdateFrequency = 0.5f;
				Brain(go)._DefaultState = walk;
			});
			wanderer = Hooman(new Vector3(0, 0, -10), go => Brain(go)._DefaultState = go.AddComponent<pcAIState_WalkRandomly>());
		});
		List<int> visited = new List<int>();
		for (int f = 0; f < 60 * 12; f++)
		{
			Stub.Step();
			int index = router.GetComponent<pcAIState_WalkAlongRoute>().TargetIndex;
			if (visited.Count == 0 || visited[visited.Count - 1] != index) visited.Add(index);
			if (f == 60) target.position = new Vector3(5, 0, 8);
		}
		Assert.Equal(new[] { -1, 0, 1, 2, 0, 1, 2, 0 }, visited.GetRange(0, 8));
		Assert.Equal(new Vector3(5, 0, 8), follower.GetComponent<NavMeshAgent>().destination);
		Assert.True(Vector3.Distance(follower.transform.position, target.position) < 0.1f);
		Vector3 d = wanderer.GetComponent<NavMeshAgent>().destination - new Vector3(0, 0, -10);
		Assert.InRange(Mathf.Abs(d.x), 1.25f, 2.5f);
		Assert.InRange(Mathf.Abs(d.z), 1.25f, 2.5f);
	}

	[Fact]
	public void BumpedHoomanPanicsAwayFromPlayerAndSpreadsPanicOneLevel()
	{
		pcHooman bumped = null, near = null, far = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, -6));
			bumped = Hooman(Vector3.zero, go => go.GetComponent<pcHooman>()._PlayerBumpReaction = pcHooman.EReactionType.Panic);
			near = Hooman(new Vector3(4, 0, 0));
			far = Hooman(new Vector3(-7, 0, 0));
		});
		Stub.Step(2);
		Bump("pcCubeJR", new Vector3(0, 1, -1), new Vector3(0, 1, 0), 5f);
		Stub.Step(10);
		Assert.True(bumped.IsPanicking);
		Assert.True(near.IsPanicking);
		Assert.False(far.IsPanicking);
		Assert.True(Anim(bumped).GetBool("IsPanicked"));
		Assert.True(Anim(bumped).GetCurrentAnimatorStateInfo(0).IsName("Run_Panic"));

		Stub.Step(120);
		Assert.True(bumped.transform.position.z > 2f);
		Assert.Equal(bumped.myWalker._RunSpeed, bumped.GetComponent<NavMeshAgent>().speed);
		Stub.Step(60 * 9);
		Assert.False(bumped.IsPanicking);
		Assert.True(Brain(bumped).IsState<pcAIState_Idle>());
		Assert.False(Anim(bumped).GetBool("IsPanicked"));
	}

	[Fact]
	public void BumpedHoomanShakesFistTowardPlayerThenGoesBackToDefault()
	{
		pcHooman hooman = null;
		Begin("pcCity", () => { Level(new Vector3(5, 0, 0)); hooman = Hooman(Vector3.zero); });
		Stub.Step(2);
		Bump("Player", new Vector3(0, 1, -1), new Vector3(0, 1, 0), 5f);
		Stub.Step(10);
		Assert.True(Brain(hooman).IsState<pcAIState_ShakeFistAtPlayer>());
		Assert.True(Anim(hooman).GetCurrentAnimatorStateInfo(0).IsName("ShakeFist"));
		Stub.Step(60);
		Assert.True(Vector3.Angle(hooman.transform.forward, Vector3.right) < 30f);
		Stub.Step(70);
		Assert.True(Brain(hooman).IsState<pcAIState_Idle>());
		Assert.True(Anim(hooman).GetCurrentAnimatorStateInfo(0).IsName("Idle"));
	}

	[Fact]
	public void SleepPlaysDeathOnEveryAnimatorAndRestoresTheStateOnExit()
	{
		pcHooman hooman = null;
		Animator hat = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, 20));
			hooman = Hooman(Vector3.zero, go =>
			{
				hat = new GameObject("Hat").AddComponent<Animator>();
				hat.transform.SetParent(go.transform, false);
				go.AddComponent<pcAIState_Sleep>()._RootAnimatorObject = go;
			});
		});
		Stub.Step(2);
		Anim(hooman).CrossFade("Wave", 0f);
		Brain(hooman).ChangeState<pcAIState_Sleep>();
		Stub.Step();
		Assert.True(Anim(hooman).GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Death"));
		Assert.True(hat.GetCurrentAnimatorStateInfo(0).IsName("Death"));

		Brain(hooman).ChangeStateToDefault();
		Stub.Step();
		Assert.True(Anim(hooman).GetCurrentAnimatorStateInfo(0).IsName("Wave"));
		Assert.True(hat.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
	}

	class FreefallWatch : MonoBehaviour, IHoomanEnterFreeFall
	{
		public List<string> _Seen = new List<string>();
		void Start() => pcEventSystem.Register<IHoomanEnterFreeFall>(this);
		public void OnHoomanEnterFreefall(pcHooman inHooman) => _Seen.Add("event " + inHooman.name);
		void MsgHoomanStartedFreefall() => _Seen.Add("started");
		void MsgHoomanExitingFreefall() => _Seen.Add("exiting");
	}

	[Fact]
	public void ExplosionTumblesHoomanUntilItRestsThenItStandsUp()
	{
		pcHooman hooman = null;
		FreefallWatch watch = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, 20));
			hooman = Hooman(Vector3.zero, go => watch = go.AddComponent<FreefallWatch>());
			pcExplosionScriptableObject boom = ScriptableObject.CreateInstance<pcExplosionScriptableObject>();
			boom._ParticleSystemPrefab = Stub.Prefab("BoomVFX");
			boom._ParticleSystemPrefab.AddComponent<ParticleSystem>();
			boom._SFX = new PC.CAudioClipList();
			new GameObject("Explosions").AddComponent<pcExplosionSystem>()._ExplosionDefinitions = new[] { boom };
		});
		Stub.Step(2);
		pcExplosionSystem.SpawnExplosion(null, new Vector3(1, 0.5f, 0), 4f, 5f);
		Stub.Step();
		Assert.True(hooman.IsFreefalling());
		Assert.False(hooman.GetComponent<NavMeshAgent>().enabled);
		Assert.False(hooman.myRigidBody.isKinematic);
		Assert.Equal(new[] { "started", "event Hooman" }, watch._Seen);
		Transform mesh = hooman.transform.Find("HumanMesh (Mixamo)");
		Assert.Equal(new Vector3(-1.1f, 1.26f, -0.25f), mesh.localPosition);

		Stub.Step(60);
		Assert.True(hooman.transform.position.x < -1f);
		Assert.True(Brain(hooman).IsState<pcAIState_Freefloating>());
		Stub.Step(60 * 4);
		Assert.True(Brain(hooman).IsState<pcAIState_Idle>());
		Assert.True(hooman.myRigidBody.isKinematic);
		Assert.Equal(Vector3.zero, mesh.localPosition);
		Assert.Equal("exiting", watch._Seen[2]);
		hooman.StartPanic(false);
		Stub.Step();
		Assert.True(hooman.IsPanicking);
	}

	[Fact]
	public void CarriedHoomanScreamsWithAgentOffAndTumblesWhenDropped()
	{
		pcHooman hooman = null;
		GameObject player = null;
		Begin("pcCity", () => { player = Level(new Vector3(0, 0, 2)); hooman = Hooman(Vector3.zero); });
		Stub.Step(2);
		pcHooman.sCurrentScreamerCount = 0;
		hooman.SendMessage("MsgAboutToBePlayerPickedUp", player);
		Stub.Step();
		Assert.True(Brain(hooman).IsState<pcAIState_CarriedByPlayer>());
		Assert.False(hooman.GetComponent<NavMeshAgent>().enabled);
		Assert.Equal(new Vector3(-1.1f, 1.26f, -0.25f), hooman.transform.Find("HumanMesh (Mixamo)").localPosition);
		Stub.Step();
		Assert.Equal(1, pcHooman.sCurrentScreamerCount);
		hooman.StartPanic(true);
		Stub.Step();
		Assert.False(hooman.IsPanicking);

		hooman.SendMessage("MsgPlayerDropped");
		Stub.Step();
		Assert.True(Brain(hooman).IsState<pcAIState_Freefloating>());
		Assert.False(hooman.myRigidBody.isKinematic);
	}

	[Fact]
	public void WalkerDrivesItsAgentToTheTargetAndFlagsArrival()
	{
		pcCreatureWalker walker = null;
		Begin("pcCity", () =>
		{
			walker = new GameObject("Creature").AddComponent<NavMeshAgent>().gameObject.AddComponent<pcCreatureWalker>();
			walker._CanRun = false;
		});
		Stub.Step(2);
		walker.RunTo_SameY(new Vector3(0, 3, 6));
		NavMeshAgent agent = walker.myNavMeshAgent;
		Assert.Equal(new Vector3(0, 0, 6), agent.destination);
		Assert.Equal(walker._WalkSpeed, agent.speed);
		Assert.Equal(2f, walker.GetEstimateTimeToDestination(), 3);
		Stub.Step(60);
		Assert.True(walker.IsWalking);
		Assert.False(walker.HasReachedDestination);
		Stub.Step(90);
		Assert.True(walker.HasReachedDestination);
		Assert.Equal(new Vector3(0, 0, 6), walker.transform.position);

		walker.AddForce(new Vector3(10, 0, 0));
		Stub.Step(10);
		Assert.True(walker.HasAddedForce);
		Assert.False(agent.updateRotation);
		Assert.True(walker.transform.position.x > 0.3f);
		Stub.Step(60 * 3);
		Assert.False(walker.HasAddedForce);
		Assert.True(agent.updateRotation);
		walker.SetEnabledSelfAndNavMeshAgent(false);
		Assert.False(agent.enabled);
	}

	[Fact]
	public void PanicRespectsItsGatesCapsScreamersAndRestoresTheBody()
	{
		List<pcHooman> crowd = new List<pcHooman>();
		pcHooman calm = null, rigid = null;
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, -30));
			for (int i = 0; i < 7; i++) crowd.Add(Hooman(new Vector3(i, 0, 0)));
			calm = Hooman(new Vector3(0, 0, 3), go => go.GetComponent<pcHooman>()._CanPanic = false);
			rigid = Hooman(new Vector3(0, 0, 20), go =>
			{
				go.GetComponent<pcAIState_Panic>()._RunMode = pcAIState_Panic.ERunMode.RigidBodyMove;
				go.GetComponent<pcAIState_Panic>()._PanicDuration = 1f;
			});
		});
		Stub.Step(15);
		pcHooman.sCurrentScreamerCount = 0;
		pcHooman.SpreadPanic(new Vector3(3, 0, 0), 10f);
		rigid.StartPanic(false);
		Stub.Step(3);
		Assert.Equal(2, pcHooman.sCurrentScreamerCount);
		Stub.Step(10);
		Assert.All(crowd, h => Assert.True(h.IsPanicking));
		Assert.False(calm.IsPanicking);
		Assert.Equal(5, pcHooman.sCurrentScreamerCount);
		Assert.False(rigid.myRigidBody.isKinematic);
		Assert.Equal(0.5f, rigid.myRigidBody.drag);

		Stub.Step(90);
		Assert.False(rigid.IsPanicking);
		Assert.True(rigid.myRigidBody.isKinematic);
		Assert.Equal(1f, rigid.myRigidBody.drag);
	}

	[Fact]
	public void PanicDropsTheHeldBagAndSpawnsObjectsOnceWhileForcePanicReopensPanicForAWhile()
	{
		pcHooman hooman = null;
		Rigidbody bag = null;
		Material head = new Material(Shader.Find("Standard")), body = new Material(Shader.Find("Standard"));
		Begin("pcCity", () =>
		{
			Level(new Vector3(0, 0, -10));
			hooman = Hooman(Vector3.zero, go =>
			{
				go.GetComponent<pcHooman>()._CanPanic = false;
				go.GetComponent<pcAIState_Panic>()._PanicDuration = 1f;
				go.AddComponent<pcHoomanHelper_ForcePanic>()._PanicTime = 2f;
				Transform hand = new GameObject("Hand").transform;
				hand.SetParent(go.transform, false);
				bag = new GameObject("Bag").AddComponent<Rigidbody>();
				bag.transform.SetParent(hand, false);
				pcHooman_ObjectHolder holder = go.AddComponent<pcHooman_ObjectHolder>();
				holder._ObjectHolderRoot = hand;
				holder._DropOnPanic = true;
				GameObject coin = Stub.Prefab("Coin");
				coin.AddComponent<Rigidbody>();
				pcHooman_SpawnObjects spawner = go.AddComponent<pcHooman_SpawnObjects>();
				spawner._Prefabs = new[] { coin };
				spawner._OnPanic = true;
				go.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials = new Material[2];
				pcHoomanAppearanceRandomizer looks = go.AddComponent<pcHoomanAppearanceRandomizer>();
				looks._Sets.Add(new pcHoomanAppearanceRandomizer.CSet { _Enabled = false });
				looks._Sets.Add(new pcHoomanAppearanceRandomizer.CSet { _Mesh = new Mesh() });
				looks._Sets[1]._SubSets.Add(new pcHoomanAppearanceRandomizer.CSubSet { _HeadMaterials = new[] { head }, _BodyMaterials = new[] { body } });
				go.AddComponent<pcHearingSphereDetectPlayer>();
			});
		});
		Material[] mats = hooman.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials;
		Assert.Same(head, mats[0]);
		Assert.Same(body, mats[1]);
		Stub.Step(2);
		Assert.True(bag.isKinematic);
		Assert.True(hooman.GetComponent<pcHearingSphereDetectPlayer>().IsPlayerHeard);
		hooman.StartPanic(false);
		Assert.False(hooman.IsPanicking);

		hooman.GetComponent<pcHoomanHelper_ForcePanic>().ForcePanic();
		Stub.Step(5);
		Assert.True(hooman.IsPanicking);
		Assert.False(bag.isKinematic);
		Assert.Null(bag.transform.parent);
		Assert.True(bag.transform.position.y > 0.05f);
		Assert.Single(Object.FindObjectsOfType<Rigidbody>(), rb => rb.name == "Coin(Clone)");

		Stub.Step(60 * 2);
		Assert.False(hooman._CanPanic);
		hooman._CanPanic = true;
		hooman.StartPanic(false);
		Stub.Step();
		Assert.True(hooman.IsPanicking);
		Assert.Single(Object.FindObjectsOfType<Rigidbody>(), rb => rb.name == "Coin(Clone)");
	}
}
