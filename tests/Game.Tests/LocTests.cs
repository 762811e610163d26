/*
 * Localization tests build a boot scene with the localizer, text preparer, cutscene line library
 * and font swap library, all fed from inline CSV text, then check lookups, fallbacks, language
 * changes and the UI components that apply them. BuildLoc can write a saved language into
 * config.cfg before the scene is built, so the localizer picks its starting language from that
 * file. Errors raised by fallbacks are counted through the base class's Errors list. Stub.Step
 * advances frames for components that act after startup. The last test runs the CSV loader
 * directly on quoted cells.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocTests : EngineTest
{
	/// <summary>
	/// Master table, matched by Group and Key. The english column is empty on every row. The empty
	/// French cell for Quit is the missing-translation case used below.
	/// </summary>
	const string cMaster = "Group,Key,english,french,spanish,japanese,arabic\n" +
		"LevelEndCanvas,Play time: {0},,Temps : {0},Tiempo: {0},,\n" +
		"PauseMenu,Continue,,Continuer,Continuar,,\n" +
		"PauseMenu,Hi {PlayerUserName},,Salut {PlayerUserName},,,\n" +
		"PauseMenu,Quit,,,,,\n";
	/// <summary>
	/// Cutscene lines keyed by ID alone. The two rows differ only in case and padding, so they
	/// normalise to the same key "tools_broom", and the line library keeps both. The Japanese and
	/// Arabic cells are empty.
	/// </summary>
	const string cLines = "Key,english,french,spanish,japanese,arabic\n Tools_Broom ,Broom,Balai,Escoba,,\ntools_broom,Brush,Brosse,Cepillo,,\n";

	/// <summary>
	/// Builds one language definition: the internal language name plus the name shown to players.
	/// </summary>
	static pcLocalizer.CLanguageEntry Lang(string inLang, string inName) => new pcLocalizer.CLanguageEntry { _Language = inLang, _DisplayName = inName };

	/// <summary>The engine object with the text managers, as the boot scene holds them; inLanguage is the saved choice.</summary>
	static GameObject BuildLoc(string inLanguage, System.Action<GameObject> inMore = null, bool inLogMissed = false)
	{
		// A null language skips the file, so the startup language then comes from
		// Application.systemLanguage or the default.
		if (inLanguage != null)
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "config.cfg"), "[GAME]\nLanguage=" + inLanguage + "\n");
		GameObject engine = null;
		// The callback builds the scene contents before the scene starts, so every manager exists
		// when the others look each other up.
		Begin("pcBoot", () =>
		{
			engine = Scenes.BuildEngineObject();
			engine.AddComponent<pcEventSystem>();
			pcLocalizer loc = engine.AddComponent<pcLocalizer>();
			loc._MasterCSVs = new[] { new TextAsset(cMaster) { name = "master" } };
			// " Spanish " is padded and capitalised on purpose; lookups still match it as
			// "spanish". English has no entry here.
			loc._LanguageDefinitions = new List<pcLocalizer.CLanguageEntry> { Lang("french", "Français"), Lang(" Spanish ", "Español"), Lang("japanese", "日本語"), Lang("arabic", "العربية") };
			loc._LogMissedLinesToFile = inLogMissed;
			engine.AddComponent<pcTextPreparer>();
			engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset(cLines) { name = "lines" } };
			// Japanese gets both a legacy and a TMP font and drops bold. Arabic gets only a TMP
			// font, plus right-to-left and right alignment.
			engine.AddComponent<pcFontSwapLibrary>()._LangaugeInfo = new List<pcFontSwapLibrary.CLanguageSection>
			{
				new pcFontSwapLibrary.CLanguageSection { _Language = "Japanese", _NewFont = new Font { name = "jp" }, _NewTMPFont = ScriptableObject.CreateInstance<TMP_FontAsset>(), _UnBold = true },
				new pcFontSwapLibrary.CLanguageSection { _Language = "arabic", _NewTMPFont = ScriptableObject.CreateInstance<TMP_FontAsset>(), _SetRTL = true, _SetTextAlignRight = true },
			};
			// Extra objects are added inside the same build callback, so they start together with
			// the managers.
			inMore?.Invoke(engine);
		});
		return engine;
	}

	/// <summary>
	/// A null parent leaves the object at the scene root. Passing false keeps its local transform.
	/// Text is set on either legacy Text or TMP_Text, whichever T is.
	/// </summary>
	static T UI<T>(string inName, Transform inParent, string inText = null) where T : Component
	{
		GameObject go = new GameObject(inName);
		go.transform.SetParent(inParent, false);
		T c = go.AddComponent<T>();
		if (c is Text t) t.text = inText;
		if (c is TMP_Text tmp) tmp.text = inText;
		return c;
	}

	/// <summary>
	/// Sends a pointer-click event straight to the button's object, so its onClick listeners run
	/// without any real input.
	/// </summary>
	static void Click(Button inButton) => ExecuteEvents.Execute(inButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

	[Fact]
	public void SavedLanguageLoadsItsColumnAndLooksUpByGroupAndKey()
	{
		BuildLoc("French");
		Assert.Equal("french", pcLocalizer.Instance.CurrentLanguage);
		// The {0} placeholder is kept as-is; filling it in is left to the caller.
		Assert.Equal("Temps : {0}", pcLocalizer.GetLine("LevelEndCanvas", "Play time: {0}"));
		// Padding, a "(Clone)" suffix on the group and a different key case still resolve to the
		// PauseMenu/Continue row.
		Assert.Equal("Continuer", pcLocalizer.GetLine(" PauseMenu(Clone)", "CONTINUE "));
		Assert.Empty(Errors);
	}

	[Fact]
	public void MissedKeysGroupsAndTranslationsFallBackToTheKeyWithAnError()
	{
		BuildLoc("french");
		Assert.Equal("Quit", pcLocalizer.GetLine("PauseMenu", "Quit"));
		Assert.Equal("Exit", pcLocalizer.GetLine("PauseMenu", "Exit"));
		Assert.Equal("Continue", pcLocalizer.GetLine("MainMenu", "Continue"));
		// One error per fallback: an empty French cell (Quit), an unknown key (Exit) and an
		// unknown group (MainMenu). Each returns the key unchanged.
		Assert.Equal(3, Errors.Count);
	}

	[Fact]
	public void UndefinedSavedLanguageFallsBackToEnglish()
	{
		// A saved language with no column and no definition is rejected, and the localizer falls
		// back to english.
		BuildLoc("klingon");
		Assert.Equal("english", pcLocalizer.Instance.CurrentLanguage);
		Assert.True(pcLocalizer.Instance.IsEnglish());
		Assert.Equal("Exit", pcLocalizer.GetLine("PauseMenu", "Exit"));
		// Only one error is expected over the whole test, whether it comes from the rejected
		// language or from the English lookup.
		Assert.Single(Errors);
	}

	[Fact]
	public void SystemLanguageIsUsedWithoutSavedChoiceAndListsNames()
	{
		// With no saved config, the system language picks the starting column.
		Application.systemLanguage = SystemLanguage.French;
		BuildLoc(null);
		pcLocalizer loc = pcLocalizer.Instance;
		Assert.Equal("french", loc.CurrentLanguage);
		Assert.Equal("Continuer", pcLocalizer.GetLine("PauseMenu", "Continue"));
		// The list follows the CSV header columns after Group and Key, all lowercased.
		Assert.Equal(new[] { "english", "french", "spanish", "japanese", "arabic" }, loc.GetLanguageList());
		// Display-name lookup trims and ignores case, so "Spanish " finds the " Spanish "
		// definition.
		Assert.Equal("Español", loc.GetLanguageDisplayName("Spanish "));
		// English has no definition entry, yet its display name still comes back as "English".
		Assert.Equal("English", loc.GetLanguageDisplayName("English"));
		Assert.Equal("simplifiedchinese", pcLocalizer.ApplicationSystemLanguageToLookupString(SystemLanguage.ChineseSimplified));
	}

	[Fact]
	public void ChangeLanguageSavesConfigAndReloadsTablesAndLines()
	{
		BuildLoc(null);
		Assert.Equal("Broom", pcCutsceneLinesLibrary.Instance.GetFirstLine("tools_broom"));
		pcLocalizer.Instance.ChangeLanguage("Spanish");
		Assert.Equal("Continuar", pcLocalizer.GetLine("PauseMenu", "Continue"));
		Assert.Equal("Escoba", pcCutsceneLinesLibrary.Instance.GetFirstLine("tools_broom"));
		// The saved config is written in "key = value" form, keeping the caller's capitalisation.
		Assert.Contains("Language = Spanish", File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.cfg")));

		pcLocalizer.Instance.ChangeLanguage("klingon");
		// A rejected switch keeps the current language and raises one error instead of falling
		// back to English.
		Assert.Equal("spanish", pcLocalizer.Instance.CurrentLanguage);
		Assert.Single(Errors);
	}

	[Fact]
	public void MissedLinesAreLoggedToFileAndThePreviousLogKept()
	{
		// The missed-lines log goes next to the folder that dataPath points at, so dataPath is
		// redirected to a Data folder inside a temporary game folder.
		string dir = Path.Combine(Application.persistentDataPath, "game");
		Directory.CreateDirectory(Path.Combine(dir, "Data"));
		Application.dataPath = Path.Combine(dir, "Data");
		File.WriteAllText(Path.Combine(dir, "loc_missed_lines.txt"), "previous run");
		BuildLoc("french", null, true);
		pcLocalizer.GetLine("PauseMenu", "Say \"hi\"");
		// At startup, the previous log is renamed with an ".old" suffix before a new one begins.
		Assert.Equal("previous run", File.ReadAllText(Path.Combine(dir, "loc_missed_lines.txt.old")));
		// The new log starts with a header naming the language. Each miss is then written as a CSV
		// row: the group lowercased, the key quoted, and inner quotes escaped with backslashes.
		Assert.Equal("Logging Missed Lines For: french\n\"pausemenu\",\"Say \\\"hi\\\"\"\n", File.ReadAllText(Path.Combine(dir, "loc_missed_lines.txt")));
	}

	[Fact]
	public void PrepareWithoutLocalizerLogsAndStillReplaces()
	{
		Begin("pcBoot", () => { Scenes.BuildEngineObject().AddComponent<pcTextPreparer>(); });
		// With no localizer present, the {PlayerUserName} token is still replaced with the OS user
		// name, and the missing localizer is reported as a single error.
		Assert.Equal("Hi " + System.Environment.UserName, pcTextPreparer.Get().Prepare("Hi {PlayerUserName}", "PauseMenu"));
		Assert.Single(Errors);
	}

	[Fact]
	public void CanvasTextPreparerLocalizesEveryTextAndFillsInThePlayerName()
	{
		Text text = null; TextMeshProUGUI tmp = null; TextMeshPro world = null; TextAnimator anim = null; CCanvasTextPreparer prep = null;
		BuildLoc("french", e =>
		{
			// The canvas name "PauseMenu" becomes the lookup group for every text under it, even
			// one nested under another text.
			GameObject canvas = new GameObject("PauseMenu");
			text = UI<Text>("Continue", canvas.transform, "Continue");
			tmp = UI<TextMeshProUGUI>("Hi", text.transform, "Hi {PlayerUserName}");
			anim = tmp.gameObject.AddComponent<TextAnimator>();
			world = UI<TextMeshPro>("World", canvas.transform, "Continue");
			prep = canvas.AddComponent<CCanvasTextPreparer>();
			prep._IgnoreList = new List<GameObject> { world.gameObject };
		});
		Stub.Step();
		// The world-space TMP text sits in the ignore list, so it keeps its English text.
		Assert.Equal(("Continuer", "Salut " + System.Environment.UserName, "Continue"), (text.text, tmp.text, world.text));
		// The preparer disables itself after one pass, while the TextAnimator on the prepared TMP
		// text stays enabled.
		Assert.True(anim.enabled && !prep.enabled);
	}

	[Fact]
	public void FontSwapperSetsTheLanguageFontsStyleAndAlignment()
	{
		Text text = null; TextMeshProUGUI tmp = null; TextMeshPro world = null; Text ignored = null;
		BuildLoc("japanese", e =>
		{
			GameObject canvas = new GameObject("Canvas");
			text = UI<Text>("Label", canvas.transform, "a");
			text.fontStyle = FontStyle.Bold;
			ignored = UI<Text>("Ignored", canvas.transform, "b");
			tmp = UI<TextMeshProUGUI>("Tmp", text.transform, "c");
			world = UI<TextMeshPro>("World", canvas.transform, "d");
			// Deactivated before startup to show that the swapper still reaches inactive children.
			world.gameObject.SetActive(false);
			CCanvasLanguageFontSwapper swapper = canvas.AddComponent<CCanvasLanguageFontSwapper>();
			swapper._IgnoreList = new List<GameObject> { ignored.gameObject };
		});
		// Font lookup trims and ignores case, so " JAPANESE" finds the "Japanese" section.
		TMP_FontAsset jp = pcFontSwapLibrary.sInstance.GetTMPFontForLang(" JAPANESE");
		// Bold is cleared because the Japanese section sets _UnBold. The ignored Text keeps its
		// unset (null) font.
		Assert.Equal(("jp", FontStyle.Normal, null), (text.font.name, text.fontStyle, ignored.font));
		Assert.Same(jp, tmp.font);
		Assert.Same(jp, world.font);
		Assert.False(pcFontSwapLibrary.sInstance.IsCurrentLanguageRTL());
	}

	[Fact]
	public void RightToLeftLanguageFlagsAlignsAndReordersTmpTexts()
	{
		BuildLoc("arabic");
		TextMeshProUGUI top = UI<TextMeshProUGUI>("Top", null, "a");
		TextMeshProUGUI mid = UI<TextMeshProUGUI>("Mid", top.transform, "b");
		top.alignment = TextAlignmentOptions.Top;
		mid.alignment = TextAlignmentOptions.Center;
		// Swapping on the top object also reaches its child.
		pcFontSwapLibrary.SwapForObject(top.gameObject);
		Assert.True(top.isRightToLeftText && mid.isRightToLeftText);
		// Right alignment keeps the vertical part: Top becomes TopRight, and Center becomes plain
		// Right.
		Assert.Equal(TextAlignmentOptions.TopRight, top.alignment);
		Assert.Equal(TextAlignmentOptions.Right, mid.alignment);
		Assert.True(pcFontSwapLibrary.sInstance.IsCurrentLanguageRTL() && pcFontSwapLibrary.sInstance.IsCurrentLanguageRightAlign());
		TextMeshProUGUI t = UI<TextMeshProUGUI>("Label", null, "aaa bbb ccc ddd");
		pcTextPreparer.AdjustArabicMultilineText(t);
		// The words come out in reverse order, one per line, with each line except the last one
		// out led by a space. Word wrapping is switched off so TMP does not rewrap the result.
		Assert.Equal(" ddd\n ccc\n bbb\naaa", t.text);
		Assert.False(t.enableWordWrapping);
	}

	[Fact]
	public void LocalizedSlotsShowTheirStringOrLineThenDisable()
	{
		TextMeshProUGUI slot = null; Text line = null; TextMeshProUGUI typed = null;
		BuildLoc("french", e =>
		{
			slot = UI<TextMeshProUGUI>("Slot", null);
			CReplaceUITextWithCustomLocalizedString r = slot.gameObject.AddComponent<CReplaceUITextWithCustomLocalizedString>();
			r._LocGroup = "PauseMenu"; r._Key = "Continue";
			line = UI<Text>("Line", null, "x");
			line.gameObject.AddComponent<CReplaceUITextWithCutsceneLine>()._LineID = "Tools_Broom";
			typed = UI<TextMeshProUGUI>("Typed", null, "x");
			typed.gameObject.AddComponent<TextAnimatorPlayer>();
			CReplaceUITextWithCutsceneLine t = typed.gameObject.AddComponent<CReplaceUITextWithCutsceneLine>();
			t._LineID = "tools_broom"; t._PlayTextAnimator = true;
		});
		// The cutscene line is written during startup, before any frame is stepped. "Tools_Broom"
		// resolves to the first row's French cell.
		Assert.Equal("Balai", line.text);
		// With _PlayTextAnimator set, the typed text starts with no visible characters and is
		// revealed over later frames.
		Assert.Equal(0, typed.maxVisibleCharacters);
		Stub.Step(30);
		Assert.Equal(("Continuer", "Balai"), (slot.text, typed.text));
		Assert.False(slot.GetComponent<CReplaceUITextWithCustomLocalizedString>().enabled);
		// After 30 frames, at least the five characters of "Balai" are visible.
		Assert.True(typed.maxVisibleCharacters >= 5);
	}

	[Fact]
	public void LineLibraryKeepsEveryRowAndFallsBackToEnglish()
	{
		BuildLoc(null);
		pcCutsceneLinesLibrary lib = pcCutsceneLinesLibrary.Instance;
		// Padding and case are ignored, and the first of the two matching rows wins.
		Assert.Equal("Broom", lib.GetFirstLine(" TOOLS_BROOM"));
		Assert.Equal(new List<string> { "Broom", "Brush" }, lib.GetLines("tools_broom"));
		Assert.Contains(lib.GetRandomLine("tools_broom"), new[] { "Broom", "Brush" });
		// An unknown ID returns null and raises the one error counted below.
		Assert.Null(lib.GetFirstLine("tools_mop"));
		Assert.Single(Errors);

		pcLocalizer.Instance.ChangeLanguage("japanese");
		// Japanese cells are empty, so both rows fall back to their English text, which brings the
		// error count to three.
		Assert.Equal(new List<string> { "Broom", "Brush" }, lib.GetLines("tools_broom"));
		Assert.Equal(3, Errors.Count);
	}

	[Fact]
	public void SubtitleLibraryReadsTimedLinesInTheCurrentLanguage()
	{
		BuildLoc("french", e => e.AddComponent<pcSubtitleLinesLibrary>()._DefaultSourceAsset =
			new TextAsset("Key,Time,english,french\nIntro,1.5,Hello {PlayerUserName},Salut {PlayerUserName}\nintro,x,Bye,Salut\nOutro,,End,\nhi,1.5,Hello,\n"));
		List<pcSubtitleLinesLibrary.CLine> lines = pcSubtitleLinesLibrary.Instance.GetLines(" INTRO");
		Assert.Equal(new[] { "Salut " + System.Environment.UserName, "Salut" }, lines.Select(l => l._Line));
		// The unparsable time becomes 0.
		Assert.Equal(new[] { 1.5f, 0f }, lines.Select(l => l._Time));
		Assert.Equal("End", pcSubtitleLinesLibrary.Instance.GetFirstLineStr("outro"));
		Assert.Equal("Hello", pcSubtitleLinesLibrary.Instance.GetFirstLineStr("hi"));
		// Four errors in total are expected by this point, from the bad time and the missing
		// cells.
		Assert.Equal(4, Errors.Count);
		Assert.Null(pcSubtitleLinesLibrary.Instance.GetLines("credits"));
		Assert.True(pcSubtitleLinesLibrary.IsReady());

		pcLocalizer.Instance.ChangeLanguage("english");
		// After the switch, lines are reloaded from the english column, with the player name
		// filled in again.
		Assert.Equal("Hello " + System.Environment.UserName, pcSubtitleLinesLibrary.Instance.GetFirstLineStr("intro"));
	}

	[Fact]
	public void LanguageSelectorMakesOneButtonPerLanguageAndLoadsTheSplash()
	{
		GameObject template = null;
		BuildLoc(null, e =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			GameObject list = new GameObject("List");
			template = UI<Button>("Button", list.transform).gameObject;
			UI<TextMeshProUGUI>("Label", template.transform, "?");
			new GameObject("Logic").AddComponent<pcLanguageSelector_Logic>()._ButtonTemplate = template;
		});
		Stub.Step();
		Button[] buttons = template.transform.parent.GetComponentsInChildren<Button>();
		// Buttons follow the language list order and show display names. The inactive template is
		// skipped because GetComponentsInChildren leaves inactive objects out by default.
		Assert.Equal(new[] { "English", "Français", "Español", "日本語", "العربية" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
		Assert.False(template.activeSelf);
		// Each button's label uses the TMP font of the language it stands for.
		Assert.Same(pcFontSwapLibrary.sInstance.GetTMPFontForLang("japanese"), buttons[3].GetComponentInChildren<TextMeshProUGUI>().font);
		Stub.Step(65);
		// After enough frames, the first button becomes the selected object.
		Assert.Same(buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);

		Click(buttons[2]);
		Stub.Step();
		Assert.Equal("spanish", pcLocalizer.Instance.CurrentLanguage);
		// Picking a language applies it and moves on to the pcSceneLoader scene.
		Assert.Equal("pcSceneLoader", ActiveScene);
	}

	[Fact]
	public void LanguageSwitcherCyclesAndAppliesThenReloadsTheScene()
	{
		pcUI_LanguageSwitcher_Button sw = null;
		BuildLoc(null, e =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			sw = new GameObject("Switcher").AddComponent<pcUI_LanguageSwitcher_Button>();
			sw._btnChangeNext = UI<Button>("Next", sw.transform);
			sw._btnChangePrev = UI<Button>("Prev", sw.transform);
			sw._btnApply = UI<Button>("Apply", sw.transform);
			sw._txtValue = UI<TextMeshProUGUI>("Value", sw.transform);
			sw._RequireApplyButton = true;
		});
		pcUI_LanguageSwitcher_Button first = sw;
		// The switcher starts on the current language.
		Assert.Equal("English", sw._txtValue.text);
		Click(sw._btnChangePrev);
		Click(sw._btnChangeNext);
		Click(sw._btnChangeNext);
		// Prev and then Next return to English, and a second Next moves on to French.
		Assert.Equal("Français", sw._txtValue.text);
		// With _RequireApplyButton set, browsing changes only the label, not the language.
		Assert.True(pcLocalizer.Instance.IsEnglish());
		Click(sw._btnApply);
		Assert.Equal("french", pcLocalizer.Instance.CurrentLanguage);
		Stub.Step();
		// Applying reloads the scene. The build callback runs again and assigns a new switcher to
		// sw, while the old component is destroyed.
		Assert.True(first == null && sw != null);
	}

	[Fact]
	public void CsvLoaderReadsHeadersAndQuotedCells()
	{
		K.CCsvLoader csv = new K.CCsvLoader();
		// Covers a quoted cell with a comma and doubled quotes, a CRLF row end, and a quoted cell
		// spanning two lines.
		csv.LoadFromText("Key,english\nA,\"Hello, \"\"you\"\"\"\r\nB,\"two\nlines\"\n");
		Assert.True(csv.IsReady);
		Assert.Equal(new List<string> { "Key", "english" }, csv._Headers);
		Assert.Equal("Hello, \"you\"", csv._Data[0]["english"]);
		Assert.Equal("two\nlines", csv._Data[1]["english"]);
	}
}
