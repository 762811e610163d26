// The boot scene's engine object and the data that ships with the game (src/Data, read by host/Scenes.cs).
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the real boot scene and checks the data that ships with the game, and that a save survives
/// into the next boot.
/// </summary>
public class DataTests : EngineTest
{
	/// <summary>
	/// Messages logged as errors or exceptions during a boot; each test expects it to stay empty.
	/// </summary>
	readonly List<string> _Errors = new List<string>();

	/// <summary>Starts the program as the host does: every scene builder registered, then the boot scene; errors are collected.</summary>
	void Boot()
	{
		Application.logMessageReceived += (t, s, l) => { if (l == LogType.Error || l == LogType.Exception) _Errors.Add(t); };
		// Every scene builder is registered before the boot scene is begun, so the boot can load
		// the other scenes.
		Scenes.RegisterAll();
		Begin(Scenes.cBootScene, Scenes.BuildBoot);
		Stub.Step();
	}

	[Fact]
	public void BootFeedsTheShippedDataToTheLibrariesInTheSavedLanguage()
	{
		// The config file is written before the boot, so the saved language, french, is what the
		// libraries load.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "config.cfg"), "[GAME]\nLanguage = french\n");
		Boot();

		Assert.Equal("french", pcLocalizer.Instance.CurrentLanguage);
		// Each library is checked for a french line from the shipped data: localizer, text
		// preparer, cutscene lines, subtitles (with its time) and decor names.
		Assert.Equal("Temps de jeu : {0}", pcLocalizer.GetLine("LevelEndCanvas", "Play time: {0}"));
		Assert.Equal("Élevé", pcTextPreparer.sInstance.Prepare("High", "Settings_Value"));
		Assert.Equal("Balai", pcCutsceneLinesLibrary.Instance.GetFirstLine("tools_broom"));
		pcSubtitleLinesLibrary.CLine first = pcSubtitleLinesLibrary.Instance.GetLines("intro")[0];
		Assert.Equal(("Bonjour.", 0.5f), (first._Line, first._Time));
		pcDecorManager.GetDecorNameAndDescription("gold", out string name, out string desc);
		Assert.Equal("Or", name);
		Assert.True(Object.FindObjectOfType<pcDecorManager>().DoesDecorExist("TopHat"));
		Assert.Empty(_Errors);
	}

	[Fact]
	public void SaveWrittenInOneBootIsLoadedInTheNext()
	{
		Boot();
		Assert.Equal(0, pcPersistentData.Instance._Cash);
		pcPersistentData.Instance._Cash = 120;
		Object.FindObjectOfType<pcDecorManager>().UnlockDecor("TopHat");
		pcQuestPersistentData.Instance.SetQuestStatus("pcdiner.findkeys", pcQuest.EState.CompletedSuccess, true, "pcDiner");
		pcSaveGameManager.Instance.SaveGame();
		Assert.Empty(_Errors);

		// The persistent data path is carried across Stub.Reset so the second boot reads the save
		// written by the first.
		string path = Application.persistentDataPath;
		Stub.Reset();
		Application.persistentDataPath = path;
		_Errors.Clear();
		Boot();

		Assert.Equal(120, pcPersistentData.Instance._Cash);
		// The decor is unlocked as "TopHat" but checked as "tophat", so the lookup is expected to
		// ignore case.
		Assert.True(Object.FindObjectOfType<pcDecorManager>().IsDecorUnlocked("tophat"));
		Assert.Equal(pcQuest.EState.CompletedSuccess, pcQuestPersistentData.Instance.GetQuestData("pcdiner.findkeys")._State);
		Assert.Empty(_Errors);
	}
}
