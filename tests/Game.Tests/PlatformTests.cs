// Area 19: achievements, platform SDK shims (PlayStation, Nintendo) and DLC, on scenes built as their scene files hold them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlatformTests : EngineTest
{
	/// <summary>
	/// Shared across all tests in the class and cleared at the start of each one. Entries read
	/// "LogType: message".
	/// </summary>
	static readonly List<string> sLog = new List<string>();

	public PlatformTests() => Listen();

	static void Listen()
	{
		sLog.Clear();
		// Unity passes the message, the stack trace and the log type. Only the type and the
		// message are kept.
		Application.logMessageReceived += (t, s, l) => sLog.Add(l + ": " + t);
	}

	/// <summary>
	/// Counts exact matches, so tests can check that a message appeared exactly once.
	/// </summary>
	static int Logged(string inLine) => sLog.Count(l => l == inLine);

	/// <summary>An achievement asset with a Steam ID unique to the test (the manager's cache lives for the whole run).</summary>
	static pcAchivementDefinitionObject Ach(string inID)
	{
		pcAchivementDefinitionObject a = ScriptableObject.CreateInstance<pcAchivementDefinitionObject>();
		a._SteamID = inID;
		return a;
	}

	/// <summary>
	/// Creates the object with any extra component types, parents it under the level, places it at
	/// the given world position and adds T.
	/// </summary>
	static T Put<T>(string inName, Vector3 inPos, GameObject inParent, params Type[] inTypes) where T : Component
	{
		GameObject go = new GameObject(inName, inTypes);
		go.transform.SetParent(inParent.transform);
		go.transform.position = inPos;
		return go.AddComponent<T>();
	}

	/// <summary>A level: the engine object with its event system and progress, the level's settings, logic, penalties, bonuses and one grime patch.</summary>
	static GameObject Level(Action<GameObject> inMore)
	{
		GameObject level = null;
		pcLevelDefinition def = ScriptableObject.CreateInstance<pcLevelDefinition>();
		def._LevelID = "pcDiner";
		Begin("pcDiner", () =>
		{
			GameObject engine = Scenes.BuildEngineObject();
			engine.AddComponent<pcEventSystem>();
			engine.AddComponent<pcPersistentData>();
			level = new GameObject("Level");
			level.AddComponent<pcLevelSettings_CU>()._LevelDefinition = def;
			level.AddComponent<pcLevelLogic_CU>();
			level.AddComponent<pcLevelPenaltySystem>();
			level.AddComponent<pcLevelBonusSystem>();
			// One spawned grime patch, so cleaning one counts as a clean level in the level-beaten
			// test.
			level.AddComponent<pcGrimeSystem>()._GrimeSpawned = 1;
			inMore(level);
		});
		// Set after the build so it applies to any scene change the test makes.
		pcConfig.Instance.SetBool("ENGINE.SceneLoadScreenEnable", false);
		return level;
	}

	[Fact]
	public void DefinitionUnlocksAndClearsThroughTheManagerUnderItsSteamID()
	{
		pcAchivementDefinitionObject ach = Ach("ACH_CLEAN");
		Assert.Equal("ACH_CLEAN", ach.ID);
		Assert.False(ach.IsUnlocked());
		ach.Unlock();
		Assert.True(ach.IsUnlocked());
		// Unlocking goes through the achievements manager under the asset's Steam ID, and the
		// manager logs it once.
		Assert.Equal(1, Logged("Log: pcAchievementsManager: Unlocking ACH_CLEAN"));
		ach.ClearUnlocked();
		Assert.False(ach.IsUnlocked());
		Assert.Equal(1, Logged("Log: pcAchievementsManager: Clearing ACH_CLEAN"));
	}

	[Fact]
	public void CollectingTheListedCollectiblesUnlocksOnce()
	{
		pcAchivementDefinitionObject ach = Ach("ACH_COINS");
		pcAchievement_CU_CollectCollectibles tracker = null;
		pcBonusCollectible[] coins = new pcBonusCollectible[3];
		Rigidbody player = null;
		Level(l =>
		{
			for (int i = 0; i < 3; i++)
			{
				// Coins sit 5 units apart along x (5, 10, 15) with trigger colliders, so the
				// player touches one at a time.
				coins[i] = Put<pcBonusCollectible>("Coin" + i, new Vector3(5f * (i + 1), 0f, 0f), l, typeof(SphereCollider));
				coins[i].GetComponent<SphereCollider>().isTrigger = true;
			}
			tracker = l.AddComponent<pcAchievement_CU_CollectCollectibles>();
			// Only the first two coins are tracked, and both are needed.
			tracker._Collectibles.AddRange(coins.Take(2));
			tracker._Needed = 2;
			tracker._Achievement = ach;
			// The Player tag marks this body as the player. Gravity is off so it stays where it is
			// placed.
			player = new GameObject("Player", typeof(SphereCollider)) { tag = "Player" }.AddComponent<Rigidbody>();
			player.useGravity = false;
		});
		Stub.Step();
		// Collects the untracked coin 2 and the tracked coin 0 first, which leaves the tracker one
		// short.
		foreach (int i in new[] { 2, 0 })
		{
			player.transform.position = coins[i].transform.position;
			// Two frames let the physics step register the trigger contact.
			Stub.Step(2);
		}
		Assert.False(ach.IsUnlocked());
		player.transform.position = coins[1].transform.position;
		Stub.Step(2);
		Assert.True(ach.IsUnlocked());
		Assert.Equal(1, Logged("Log: pcAchievement_CU_CollectCollectibles: All Collectibles Got !"));
		Assert.Equal(1, Logged("Log: pcAchievementsManager: Unlocking ACH_COINS"));
		// The tracker disables itself after unlocking.
		Assert.False(tracker.enabled);
		// All three coins count as bonuses, tracked or not.
		Assert.Equal(3, pcLevelBonusSystem.Instance._BonusCount);
	}

	[Fact]
	public void GrowingTheListedPlantsUnlocksOnce()
	{
		pcAchivementDefinitionObject ach = Ach("ACH_PLANTS");
		pcGrowingPlant[] plants = new pcGrowingPlant[2];
		Level(l =>
		{
			plants[0] = Put<pcGrowingPlant>("Fern", Vector3.zero, l);
			plants[1] = Put<pcGrowingPlant>("Cactus", Vector3.right, l);
			pcAchievement_CU_GrowPlants tracker = l.AddComponent<pcAchievement_CU_GrowPlants>();
			tracker._Plants.AddRange(plants);
			tracker._Achievement = ach;
		});
		Stub.Step();
		GameObject blob = new GameObject("Blob");
		blob.SetActive(false);
		// The spray blob is created inactive and only serves as the message argument.
		pcPlayer_Tool_Sprayer_Blob spray = blob.AddComponent<pcPlayer_Tool_Sprayer_Blob>();
		plants[0].SendMessage("MsgHitBySprayBlob", spray);
		// Spraying the same plant twice still counts as one plant, so the achievement stays
		// locked.
		plants[0].SendMessage("MsgHitBySprayBlob", spray);
		Stub.Step();
		Assert.False(ach.IsUnlocked());
		plants[1].SendMessage("MsgHitBySprayBlob", spray);
		Stub.Step();
		Assert.True(ach.IsUnlocked());
		Assert.Equal(1, Logged("Log: pcAchievement_CU_GrowPlants: All Plants Grown!"));
	}

	[Fact]
	public void ShatteringTheListedVasesUnlocksOnce()
	{
		pcAchivementDefinitionObject ach = Ach("ACH_VASES");
		List<pcSimpleShatterable> vases = new List<pcSimpleShatterable>();
		Level(l =>
		{
			for (int i = 0; i < 4; i++)
			{
				// Each vase gets a box collider, a rigidbody and a child "Pieces" root for its
				// shatter pieces.
				pcSimpleShatterable vase = Put<pcSimpleShatterable>("Vase" + i, new Vector3(2f * i, 0f, 0f), l, typeof(BoxCollider), typeof(Rigidbody));
				vase._ShatterObjectRoot = new GameObject("Pieces");
				vase._ShatterObjectRoot.transform.SetParent(vase.transform);
				vases.Add(vase);
			}
			pcAchievement_CU_ShatterShatterables tracker = l.AddComponent<pcAchievement_CU_ShatterShatterables>();
			// Three of the four vases are tracked, and all three are needed.
			tracker._Shatterables.AddRange(vases.Take(3));
			tracker._Needed = 3;
			tracker._Achievement = ach;
		});
		Stub.Step();
		// Vase 3 is untracked, so after this loop only two tracked vases are shattered.
		foreach (int i in new[] { 3, 0, 1 }) vases[i].ReduceHealth(1f);
		Assert.False(ach.IsUnlocked());
		vases[2].ReduceHealth(1f);
		Assert.True(ach.IsUnlocked());
		Assert.Equal(1, Logged("Log: pcAchievement_CU_ShatterShatterables: All shatterables shattered!"));
		// Every shattered vase adds a penalty, tracked or not, giving four.
		Assert.Equal(4, pcLevelPenaltySystem.Instance._PenaltyCount);
	}

	[Fact]
	public void LevelBeatenActionSetsTheStatOnlyWhenTheLevelIsBeaten()
	{
		void Play(bool inClean)
		{
			Level(l =>
			{
				pcAchievement_CU_OnLevelBeaten action = l.AddComponent<pcAchievement_CU_OnLevelBeaten>();
				(action._Achievement, action._Action, action._StatValue) = (Ach("STAT_DINER"), pcAchievement_CU_OnLevelBeaten.EActionType.SetStatValue, 3);
			});
			Stub.Step();
			// With one grime patch spawned, setting cleaned to 1 makes the level count as beaten,
			// and 0 does not.
			pcGrimeSystem.Instance._GrimeCleaned = inClean ? 1 : 0;
			Stub.Step();
			pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(false);
		}
		Play(false);
		Assert.DoesNotContain(sLog, l => l.Contains("STAT_DINER"));
		// Resetting the stub drops the first level, and Listen clears the log for the second run.
		Stub.Reset();
		Listen();
		Play(true);
		// The stat is set only in the clean run. The action logs its value once, and the manager
		// logs it once.
		Assert.Equal(1, Logged("Log: pcAchivement_CU_OnLevelBeaten: STAT_DINER = SetStatValue [3]"));
		Assert.Equal(1, Logged("Log: pcAchievementsManager: Setting stat STAT_DINER to 3"));
	}

	[Fact]
	public void ObjectActivationRunsItsActionOnceWhenFirstActivated()
	{
		pcAchivementDefinitionObject ach = Ach("ACH_SECRET");
		GameObject secret = null, spoiler = null;
		Begin("pcDiner", () =>
		{
			secret = new GameObject("Secret");
			secret.SetActive(false);
			secret.AddComponent<pcAchievement_OnObjectActivated>()._Achievement = ach;
			spoiler = new GameObject("Spoiler");
			spoiler.SetActive(false);
			pcAchievement_OnObjectActivated clear = spoiler.AddComponent<pcAchievement_OnObjectActivated>();
			(clear._Achievement, clear._Action) = (ach, pcAchievement_OnObjectActivated.EActionType.Clear);
		});
		// Both objects stay inactive for the first frames, so neither action has run yet.
		Stub.Step(2);
		Assert.False(ach.IsUnlocked());
		secret.SetActive(true);
		Stub.Step();
		Assert.True(ach.IsUnlocked());
		secret.SetActive(false);
		// Deactivating and reactivating does not repeat the unlock; the action runs only on first
		// activation.
		secret.SetActive(true);
		Stub.Step();
		Assert.Equal(1, Logged("Log: pcAchievement_OnObjectActivated: ACH_SECRET = Unlock [0]"));
		// The second object's action is Clear, so activating it removes the unlock.
		spoiler.SetActive(true);
		Stub.Step();
		Assert.False(ach.IsUnlocked());
		Assert.Equal(1, Logged("Log: pcAchievementsManager: Clearing ACH_SECRET"));
	}

	[Fact]
	public void PlayStationBootPersistsEnablesAndGoesToTheSplashScreensButStaysInert()
	{
		GameObject after = null;
		Begin("pcBoot", () =>
		{
			after = new GameObject("AfterInit");
			after.SetActive(false);
			new GameObject("PlaystationSDK").AddComponent<CPlaystationSDK>()._AfterInitEnableGO = after;
		});
		Stub.Step();
		Assert.True(CPlaystationSDK.Initialized);
		// Once initialised, the SDK activates the object it was given.
		Assert.True(after.activeSelf);
		Assert.Contains(sLog, l => l.StartsWith("Log: ") && l.Contains("########"));
		Stub.Step();
		// One frame after initialising, the boot moves on to the splash-screen scene.
		Assert.Equal("pcSplashScreens", ActiveScene);
		Assert.True(CPlaystationSDK.Get());
		bool called = false;
		CPlaystationSDK.Get().Save("slot0", "{}", ok => called = true);
		CPlaystationSDK.Get().Load("slot0", (ok, data) => called = true);
		CPlaystationSDK.Get().Delete("slot0", ok => called = true);
		// Save, load and delete never invoke their callbacks here.
		Assert.False(called);
		// No signed-in user is reported as -1.
		Assert.Equal(-1, CPlaystationSDK.GetUserID());
		pcAchivementDefinitionObject ach = Ach("ACH_PS");
		ach.Unlock();
		// Achievements still unlock through the manager while the SDK is inert.
		Assert.True(ach.IsUnlocked());
		new GameObject("SecondSDK").AddComponent<CPlaystationSDK>();
		Stub.Step();
		Assert.Contains("Error: \nCPlaystationSDK: duplicate Created, destroing self!", sLog);
		// A second SDK logs an error and destroys its own object.
		Assert.Null(GameObject.Find("SecondSDK"));
	}

	[Fact]
	public void NintendoShimsStayUnreadyAndASecondInputDestroysItself()
	{
		Begin("pcBoot", () =>
		{
			new GameObject("NintendoSDK").AddComponent<CNintendoSDK>();
			new GameObject("Input1").AddComponent<CNintendoInput>();
			new GameObject("Input2").AddComponent<CNintendoInput>();
			GameObject ps = new GameObject("PS");
			// PlayStation components are added side by side to check that they start without
			// exceptions. Only the PS5 achievement manager is initialised explicitly.
			ps.AddComponent<CPS4AchievementManager>(); ps.AddComponent<CPS5AchievementManager>().Init();
			ps.AddComponent<CPS4SaveInterface>(); ps.AddComponent<CPS4SaveOnDisable>(); ps.AddComponent<CPS5SaveInterface>();
			ps.AddComponent<CPlayStationAchievement>(); ps.AddComponent<CPlayStationActivityObject>();
		});
		Stub.Step(2);
		Assert.Contains("Log: NintendoSDK Awakes...", sLog);
		Assert.False(CNintendoSDK.IsReady());
		Assert.Null(CNintendoSDK.Get());
		// The second input component reports the existing instance and destroys itself, so Input1
		// stays the one returned.
		Assert.Equal(1, Logged("Error: Trying to Awake CNintendoInput sInstance, but it's already set, WACK"));
		Assert.Equal("Input1", CNintendoInput.Get().name);
		Assert.Null(GameObject.Find("Input2"));
		Assert.DoesNotContain(sLog, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void DlcLicenceStaysRefusedWithoutSteamAndBundlesDoNotLoad()
	{
		// Two placeholder bundle files are written into a redirected streaming-assets folder.
		string assets = Path.Combine(Application.persistentDataPath, "StreamingAssets");
		Directory.CreateDirectory(assets);
		Application.streamingAssetsPath = assets;
		File.WriteAllText(Path.Combine(assets, "pc_dlc_b_scenes"), "UnityFS bundle");
		File.WriteAllText(Path.Combine(assets, "pc_dlc_b_data"), "UnityFS data");
		pcDLCManager dlc = null;
		Begin("pcBoot", () =>
		{
			dlc = Scenes.BuildEngineObject().AddComponent<pcDLCManager>();
			dlc._DLCs.Add(new pcDLCManager.CDLCInfo { _Name = "Tenement", _RequiresAssetBundle = true, _SteamAppID = 1234 });
			dlc._DLCs.Add(new pcDLCManager.CDLCInfo { _Name = "Castle", _RequiresAssetBundle = true, _SteamAppID = 5678, _ScenesBundleName = "pc_dlc_b_scenes" });
		});
		Stub.Step();
		Assert.Same(dlc, pcDLCManager.Instance);
		// Each listed DLC gets its own module component.
		Assert.Equal(2, dlc.GetComponents<pcDLCManager_Module_PC_Editor>().Length);
		Assert.Contains("Log: > DLC Checking Steam License for [5678] - Steam not init or not running", sLog);
		// DLC names match regardless of case. Without Steam, the license check still finishes, so
		// it counts as fetched.
		Assert.True(dlc.GetDLCInterface("CASTLE").HasFetchedLicense());
		// Both known DLCs are refused without Steam, and the unknown name "Moon" logs an error.
		Assert.False(dlc.HasLicense("tenement") || dlc.HasLicense("Castle") || dlc.HasLicense("Moon"));
		Assert.Contains("Error: pcDLCManager: Checking License for Unknown DLC: Moon", sLog);

		pcDLCManager.IDLCModule castle = dlc.GetDLCInterface("Castle");
		// The bundle name is trimmed and lowercased, and the load fails because the file content
		// is not a loadable bundle.
		castle.LoadBundeAsync(" PC_DLC_B_Data");
		Stub.Step();
		Assert.False(castle.IsBundleLoaded("pc_dlc_b_data"));
		Assert.Contains(sLog, l => l.StartsWith("Error: pcDLCManager_Module_StreamingAsset_Base can't LoadBundleAsync [LeafBlowerMan.DLC.A][pc_dlc_b_data]"));

		// Loading from bytes returns an object for the file content. The three-byte array returns
		// null and logs a load error.
		Assert.NotNull(pcDLCManager.LoadBundle_FromBinary(File.ReadAllBytes(Path.Combine(assets, "pc_dlc_b_data")), "data"));
		Assert.Null(pcDLCManager.LoadBundle_FromBinary(new byte[] { 1, 2, 3 }, "junk"));
		Assert.Contains("Error: DLC Manager: DLC Bundle exists but failed to load: junk", sLog);
	}
}
