using System.Collections.Generic;
using PC;
using Rewired;
using UnityEngine;
using Xunit;

public class QuestTests : EngineTest
{
	/// <summary>Records every quest message and event that reaches it.</summary>
	class Events : MonoBehaviour, IQuestStateChanged, IQuestStateLoadedFromPersistentData
	{
		void Awake() { pcEventSystem.Register<IQuestStateChanged>(this); pcEventSystem.Register<IQuestStateLoadedFromPersistentData>(this); }
		public void OnQuestStarted(pcQuest inQuest) => Watch.sSeen.Add("started");
		public void OnQuestStateChanged(pcQuest inQuest) => Watch.sSeen.Add("changed");
		public void OnQuestUnhidden(pcQuest inQuest) => Watch.sSeen.Add("unhidden");
		public void OnQuestStateLoaded(pcQuest inQuest) => Watch.sSeen.Add("loaded " + inQuest.State);
	}

	class Watch : MonoBehaviour
	{
		public static List<string> sSeen = new List<string>();
		void MsgQuestStart() => sSeen.Add("MsgQuestStart");
		void MsgQuestEndSuccess(bool inLoaded) => sSeen.Add("MsgQuestEndSuccess " + inLoaded);
		void MsgQuestStepStart() => sSeen.Add("MsgQuestStepStart");
		void MsgQuestStepEnd() => sSeen.Add("MsgQuestStepEnd");
		void MsgQuestTaskCompletedSuccess() => sSeen.Add("MsgQuestTaskCompletedSuccess");
	}

