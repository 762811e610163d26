/*
 * Drives a quest with one step and one task through a stubbed engine. It checks the quest's state,
 * names, saved record, and the order in which messages and callbacks fire. Quest<T> builds each
 * scene and wires every UnityEvent listener, Watch component and Events component to append to the
 * static Watch.sSeen list. Each test clears that list before loading. The engine object, which
 * holds the lines and the quest save store, is built only when none exists. That lets a second
 * load of the same level within one test meet the store the first load wrote. Tracker and Body
 * supply a trigger zone and gravity-free bodies for the trigger-count tasks.
 */
using System.Collections.Generic;
using PC;
using Rewired;
using UnityEngine;
using Xunit;

public class QuestTests : EngineTest
{
	/// <summary>
	/// Listens for quest events through pcEventSystem and appends them to Watch.sSeen. The loaded
	/// callback also records the quest state, so the reload test can see which state was restored.
	/// </summary>
	class Events : MonoBehaviour, IQuestStateChanged, IQuestStateLoadedFromPersistentData
	{
		/// <summary>
		/// Registration happens in Awake, on the object Quest creates first, so the listeners exist
		/// before the quest starts itself.
		/// </summary>
		void Awake() { pcEventSystem.Register<IQuestStateChanged>(this); pcEventSystem.Register<IQuestStateLoadedFromPersistentData>(this); }
		public void OnQuestStarted(pcQuest inQuest) => Watch.sSeen.Add("started");
		public void OnQuestStateChanged(pcQuest inQuest) => Watch.sSeen.Add("changed");
		public void OnQuestUnhidden(pcQuest inQuest) => Watch.sSeen.Add("unhidden");
		public void OnQuestStateLoaded(pcQuest inQuest) => Watch.sSeen.Add("loaded " + inQuest.State);
	}

	// Records the quest messages and callbacks that reach quest, step and task.
	class Watch : MonoBehaviour
	{
		/// <summary>
		/// Static, so it survives scene loads and collects entries from quest, step, task and event
		/// listeners in one ordered list. Each test clears it before loading, because entries
		/// otherwise accumulate across loads.
		/// </summary>
		public static List<string> sSeen = new List<string>();
		void MsgQuestStart() => sSeen.Add("MsgQuestStart");
		/// <summary>
		/// The flag separates a live end (False on the first run) from an end restored from saved
		/// data (True on reload).
		/// </summary>
		void MsgQuestEndSuccess(bool inLoaded) => sSeen.Add("MsgQuestEndSuccess " + inLoaded);
		void MsgQuestStepStart() => sSeen.Add("MsgQuestStepStart");
		void MsgQuestStepEnd() => sSeen.Add("MsgQuestStepEnd");
		void MsgQuestTaskCompletedSuccess() => sSeen.Add("MsgQuestTaskCompletedSuccess");
	}

