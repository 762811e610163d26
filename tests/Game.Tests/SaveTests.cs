// Area 3 (save): save slots on disk, the progress store and the quest-state store.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests : EngineTest
{
	/// <summary>
	/// persistentDataPath is set to a fresh temp folder for each test by EngineTest, so slot files
	/// never carry over between tests.
	/// </summary>
	static string SaveFolder => Path.Combine(Application.persistentDataPath, "saves");

	/// <summary>The boot scene's engine object with the save managers on it, started for one frame.</summary>
	static void Boot()
	{
		// Boot builds a new engine object each time. Slot files a test wants read at start-up must
		// be written before it is called, as the first test does.
		Begin("pcBoot", () =>
		{
			GameObject engine = Scenes.BuildEngineObject();
			engine.AddComponent<pcPersistentData>();
			engine.AddComponent<pcQuestPersistentData>();
			engine.AddComponent<pcSaveGameManager>();
		});
		Stub.Step();
	}

	/// <summary>
	/// Writes a slot in the layout the loader reads: "key: value" header lines, a DATA_START line,
	/// then each store's JSON between its START and END markers. inTime fills _TimestampUT, which
	/// orders the slots.
	/// </summary>
	static void WriteSlot(string inFile, string inID, int inTime, int inCash)
	{
		Directory.CreateDirectory(SaveFolder);
		File.WriteAllText(Path.Combine(SaveFolder, inFile), "_SlotID: " + inID + "\n_TimestampUT: " + inTime + "\n_Timestamp: 1/2/2025 12:30:00\nDATA_START\n"
			+ "###pcPersistentData_START###{\"_Cash\":" + inCash + "}###pcPersistentData_END###\n\n"
			+ "###pcQuestPersistentData_START###{\"_Quests\":[{\"_QuestID\":\"q1\",\"_LevelID\":\"pcDiner\",\"_State\":2}]}###pcQuestPersistentData_END###");
	}

	[Fact]
	public void BootLoadsTheSlotIntoProgressAndQuestData()
	{
		WriteSlot("slot_main.sav", "main", 100, 500);
		// Although its timestamp of 200 is newer, the test expects this file not to become a slot.
		// Cash stays 500 and "main" is the only slot listed.
		WriteSlot("backup.SAV", "backup", 200, 9);
		Boot();
		Assert.Equal(500, pcPersistentData.Instance._Cash);
		// The level ID is matched regardless of case, so "PCDINER" finds the quest saved under
		// "pcDiner".
		Assert.Equal(1, pcQuestPersistentData.Instance.GetCompletedSuccessQuestCountForLevel("PCDINER"));
		Assert.Equal(new[] { "main" }, pcSaveGameManager.Instance.GetSlotsSortedByDate().Select(s => s._SlotID));
		Assert.Equal("1/2/2025 12:30:00", pcSaveGameManager.Instance.GetNewestSlot()._Timestamp);
	}

	[Fact]
	public void SaveGameWritesHeaderAndSectionsThatLoadBack()
	{
		// Sets the value the header is expected to report as _EngineVersion.
		Application.version = "1.0";
		Boot();
		pcPersistentData data = pcPersistentData.Instance;
		data._Cash = 42;
		data.GetLevelData("pcDiner")._StarsEarned = 3;
		data._Tools.SetToolStatLevel("Broom_Size", 2);
		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		// No slot was loaded, so the save is expected to go to slot "main" in file slot_main.sav.
		pcSaveGameManager.Instance.SaveGame();

		string text = File.ReadAllText(Path.Combine(SaveFolder, "slot_main.sav"));
		foreach (string line in new[] { "_SaveGameVersion: 0\n", "_SlotID: main\n", "_FileName: slot_main.sav\n", "_EngineVersion: 1.0\n", "_ScenarioID: CU\n", "_ScenarioVersion: 1\n" })
			Assert.Contains(line, text);
		Assert.Contains("DATA_START\n###pcPersistentData_START###{", text);
		Assert.Contains("\"_Cash\":42", text);
		Assert.Contains("###pcQuestPersistentData_START###", text);

		data.ResetAllProgress();
		// The slot list is rescanned from disk before loading by ID, so the file SaveGame just
		// wrote is found.
		pcSaveGameManager.Instance.LoadAllSlotInfo(true);
		pcSaveGameManager.Instance.LoadGameFromSlot("main");
		Assert.Equal(42, data._Cash);
		// Reading back uses different case than writing ("PCDINER", "broom_size"); both lookups
		// still match.
		Assert.Equal(3, data.GetLevelData("PCDINER")._StarsEarned);
		Assert.Equal(2, data._Tools.GetToolStatLevel("broom_size"));
		Assert.Equal(pcQuest.EState.CompletedSuccess, pcQuestPersistentData.Instance.GetQuestData("q1")._State);
	}

	[Fact]
	public void SlotsSortNewestFirstLoadByIdAndDeleteTheirFiles()
	{
		WriteSlot("slot_a.sav", "a", 100, 1);
		WriteSlot("slot_b.sav", "b", 300, 2);
		// The timestamps 100, 300 and 200 sort newest first as b, c, a.
		WriteSlot("slot_c.sav", "c", 200, 3);
		Boot();
		pcSaveGameManager saves = pcSaveGameManager.Instance;
		Assert.Equal(new[] { "b", "c", "a" }, saves.GetSlotsSortedByDate().Select(s => s._SlotID));
		Assert.Equal("b", saves.GetNewestSlot()._SlotID);
		// Loading a slot by ID replaces progress with that file's data, so cash becomes 3.
		saves.LoadGameFromSlot("c");
		Assert.Equal(3, pcPersistentData.Instance._Cash);

		saves.DeleteSlot("a");
		Assert.False(File.Exists(Path.Combine(SaveFolder, "slot_a.sav")));
		Assert.True(saves.HasAnySlots());
		saves.DeleteAllSlotData();
		Assert.False(saves.HasAnySlots());
		// After DeleteAllSlotData the folder still exists but holds no files.
		Assert.Empty(Directory.GetFiles(SaveFolder));
	}

	[Fact]
	public void SceneWithSaveOnStartWritesCurrentProgress()
	{
		Boot();
		pcPersistentData.Instance._Cash = 7;
		// The scene's only object carries pcSaveGameOnStart. Two frames let the scene load and
		// that component start, which writes cash 7 to the default slot.
		Stub.RegisterScene("pcOverworld", () => new GameObject("Save", typeof(pcSaveGameOnStart)));
		SceneManager.LoadScene("pcOverworld");
		Stub.Step(2);
		Assert.Contains("\"_Cash\":7", File.ReadAllText(Path.Combine(SaveFolder, "slot_main.sav")));
	}

	[Fact]
	public void ProgressStoreKeepsLevelsCashAndStars()
	{
		Boot();
		// The debug star value of 5 does not show up in the star totals below, which count only
		// the stars set on level data.
		new GameObject("Debug", typeof(pcDebugSettings_CU)).GetComponent<pcDebugSettings_CU>()._EditorEarnedStars = 5;
		pcPersistentData data = pcPersistentData.Instance;
		PC.CLevelData diner = data.GetLevelData("pcDiner");
		// IDs are stored lowercase, and any casing returns the same CLevelData object.
		Assert.Equal("pcdiner", diner._LevelID);
		Assert.False(diner._IsBeaten);
		Assert.Same(diner, data.GetLevelData("PCDINER"));
		diner._IsBeaten = true;
		diner._StarsEarned = 3;
		PC.CLevelData tutorial = data.GetLevelData("pcTutorial_01");
		tutorial._IsBeaten = tutorial._IsTutorial = true;
		tutorial._StarsEarned = 1;
		// Two levels are beaten and one is a tutorial, so the counts are 2 including it and 1
		// excluding it.
		Assert.Equal((2, 1), (data.GetLevelBeatenCount(), data.GetLevelBeatenCount_ExcludeTutorial()));
		// Stars are 3 for the diner plus 1 for the tutorial: 4 with tutorials, 3 without.
		Assert.Equal((4, 3), (data.GetTotalEarnedStars(true), data.GetTotalEarnedStars(false)));

		data.AddCash(25);
		data.SubstractCash(10);
		// Spending lowers _Cash only, so after +25 and -10 cash is 15 while total earned stays 25.
		Assert.Equal((15, 25), (data._Cash, data._TotalCashEarned));

		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		// Recreating keeps _IsBeaten, clears the stars to 0, and drops that level's quest records.
		PC.CLevelData fresh = data.DeleteAndRecreateLevelData("PCDiner");
		Assert.True(fresh._IsBeaten);
		Assert.Equal(0, fresh._StarsEarned);
		Assert.Same(fresh, data.GetLevelData("pcdiner"));
		Assert.Equal(0, pcQuestPersistentData.Instance.GetCompletedSuccessQuestCountForLevel("pcDiner"));

		data._HasBeatenGame = true;
		Assert.True(data.IsNewGamePlus() && pcEngineObject.IsNewGamePlus);
	}

	[Fact]
	public void ResetAllProgressClearsProgressToolsDecorsAndQuests()
	{
		Boot();
		pcPersistentData data = pcPersistentData.Instance;
		data.GetLevelData("pcDiner")._IsBeaten = true;
		data._HasCompletedTutorial = data._HasBeatenGame = data._PlayedAppIntroTutorial = true;
		data.AddCash(50);
		data._Tools._MopUnlocked = true;
		data._Tools.SetToolStatLevel("Broom_Size", 2);
		data._UnlockedDecors.Add("hat_crown");
		data._PlayerAvatar._CurrentHat = "hat_crown";
		pcQuestPersistentData.Instance.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");

		data.ResetAllProgress();
		Assert.Empty(data._Levels);
		Assert.False(data._HasCompletedTutorial || data._HasBeatenGame || data._PlayedAppIntroTutorial);
		Assert.Equal((0, 0), (data._Cash, data._TotalCashEarned));
		// Reset leaves the broom and vacuum unlocked but locks the mop again.
		Assert.True(data._Tools._BroomUnlocked && data._Tools._VacuumUnlocked && !data._Tools._MopUnlocked);
		Assert.Empty(data._Tools._Levels);
		Assert.Empty(data._UnlockedDecors);
		Assert.Equal("", data._PlayerAvatar._CurrentHat);
		Assert.Empty(pcQuestPersistentData.Instance._Quests);
	}

	[Fact]
	public void ToolStatLevelsAreKeptLowerCaseAndUnknownOnesReadZero()
	{
		Boot();
		pcPersistentData.CToolInfo tools = pcPersistentData.Instance._Tools;
		tools.SetToolStatLevel("Broom_Size", 2);
		tools.SetToolStatLevel("BROOM_SIZE", 3);
		// Keys are lowercased, so the second call overwrites the first, leaving one entry at 3.
		Assert.Equal(new[] { ("broom_size", 3) }, tools._Levels.Select(p => (p.First, p.Second)));
		// Passing false reads an unknown stat as 0 without adding an entry, as the next assert
		// confirms.
		Assert.Equal(0, tools.GetToolStatLevel("Mop_Speed", false));
		Assert.Single(tools._Levels);
		Assert.Equal(0, tools.GetToolStatLevel("Mop_Speed"));
		tools.CreateToolStatLevelIfDNE("MOP_SPEED");
		// Entries keep insertion order, with the new key lowercased.
		Assert.Equal(new[] { "broom_size", "mop_speed" }, tools._Levels.Select(p => p.First));
		Assert.False(tools._SprayerUnlocked || tools._MopUnlocked || tools._AirFreshenerUnlocked);
	}

	[Fact]
	public void QuestStoreCountsSuccessesPerLevelAndDeletesByLevel()
	{
		Boot();
		pcQuestPersistentData quests = pcQuestPersistentData.Instance;
		quests.SetQuestStatus("q1", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		quests.SetQuestStatus("q2", pcQuest.EState.CompletedSuccess, false, "PCDiner");
		quests.SetQuestStatus("q3", pcQuest.EState.CompletedFailure, false, "pcDiner");
		quests.SetQuestStatus("q4", pcQuest.EState.CompletedSuccess, false, "pcAirport");
		// q1 and q2 count despite the different case of "PCDiner"; q3 failed and q4 belongs to
		// another level, so the count is 2.
		Assert.Equal(2, quests.GetCompletedSuccessQuestCountForLevel("pcdiner"));

		// Updating an existing quest keeps its first level and its awarded flag and changes only
		// the state, so the diner count drops to 1.
		quests.SetQuestStatus("q1", pcQuest.EState.InProgress, false, "pcAirport");
		pcQuestPersistentData.CQuestData q1 = quests.GetQuestData("q1");
		Assert.Equal(("pcDiner", true, pcQuest.EState.InProgress), (q1._LevelID, q1._HasAwardedQuestPoints, q1._State));
		Assert.Equal(1, quests.GetCompletedSuccessQuestCountForLevel("pcDiner"));

		// Deletes by level regardless of case; q4 in pcAirport survives.
		quests.DeleteQuestDataForLevel("PCDINER");
		Assert.Equal(0, quests.GetCompletedSuccessQuestCountForLevel("pcDiner"));
		Assert.Null(quests.GetQuestData("q2"));
		Assert.NotNull(quests.GetQuestData("q4"));
	}
}