	/// <summary>The level's shared objects (event system, prefab library with the quest sounds, lines) and the save store kept across loads.</summary>
	static void Level(string inLines = "")
	{
		new GameObject("EventSystem").AddComponent<pcEventSystem>().gameObject.AddComponent<Events>();
		pcPrefabLibrary lib = new GameObject("PrefabLibrary").AddComponent<pcPrefabLibrary>();
		lib._QuestStartedSFX = new CAudioClipList(); lib._QuestSuccessSFX = new CAudioClipList(); lib._QuestFailSFX = new CAudioClipList();
		lib._QuestTaskSuccessSFX = new CAudioClipList(); lib._QuestTaskFailSFX = new CAudioClipList();
		if (pcEngineObject.Instance) return;
		GameObject engine = Scenes.BuildEngineObject();
		engine.AddComponent<pcLocalizer>()._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry>();
		engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset("Key,english\n" + inLines) };
		engine.AddComponent<pcQuestPersistentData>();
	}

	/// <summary>A quest object with one step holding the given task (with a watch on each level).</summary>
	static T Quest<T>(string inQuest, string inTask, bool inStartOnStart = true) where T : pcQuestTask
	{
		pcQuest quest = new GameObject(inQuest).AddComponent<pcQuest>();
		quest._StartOnStart = inStartOnStart;
		quest.gameObject.AddComponent<Watch>();
		quest._OnQuestStart.AddListener((q, loaded) => Watch.sSeen.Add("OnQuestStart"));
		quest._OnQuestEnd.AddListener((q, loaded) => Watch.sSeen.Add("OnQuestEnd " + loaded));
		pcQuestStep step = new GameObject("Step").AddComponent<pcQuestStep>();
		step.transform.SetParent(quest.transform, false);
		step.gameObject.AddComponent<Watch>();
		step._OnStepStart.AddListener(s => Watch.sSeen.Add("OnStepStart"));
		step._OnStepEnd.AddListener(s => Watch.sSeen.Add("OnStepEnd"));
		T task = new GameObject(inTask).AddComponent<T>();
		task.transform.SetParent(step.transform, false);
		task.gameObject.AddComponent<Watch>();
		task._OnTaskCompletedSuccess.AddListener(t => Watch.sSeen.Add("OnTaskCompletedSuccess"));
		return task;
	}

	static CCollisionTracker Tracker()
	{
		GameObject zone = new GameObject("Zone");
		zone.AddComponent<BoxCollider>().isTrigger = true;
		return zone.AddComponent<CCollisionTracker>();
	}

	static GameObject Body(string inName, Vector3 inPos, Transform inParent = null)
	{
		GameObject go = new GameObject(inName);
		go.transform.SetParent(inParent, false);
		go.transform.position = inPos;
		go.AddComponent<SphereCollider>().radius = 0.2f;
		go.AddComponent<Rigidbody>().useGravity = false;
		return go;
	}

	[Fact]
	public void QuestSucceedsWhenItsTaskCompletesAndIsRestoredCompletedOnReload()
	{
		pcQuestTask_ObjectsInTrigger task = null;
		void Build()
		{
			Level();
			task = Quest<pcQuestTask_ObjectsInTrigger>("FindCat", "BringCats");
			task._RequiredCount = 3;
			task._CollisionTracker = Tracker();
			for (int i = 0; i < 3; i++) Body("Cat" + i, new Vector3(i, 0, 5));
		}
		Watch.sSeen.Clear();
		Begin("pcDiner", Build);
		Stub.Step(5);
		pcQuest quest = task.Quest;
		Assert.Equal(pcQuest.EState.InProgress, quest.State);
		Assert.Equal("0/3", task.GetCompletionProgressText());
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.transform.position = Vector3.zero + Random.insideUnitSphere * 0.3f;
		Stub.Step(3);
		Assert.Equal("3/3", task.GetCompletionProgressText());
		Assert.Equal(pcQuest.EState.CompletedSuccess, quest.State);
		Assert.Equal("FindCat [SUCCESS]", quest.name);
		Assert.Equal("[OK] BringCats", task.name);
		Assert.Equal(new[] { "MsgQuestStepStart", "OnStepStart", "MsgQuestStart", "started", "OnQuestStart", "OnTaskCompletedSuccess", "MsgQuestTaskCompletedSuccess",
			"changed", "MsgQuestStepEnd", "OnStepEnd", "changed", "MsgQuestEndSuccess False", "OnQuestEnd False" }, Watch.sSeen);
		pcQuestPersistentData.CQuestData saved = pcQuestPersistentData.Instance.GetQuestData("pcdiner.findcat");
		Assert.Equal(pcQuest.EState.CompletedSuccess, saved._State);
		Assert.Equal("pcDiner", saved._LevelID);

		Watch.sSeen.Clear();
		Begin("pcDiner", Build);
		Stub.Step(5);
		Assert.Equal(pcQuest.EState.CompletedSuccess, task.transform.root.GetComponent<pcQuest>().State);
		Assert.Equal(new[] { "MsgQuestEndSuccess True", "loaded CompletedSuccess", "OnQuestEnd True" }, Watch.sSeen);
	}

	[Fact]
	public void QuestAndTaskNamesComeFromLinesElseFromTheirFieldsAndMiniTutorialTasksUseTutorialLines()
	{
		pcQuestTask sweep = null, mop = null;
		Begin("pcTutorialMini", () =>
		{
			Level("pctutorialmini.lesson,Learn to clean\npctutorial.lesson.sweep,Sweep the floor");
			sweep = Quest<pcQuestTask>("Lesson", "Sweep");
			mop = new GameObject("Mop").AddComponent<pcQuestTask>();
			mop.transform.SetParent(sweep.transform.parent, false);
			mop._Name = "Mop it";
			sweep.transform.root.GetComponent<pcQuest>()._QuestName = "Lesson name";
		});
		Stub.Step(2);
		Assert.Equal("Learn to clean", sweep.Quest.GetPreparedName());
		Assert.Equal("pctutorialmini.lesson\tLesson name", sweep.Quest.GetLocalizationExportText());
		Assert.Equal("Sweep the floor", sweep.GetPreparedName());
		Assert.Equal("Mop it", mop.GetPreparedName());
		Assert.Equal("pctutorialmini.lesson.Mop\tMop it", mop.GetLocalizationExportText());
	}

	[Fact]
	public void SpecificObjectsTaskCountsOnlyItsObjectsNotHeldByThePlayer()
	{
		pcQuestTask_SpecificObjectsInTrigger task = null;
		GameObject player = null;
		Begin("pcDiner", () =>
		{
			Level();
			task = Quest<pcQuestTask_SpecificObjectsInTrigger>("Dishes", "StackPlates");
			task._CollisionTracker = Tracker();
			task._NotHeldByPlayer = true;
			task._ObjectRoot = new GameObject("Plates");
			Body("Plate0", new Vector3(0, 0, 5), task._ObjectRoot.transform);
			Body("Plate1", new Vector3(2, 0, 5), task._ObjectRoot.transform);
			Body("Cup", Vector3.zero);
			player = new GameObject("Player") { tag = "Player" };
		});
		Stub.Step(3);
		Assert.Equal("0/2", task.GetCompletionProgressText());
		GameObject held = task._ObjectRoot.transform.GetChild(1).gameObject;
		held.transform.SetParent(player.transform, true);
		task._ObjectRoot.transform.GetChild(0).position = new Vector3(0.2f, 0, 0);
		held.transform.position = new Vector3(-0.2f, 0, 0);
		Stub.Step(3);
		Assert.Equal("1/2", task.GetCompletionProgressText());
		Assert.False(task.IsCompletedAny);
		held.transform.SetParent(null, true);
		Stub.Step(3);
		Assert.Equal(pcQuestTask.EState.CompletedSuccess, task.State);
		Assert.Equal(pcQuest.EState.CompletedSuccess, task.Quest.State);
	}

	[Fact]
	public void PhotoModeTaskCompletesOnToggleReleaseOnlyWhileTheGameRuns()
	{
		pcQuestTask_PhotoModeEnter task = null;
		Begin("pcDiner", () => { Level(); task = Quest<pcQuestTask_PhotoModeEnter>("Snap", "TakePhoto"); });
		Player pad = ReInput.players.GetPlayer(0);
		Stub.Step(2);
		Time.timeScale = 0f;
		pad.SetButton("Photomode Toggle", true); Stub.Step(); pad.SetButton("Photomode Toggle", false); Stub.Step();
		Assert.False(task.IsCompletedAny);
		Time.timeScale = 1f;
		pad.SetButton("Photomode Toggle", true); Stub.Step();
		Assert.False(task.IsCompletedAny);
		pad.SetButton("Photomode Toggle", false); Stub.Step();
		Assert.Equal(pcQuestTask.EState.CompletedSuccess, task.State);
	}

	[Fact]
	public void CutsceneTaskCompletesWhenItsCutsceneEnds()
	{
		pcQuestTask_PlayCutscene task = null;
		Begin("pcDiner", () =>
		{
			Level();
			new GameObject("CutsceneManager").AddComponent<pcCutsceneManager>();
			task = Quest<pcQuestTask_PlayCutscene>("Chat", "HearStory");
			task._TriggerOn = pcQuestTask_PlayCutscene.ETriggerOn.End;
			GameObject cs = new GameObject("Story");
			cs.AddComponent<pcCutscenePlayer_Base>();
			task._CutScene = cs.AddComponent<pcCutscene>();
		});
		Stub.Step(2);
		task._CutScene.CutsceneStart();
		Stub.Step(3);
		Assert.False(task.IsCompletedAny);
		task._CutScene.CutsceneEnd();
		Stub.Step(2);
		Assert.Equal(pcQuestTask.EState.CompletedSuccess, task.State);
	}
}