	// Loads inScene with the level's shared objects (event system, prefab library, and once the engine object with lines and the quest save store) and a quest "inQuest" whose one step holds the task "inTask".
	static T Quest<T>(string inScene, string inQuest, string inTask, System.Action<T> inSetup = null, string inLines = "") where T : pcQuestTask
	{
		// Assigned inside the build callback, so it stays null until Begin has loaded the scene.
		T task = null;
		Begin(inScene, () =>
		{
			new GameObject("EventSystem", typeof(pcEventSystem), typeof(Events));
			new GameObject("PrefabLibrary").AddComponent<pcPrefabLibrary>();
			if (!pcEngineObject.Instance)
			{
				GameObject engine = Scenes.BuildEngineObject();
				engine.AddComponent<pcLocalizer>()._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry>();
				// The lines source is a CSV with a "Key,english" header, followed by inLines as
				// newline-separated "key,text" rows. The default empty string leaves only the
				// header.
				engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset("Key,english\n" + inLines) };
				engine.AddComponent<pcQuestPersistentData>();
			}
			// The quest's object name takes part in its save key and line key: level "pcDiner"
			// with quest "FindCat" is saved as "pcdiner.findcat".
			pcQuest quest = new GameObject(inQuest, typeof(Watch)).AddComponent<pcQuest>();
			quest._StartOnStart = true;
			quest._OnQuestStart.AddListener((q, loaded) => Watch.sSeen.Add("OnQuestStart"));
			quest._OnQuestEnd.AddListener((q, loaded) => Watch.sSeen.Add("OnQuestEnd " + loaded));
			pcQuestStep step = new GameObject("Step", typeof(Watch)).AddComponent<pcQuestStep>();
			step.transform.SetParent(quest.transform, false);
			step._OnStepStart.AddListener(s => Watch.sSeen.Add("OnStepStart"));
			step._OnStepEnd.AddListener(s => Watch.sSeen.Add("OnStepEnd"));
			// The task sits under the step, which sits under the quest, so task.transform.root
			// reaches the quest.
			task = new GameObject(inTask, typeof(Watch)).AddComponent<T>();
			task.transform.SetParent(step.transform, false);
			task._OnTaskCompletedSuccess.AddListener(t => Watch.sSeen.Add("OnTaskCompletedSuccess"));
			// Setup runs inside the build callback, after the hierarchy exists but before any
			// frame, so whatever it creates belongs to the scene from the start.
			inSetup?.Invoke(task);
		});
		// Three frames let the quest start itself; the tests expect InProgress by the time this
		// returns.
		Stub.Step(3);
		return task;
	}

	/// <summary>
	/// A trigger BoxCollider of default unit size at the origin, so it covers points within 0.5 on
	/// each axis.
	/// </summary>
	static CCollisionTracker Tracker()
	{
		GameObject zone = new GameObject("Zone");
		zone.AddComponent<BoxCollider>().isTrigger = true;
		return zone.AddComponent<CCollisionTracker>();
	}

	static Transform Body(string inName, Vector3 inPos, Transform inParent = null)
	{
		// The parent is set before the world position, so the body ends at inPos whatever its
		// parent is. Turning gravity off keeps it where it was placed.
		GameObject go = new GameObject(inName, typeof(SphereCollider));
		go.transform.SetParent(inParent, false);
		go.transform.position = inPos;
		go.AddComponent<Rigidbody>().useGravity = false;
		return go.transform;
	}

	[Fact]
	public void QuestSucceedsWhenItsTaskCompletesAndIsRestoredCompletedOnReload()
	{
		System.Action<pcQuestTask_ObjectsInTrigger> setup = t =>
		{
			t._RequiredCount = 3;
			t._CollisionTracker = Tracker();
			// The cats start at z = 5, outside the unit trigger at the origin, so progress reads
			// "0/3".
			for (int i = 0; i < 3; i++) Body("Cat" + i, new Vector3(i, 0, 5));
		};
		Watch.sSeen.Clear();
		pcQuestTask_ObjectsInTrigger task = Quest("pcDiner", "FindCat", "BringCats", setup);
		pcQuest quest = task.Quest;
		Assert.True(quest.State == pcQuest.EState.InProgress && task.GetCompletionProgressText() == "0/3");
		// Every body lands within 0.3 of the origin, inside the box's 0.5 half-size, so all three
		// are counted.
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) rb.transform.position = Random.insideUnitSphere * 0.3f;
		Stub.Step(3);
		Assert.True(quest.State == pcQuest.EState.CompletedSuccess && task.GetCompletionProgressText() == "3/3");
		Assert.True(quest.name == "FindCat [SUCCESS]" && task.name == "[OK] BringCats");
		// Expected order: the step starts before the quest, and the task completes before the step
		// ends. "changed" appears twice, once for the task and once for the step end.
		Assert.Equal(new[] { "MsgQuestStepStart", "OnStepStart", "MsgQuestStart", "started", "OnQuestStart", "OnTaskCompletedSuccess", "MsgQuestTaskCompletedSuccess",
			"changed", "MsgQuestStepEnd", "OnStepEnd", "changed", "MsgQuestEndSuccess False", "OnQuestEnd False" }, Watch.sSeen);
		pcQuestPersistentData.CQuestData saved = pcQuestPersistentData.Instance.GetQuestData("pcdiner.findcat");
		Assert.True(saved._State == pcQuest.EState.CompletedSuccess && saved._LevelID == "pcDiner");

		Watch.sSeen.Clear();
		// Loading the scene again restores the saved success. Only the end message, the load event
		// and the end callback fire, each flagged as loaded, with no start or step entries.
		task = Quest("pcDiner", "FindCat", "BringCats", setup);
		Assert.Equal(pcQuest.EState.CompletedSuccess, task.transform.root.GetComponent<pcQuest>().State);
		Assert.Equal(new[] { "MsgQuestEndSuccess True", "loaded CompletedSuccess", "OnQuestEnd True" }, Watch.sSeen);
	}

	[Fact]
	public void QuestAndTaskNamesComeFromLinesElseFromTheirFieldsAndMiniTutorialTasksUseTutorialLines()
	{
		pcQuestTask mop = null;
		pcQuestTask sweep = Quest<pcQuestTask>("pcTutorialMini", "Lesson", "Sweep", t =>
		{
			// The field value differs from the line on purpose, so the asserts show that the line
			// wins for the prepared name while export still uses the field.
			t.transform.root.GetComponent<pcQuest>()._QuestName = "Lesson name";
			mop = new GameObject("Mop").AddComponent<pcQuestTask>();
			mop.transform.SetParent(t.transform.parent, false);
			mop._Name = "Mop it";
		}, "pctutorialmini.lesson,Learn to clean\npctutorial.lesson.sweep,Sweep the floor");
		Assert.Equal("Learn to clean", sweep.Quest.GetPreparedName());
		Assert.Equal("pctutorialmini.lesson\tLesson name", sweep.Quest.GetLocalizationExportText());
		Assert.Equal("Sweep the floor", sweep.GetPreparedName());
		// Mop has no line, so its name falls back to _Name, and its export key ends with the
		// object name "Mop".
		Assert.Equal("Mop it", mop.GetPreparedName());
		Assert.Equal("pctutorialmini.lesson.Mop\tMop it", mop.GetLocalizationExportText());
	}

	[Fact]
	public void SpecificObjectsTaskCountsOnlyItsObjectsNotHeldByThePlayer()
	{
		pcQuestTask_SpecificObjectsInTrigger task = Quest<pcQuestTask_SpecificObjectsInTrigger>("pcDiner", "Dishes", "StackPlates", t =>
		{
			t._CollisionTracker = Tracker();
			t._NotHeldByPlayer = true;
			t._ObjectRoot = new GameObject("Plates");
			Body("Plate0", new Vector3(0, 0, 5), t._ObjectRoot.transform);
			Body("Plate1", new Vector3(2, 0, 5), t._ObjectRoot.transform);
			// The cup lies outside _ObjectRoot, so it never counts; the total is the two plates.
			Body("Cup", Vector3.zero);
			new GameObject("Player") { tag = "Player" };
		});
		Assert.Equal("0/2", task.GetCompletionProgressText());
		Transform held = task._ObjectRoot.transform.GetChild(1);
		// Reparenting under the Player-tagged object makes this plate count as held. It is then
		// excluded even though it sits inside the zone, giving "1/2".
		held.SetParent(GameObject.FindWithTag("Player").transform, true);
		task._ObjectRoot.transform.GetChild(0).position = new Vector3(0.2f, 0, 0);
		held.position = new Vector3(-0.2f, 0, 0);
		Stub.Step(3);
		Assert.True(task.GetCompletionProgressText() == "1/2" && !task.IsCompletedAny);
		// Releasing the plate lets both plates count, which completes the task and the quest's
		// only step.
		held.SetParent(null, true);
		Stub.Step(3);
		Assert.True(task.State == pcQuestTask.EState.CompletedSuccess && task.Quest.State == pcQuest.EState.CompletedSuccess);
	}

	[Fact]
	public void PollingTasksCompleteOnPhotoToggleReleaseWhileUnpausedAndOnCutsceneEnd()
	{
		pcCutscene story = null;
		pcQuestTask_PlayCutscene watch = null;
		pcQuestTask_PhotoModeEnter photo = Quest<pcQuestTask_PhotoModeEnter>("pcDiner", "Snap", "TakePhoto", t =>
		{
			new GameObject("CutsceneManager").AddComponent<pcCutsceneManager>();
			story = new GameObject("Story", typeof(pcCutscenePlayer_Base)).AddComponent<pcCutscene>();
			watch = new GameObject("HearStory").AddComponent<pcQuestTask_PlayCutscene>();
			watch.transform.SetParent(t.transform.parent, false);
			watch._CutScene = story;
			watch._TriggerOn = pcQuestTask_PlayCutscene.ETriggerOn.End;
		});
		Player pad = ReInput.players.GetPlayer(0);
		// With time stopped, a press and release of the photo toggle must not complete the task.
		Time.timeScale = 0f;
		pad.SetButton("Photomode Toggle", true); Stub.Step(); pad.SetButton("Photomode Toggle", false); Stub.Step();
		Assert.False(photo.IsCompletedAny);
		Time.timeScale = 1f;
		// Holding the button is not enough; completion comes on release.
		pad.SetButton("Photomode Toggle", true); Stub.Step();
		Assert.False(photo.IsCompletedAny);
		pad.SetButton("Photomode Toggle", false); Stub.Step();
		Assert.Equal(pcQuestTask.EState.CompletedSuccess, photo.State);

		// _TriggerOn is End, so starting the cutscene leaves the task open until CutsceneEnd.
		story.CutsceneStart();
		Stub.Step(3);
		Assert.False(watch.IsCompletedAny);
		story.CutsceneEnd();
		Stub.Step(2);
		// Both tasks share one step, so the quest succeeds only once the second task is done.
		Assert.True(watch.State == pcQuestTask.EState.CompletedSuccess && watch.Quest.State == pcQuest.EState.CompletedSuccess);
	}
}
