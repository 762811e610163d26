// Area 2 (config): config file, game settings, settings-menu widgets and shared UI/input-prompt widgets.
using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ConfigTests : EngineTest
{
	/// <summary>
	/// Collects the text of every Unity log message; several tests assert on substrings of these
	/// messages.
	/// </summary>
	readonly List<string> _Log = new List<string>();

	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts with an empty log list.
	/// </summary>
	public ConfigTests() { Application.logMessageReceived += (t, s, l) => _Log.Add(t); }

	/// <summary>Receives the config change event as the game's listeners do.</summary>
	class Watcher : MonoBehaviour, IConfigSettingChanged
	{
		/// <summary>
		/// Setting keys in the order the change events arrived; the save test compares this order
		/// with the order of its Set calls.
		/// </summary>
		public readonly List<string> Keys = new List<string>();
		/// <summary>
		/// Registers on enable, so it only hears changes made after the menu scene has built it.
		/// </summary>
		void OnEnable() => pcEventSystem.Register<IConfigSettingChanged>(this);
		public void OnConfigSettingChanged(string inSetting) => Keys.Add(inSetting);
	}

	/// <summary>
	/// CfgText is null while no file exists; the button-toggle test relies on this to show that
	/// cancelling wrote nothing to disk.
	/// </summary>
	static string CfgPath => Path.Combine(Application.persistentDataPath, "config.cfg");
	static string CfgText => File.Exists(CfgPath) ? File.ReadAllText(CfgPath) : null;
	static pcConfig Cfg => pcConfig.Instance;

	/// <summary>Boots with the engine object and the managers this area leans on, then loads a menu scene holding a UI EventSystem and inBuild's objects.</summary>
	static Watcher Scene(Action inBuild = null, string inConfig = null)
	{
		// The file is written before boot so pcConfig finds it when the boot scene starts; without
		// inConfig, any file left over from an earlier test is kept.
		if (inConfig != null) File.WriteAllText(CfgPath, inConfig);
		Begin("pcBoot", () =>
		{
			GameObject engine = Scenes.BuildEngineObject();
			engine.AddComponent<pcEventSystem>();
			engine.AddComponent<pcSoundManager>();
			engine.AddComponent<pcTextPreparer>();
		});
		// One frame lets the boot objects wake before the menu scene replaces the boot scene.
		Stub.Step();
		Watcher watcher = null;
		// watcher is assigned inside the builder, so it stays null until the menu scene actually
		// loads.
		Stub.RegisterScene("pcMainMenu", () =>
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			watcher = new GameObject("Watcher").AddComponent<Watcher>();
			inBuild?.Invoke();
		});
		UnityEngine.SceneManagement.SceneManager.LoadScene("pcMainMenu");
		// Two frames let the built objects run their enable and start steps, so widgets have
		// already read the config when the test body begins.
		Stub.Step(2);
		return watcher;
	}

	static T Ui<T>(string inName, Transform inParent = null) where T : Component
	{
		GameObject go = new GameObject(inName);
		// The RectTransform is added before T so UI components find one already in place;
		// SetParent with false keeps the child's local layout.
		go.AddComponent<RectTransform>();
		if (inParent != null) go.transform.SetParent(inParent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The click goes straight to the target's handlers through ExecuteEvents, with no raycast, so
	/// no canvas or camera is needed.
	/// </summary>
	static void Click(Component inTarget) => ExecuteEvents.Execute(inTarget.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	/// <summary>
	/// The sprite has no texture; tests tell sprites apart only by reference or name.
	/// </summary>
	static Sprite MakeSprite(string inName) { Sprite s = Sprite.Create(null, new Rect(0, 0, 4, 4), Vector2.zero); s.name = inName; return s; }

	[Fact]
	public void ConfigFileLoadsAtBootWithSectionsAndLogsValuesWhenAsked()
	{
		// The text mixes '#' and '//' comment lines, two sections, a quoted value with padding and
		// a line with no '=', to test each parsing rule at once.
		Scene(null, "# settings\n[GAME]\nShowHUD = false\nTitle = \" My Game \"\n// engine\n[Engine]\nShouldLogConfig = true\nbroken line\n");
		Assert.True(Cfg.HasLoaded);
		Assert.False(Cfg.GetBool("GAME.ShowHUD", true));
		// Lookups ignore case, so "game.showhud" finds the key written under [GAME].
		Assert.False(Cfg.GetBool("game.showhud", true));
		// The quotes are removed and the padding inside them is trimmed.
		Assert.Equal("My Game", Cfg.GetStr("Game.Title", null));
		Assert.Equal(7, Cfg.GetInt("GAME.Missing", 7));
		// With Engine.ShouldLogConfig on, values are logged as section.Key, and the section name
		// is in lower case.
		Assert.Contains(_Log, l => l.Contains("game.ShowHUD = false") && l.Contains("engine.ShouldLogConfig = true"));
		Assert.Contains(_Log, l => l.Contains("no = separator"));
	}

	[Fact]
	public void ConfigWithoutFileIsReadyAndSavesChangesWithEvent()
	{
		Watcher watcher = Scene();
		Assert.Contains(_Log, l => l.Contains("Not loaded since file not found"));
		Assert.True(Cfg.HasLoaded);

		// Each Set raises one change event; the list on the next lines must match this exact
		// order.
		Cfg.SetBool("GAME.SimpleControls", true);
		Cfg.SetStr("opt.Name", "two words");
		Cfg.SetInt("GAME.Level", 3);
		Assert.True(Cfg.Save());
		Assert.Equal(new[] { "GAME.SimpleControls", "opt.Name", "GAME.Level" }, watcher.Keys);
		// Sections are written in upper case, bools as "True", and entries keep the order they
		// were set in.
		Assert.Contains("[GAME]" + Environment.NewLine + "SimpleControls = True" + Environment.NewLine + "Level = 3", CfgText);
		// A string with a space is saved with quotes, and "opt" becomes the section [OPT].
		Assert.Contains("[OPT]" + Environment.NewLine + "Name = \"two words\"", CfgText);

		// This in-memory change is never saved, so Load brings back the stored true.
		Cfg.SetStr("GAME.SimpleControls", "x");
		Cfg.Load();
		Assert.True(Cfg.GetBool("game.simplecontrols", false));
		Assert.Equal("two words", Cfg.GetStr("OPT.Name", null));

		// "Plain" has no section prefix; the reload checks that such a key still round-trips
		// through the file.
		Cfg.Define("opt.Later");
		Cfg.SetInt("Plain", 5);
		Assert.True(Cfg.Save());
		Cfg.Load();
		Assert.Equal(5, Cfg.GetInt("Plain", 0));
	}

	[Fact]
	public void GameSettingsReadTheirFieldsFromConfig()
	{
		pcGameSettings settings = null;
		Scene(() => settings = new GameObject("GameSettings").AddComponent<pcGameSettings>(), "[GAME]\nRigidBodyKinematicCollision_KnockFactor = 2.5\n");
		// The KnockFactor value is read from the [GAME] key named after the field without its
		// leading underscore.
		Assert.Equal(2.5f, settings._RigidBodyKinematicCollision_KnockFactor);
		Assert.Same(settings, pcGameSettings.Instance);
	}

	[Fact]
	public void ConfigToggleAndSliderStoreAndSaveTheirKeys()
	{
		Toggle toggle = null; Slider slider = null;
		Watcher watcher = Scene(() =>
		{
			toggle = Ui<Toggle>("ShowTimer");
			// The toggle starts from the file's true and writes to the same key.
			toggle.gameObject.AddComponent<pcUI_ConfigSettingToggle>()._ConfigKey = "HUD.ShowLevelTimer";
			slider = Ui<Slider>("Glint");
			pcUI_ConfigSettingSlider s = slider.gameObject.AddComponent<pcUI_ConfigSettingSlider>();
			// No file value exists for this key, so the slider starts at the default of 1.
			s._ConfigKey = "GamePlay.ObjectGlintLevel"; s._MaxValue = 2f; s._DefaultValue = 1f;
		}, "[HUD]\nShowLevelTimer = true\n");
		Assert.True(toggle.isOn);
		Assert.Equal(1f, slider.value);

		// One click flips the toggle to false and saves the file right away; no explicit Save call
		// is made.
		Click(toggle);
		Assert.False(Cfg.GetBool("HUD.ShowLevelTimer", true));
		Assert.Contains("ShowLevelTimer = False", CfgText);
		// 5 is above _MaxValue, so 2 is what gets stored and saved.
		slider.value = 5f;
		Assert.Equal(2f, Cfg.GetFloat("GamePlay.ObjectGlintLevel", 0f));
		Assert.Contains("ObjectGlintLevel = 2", CfgText);
		Assert.Contains("HUD.ShowLevelTimer", watcher.Keys);
	}

	[Fact]
	public void ConfigButtonToggleCyclesOnConfirmAndCancelWithoutSaving()
	{
		pcUI_ConfigSettingButtonToggle button = null;
		Scene(() =>
		{
			button = Ui<pcUI_ConfigSettingButtonToggle>("Vibrations");
			button._ConfigKey = "GAME.VibrationsEnabled"; button._Type = pcUI_ConfigSettingButtonToggle.EType.Bool; button._DefaultValue = 1;
			button._Values.Add(new pcUI_ConfigSettingButtonToggle.CValue { _Value = 0, _Label = "Off" });
			button._Values.Add(new pcUI_ConfigSettingButtonToggle.CValue { _Value = 1, _Label = "On" });
			// With no config file, the button shows the label of _DefaultValue 1, which is "On".
			button._ValueLabel = Ui<TextMeshProUGUI>("Label", button.transform);
		});
		Assert.Equal("On", button._ValueLabel.text);
		Player player = ReInput.players.GetPlayer(0);
		// Press and release happen in separate frames, so the button sees one full press.
		player.SetButton("Confirm", true); Stub.Step(); player.SetButton("Confirm", false); Stub.Step();
		Assert.True(Cfg.GetBool("GAME.VibrationsEnabled", true), "not selected: no change");

		// Only once the button is selected does Confirm advance it from 1 to the next value, 0
		// ("Off").
		EventSystem.current.SetSelectedGameObject(button.gameObject);
		player.SetButton("Confirm", true); Stub.Step(); player.SetButton("Confirm", false); Stub.Step();
		Assert.False(Cfg.GetBool("GAME.VibrationsEnabled", true));
		Assert.Equal("Off", button._ValueLabel.text);
		Assert.Contains("ConfigButton: GAME.VibrationsEnabled set to 0", _Log);
		// Cancel restores the value held before the change, and the file is never written.
		player.SetButton("Cancel", true); Stub.Step(); player.SetButton("Cancel", false); Stub.Step();
		Assert.True(Cfg.GetBool("GAME.VibrationsEnabled", false));
		Assert.Null(CfgText);
	}

	[Fact]
	public void DisplayButtonsSwitchFullscreenQualityAndResolution()
	{
		Button full = null, quality = null, next = null, prev = null, apply = null; TextMeshProUGUI res = null;
		// Fullscreen on and quality level 1 are set before the scene, so the widgets read them as
		// they start.
		Screen.fullScreen = true;
		QualitySettings.SetQualityLevel(1);
		Scene(() =>
		{
			full = Ui<Button>("Fullscreen");
			full.gameObject.AddComponent<pcUI_FullscreenSwitcher_Button>()._txtFullscreenName = Ui<TextMeshProUGUI>("Label", full.transform);
			quality = Ui<Button>("Quality");
			quality.gameObject.AddComponent<pcUI_QualitySwitcher_Button>()._txtQualityName = Ui<TextMeshProUGUI>("Label", quality.transform);
			next = Ui<Button>("Next"); prev = Ui<Button>("Prev"); apply = Ui<Button>("Apply"); res = Ui<TextMeshProUGUI>("Value");
			pcUI_ResolutionSwitcher_Button r = Ui<pcUI_ResolutionSwitcher_Button>("Resolution");
			r._btnChangeNext = next; r._btnChangePrev = prev; r._btnApply = apply; r._txtResolutionValue = res;
		}, "[QUALITY]\nResolutionIndex = 0\n");
		// Quality level 1 is named "Medium", and resolution index 0 shows 1280x720.
		Assert.Equal(("On", "Medium", "1280x720"), (full.GetComponentInChildren<TextMeshProUGUI>().text, quality.GetComponentInChildren<TextMeshProUGUI>().text, res.text));

		Click(full);
		// Switching fullscreen off also stores 0 under QUALITY.Fullscreen.
		Assert.Equal((false, 0, "Off"), (Screen.fullScreen, Cfg.GetInt("QUALITY.Fullscreen", 1), full.GetComponentInChildren<TextMeshProUGUI>().text));
		Click(quality);
		Assert.Equal((2, 2, "High"), (QualitySettings.GetQualityLevel(), Cfg.GetInt("GRAPHICS.QualityLevel", 0), quality.GetComponentInChildren<TextMeshProUGUI>().text));
		// From the top level, 2, the next click wraps around to level 0.
		Click(quality);
		Assert.Equal(0, QualitySettings.GetQualityLevel());

		// Apply stays disabled until a resolution other than the applied one is picked.
		Assert.False(apply.interactable);
		// Prev wraps from index 0 to 1920x1080, and two Next clicks wrap on to 1280x720 and then
		// 1600x900. The list order is therefore 1280x720, 1600x900, 1920x1080.
		Click(prev);
		Assert.Equal("1920x1080", res.text);
		Click(next); Click(next); Click(apply);
		// Applying uses the fullscreen state switched off earlier.
		Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
		// After applying, selection moves to the Next button.
		Assert.Equal(next.gameObject, EventSystem.current.currentSelectedGameObject);
	}

	[Fact]
	public void VolumeSliderSetsSoundManagerAndSavesAudioKeys()
	{
		Slider music = null, sfx = null;
		Scene(() =>
		{
			music = Ui<Slider>("Music"); music.gameObject.AddComponent<pcUIVolumeSlider>()._Type = pcUIVolumeSlider.EVolumeType.Music;
			sfx = Ui<Slider>("Sfx"); sfx.gameObject.AddComponent<pcUIVolumeSlider>()._Type = pcUIVolumeSlider.EVolumeType.SFX;
		}, "[AUDIO]\nMusicVolume = 4\n");
		Assert.Equal(4f, music.value);
		// The slider works on a scale of 0 to 10 and starts from the file's value of 4.
		Assert.Equal(10f, music.maxValue);

		// A slider change goes to the sound manager and is saved at once.
		music.value = 7f;
		Assert.Equal(7, pcSoundManager.Instance.MusicVolumeInt);
		Assert.Equal(7, Cfg.GetInt("AUDIO.MusicVolume", 0));
		Assert.Contains("MusicVolume = 7", CfgText);
		// The SFX slider drives the ambiance volume and saves it under AmbianceVolume.
		sfx.value = 2f;
		Assert.Equal(2, pcSoundManager.Instance.AmbianceVolumeInt);
		Assert.Contains("AmbianceVolume = 2", CfgText);

		music.gameObject.SetActive(false);
		// F10 is pressed while the music slider is inactive; after it is enabled again, the saved
		// value must still be 7.
		Input.SetKey(KeyCode.F10, true); Stub.Step(); Input.SetKey(KeyCode.F10, false); Stub.Step();
		music.gameObject.SetActive(true);
		Assert.Equal(7, Cfg.GetInt("AUDIO.MusicVolume", 0));
	}

	[Fact]
	public void ButtonImagesFollowTheLastUsedDevice()
	{
		CUIDynamicButtonImageDefinition def = ScriptableObject.CreateInstance<CUIDynamicButtonImageDefinition>();
		def._Keyboard = MakeSprite("Key"); def._Joystick = MakeSprite("Pad");
		Image image = null; CUIDynamicButtonImage broken = null; pcUIDynamicButtonImageLibrary library = null;
		Scene(() =>
		{
			image = Ui<Image>("Prompt");
			CUIDynamicButtonImage prompt = image.gameObject.AddComponent<CUIDynamicButtonImage>();
			// _MakeBlackOnSwitch only changes the colour when the platform is Switch; see the last
			// assertion.
			prompt._Defintion = def; prompt._MakeBlackOnSwitch = true;
			// A prompt with no definition logs an error and disables itself.
			broken = new GameObject("Broken").AddComponent<CUIDynamicButtonImage>();
			library = new GameObject("Library").AddComponent<pcUIDynamicButtonImageLibrary>();
			library._Buttons.Add(new pcUIDynamicButtonImageLibrary.CButton { _Name = "Jump", _Keyboard = def._Keyboard, _Joystick = def._Joystick });
		});
		Assert.Same(def._Keyboard, image.sprite);
		Assert.False(broken.enabled);
		Assert.Contains(_Log, l => l.Contains("CUIDynamicButtonImage has NULL definition"));
		Assert.Contains("pcUIDynamicButtonImageLibrary Created", _Log);

		// Pressing Jump on a connected gamepad makes the joystick the last used device; two frames
		// let the prompt and the library react.
		Joystick pad = ReInput.ConnectJoystick("Generic Gamepad");
		ReInput.players.GetPlayer(0).SetButton("Jump", true, pad);
		Stub.Step(2);
		Assert.Same(def._Joystick, image.sprite);
		Assert.Equal(pcUIDynamicButtonImageLibrary.EInputMode.GenericJoystick, library.InputMode);
		// Button names are trimmed and matched without regard to case.
		Assert.Same(def._Joystick, library.GetSpriteForButton(" jump "));
		ReInput.players.GetPlayer(0).SetButton("Jump", false);
		// The same press with no device given counts as keyboard input and switches the prompt
		// back.
		ReInput.players.GetPlayer(0).SetButton("Jump", true);
		Stub.Step(2);
		Assert.Same(def._Keyboard, image.sprite);
		Assert.True(pcUIDynamicButtonImageLibrary.IsUsingKeybaord);
		Assert.Null(library.GetSpriteForButton("Dash"));
		// The failure log shows the name in lower case.
		Assert.Contains("pcUIDynamicButtonImageLibrary: Failed to find button dash", _Log);
		Assert.Equal(Color.white, image.color);
		// The platform change only takes effect on the next frame.
		Application.platform = RuntimePlatform.Switch;
		Stub.Step();
		Assert.Equal(Color.black, image.color);
	}

	[Fact]
	public void ObjectsShowForTheirDeviceAndControlScheme()
	{
		GameObject simple = null, twin = null, pad = null, keys = null; Image live = null;
		// A gamepad press before the scene loads means the device objects see a joystick as soon
		// as they start.
		ReInput.players.GetPlayer(0).SetButton("Jump", true, ReInput.ConnectJoystick("Generic Gamepad"));
		Scene(() =>
		{
			simple = new GameObject("Simple"); simple.AddComponent<CControlModeSpecificObject>()._ShowFor = CControlModeSpecificObject.EType.Simple;
			twin = new GameObject("Twin"); twin.AddComponent<CControlModeSpecificObject>()._ShowFor = CControlModeSpecificObject.EType.TwinStick;
			live = Ui<Image>("LiveTwin");
			CControlModeSpecificObject l = live.gameObject.AddComponent<CControlModeSpecificObject>();
			l._ShowFor = CControlModeSpecificObject.EType.TwinStick; l._RealtimeUpdateForUI = true;
			pad = new GameObject("Pad"); pad.AddComponent<CJoystickSpecificObject>()._ShowFor = CJoystickSpecificObject.EType.Joystick;
			keys = new GameObject("Keys"); keys.AddComponent<CJoystickSpecificObject>()._ShowFor = CJoystickSpecificObject.EType.NotJoystick;
		}, "[GAME]\nSimpleControls = true\n");
		// SimpleControls is true, so the Simple object shows and the TwinStick one hides.
		Assert.True(simple.activeSelf);
		Assert.False(twin.activeSelf);
		Assert.True(pad.activeSelf);
		Assert.False(keys.activeSelf);
		Stub.Step();
		// With _RealtimeUpdateForUI set, the object stays active and only its Image is switched
		// off. This lets it keep updating as the scheme changes.
		Assert.True(live.gameObject.activeSelf);
		Assert.False(live.enabled);
		// Changing the scheme with no save is picked up within one frame.
		Cfg.SetBool("GAME.SimpleControls", false);
		Stub.Step();
		Assert.True(live.enabled);
	}

	[Fact]
	public void ControllerDisconnectPausesAndMutesUntilAKeyIsPressed()
	{
		Canvas prompt = null; Button selected = null;
		Joystick pad = ReInput.ConnectJoystick("Generic Gamepad");
		Scene(() =>
		{
			GameObject root = new GameObject("DisconnectPrompt");
			root.AddComponent<pcControllerDisconnectedPrompt>();
			prompt = Ui<Canvas>("Canvas", root.transform);
			selected = Ui<Button>("Play");
		});
		// The prompt canvas starts hidden while the controller is connected.
		Assert.False(prompt.gameObject.activeSelf);
		EventSystem.current.SetSelectedGameObject(selected.gameObject);
		AudioListener.volume = 0.5f;

		// The disconnect is handled at once, with no frame step: it pauses time, mutes audio and
		// clears the UI selection.
		ReInput.DisconnectJoystick(pad);
		Assert.True(prompt.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Assert.Contains(_Log, l => l.StartsWith("pcControllerDisconnectedPrompt: Controller was disconnected! Name = Generic Gamepad"));

		// With no key pressed, the prompt stays up through these frames.
		Stub.Step(3);
		Assert.True(prompt.gameObject.activeSelf);
		Input.SetKey(KeyCode.Space, true);
		// Any key closes the prompt and restores the time scale, the previous volume of 0.5 and
		// the earlier selection.
		Stub.Step();
		Assert.False(prompt.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(selected.gameObject, EventSystem.current.currentSelectedGameObject);
	}

	[Fact]
	public void HoveredButtonIsSelectedGrowsPlaysSfxAndGetsTheFinger()
	{
		Button play = null, quit = null; Slider volume = null; Image finger = null;
		AudioClip select = AudioClip.Create("select", 1000, 1, 1000, false), click = AudioClip.Create("click", 1000, 1, 1000, false);
		Scene(() =>
		{
			play = Ui<Button>("Play");
			pcUIButtonFX fx = play.gameObject.AddComponent<pcUIButtonFX>();
			fx._OnSelectSFX = new PC.CAudioClipList { _Clips = new[] { select } };
			fx._OnClickSFX = new PC.CAudioClipList { _Clips = new[] { click } };
			quit = Ui<Button>("Quit"); quit.gameObject.AddComponent<pcUIButtonAnim_Grow>();
			volume = Ui<Slider>("Volume");
			volume.handleRect = Ui<RectTransform>("Handle", volume.transform);
			volume.handleRect.position = new Vector3(300, 40, 0);
			finger = Ui<Image>("Finger"); finger.gameObject.AddComponent<pcUI_FingerPointer>();
		});
		Assert.False(finger.enabled);
		// A pointer hover selects the button, just as keyboard navigation would.
		ExecuteEvents.Execute(play.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
		Assert.Equal(play.gameObject, EventSystem.current.currentSelectedGameObject);
		Stub.Step(60);
		// 60 frames let the grow animation pass a scale of 1.15 and place the finger.
		Assert.True(play.transform.localScale.x > 1.15f);
		// The finger sits 15 units above the selected object, here the button at the origin.
		Assert.Equal((true, new Vector3(0, 15, 0)), (finger.enabled, finger.rectTransform.position));
		AudioSource[] channels = pcSoundManager.Instance.GetComponentsInChildren<AudioSource>();
		Assert.Contains(channels, c => c.clip == select);
		// The click sound plays on one of the sound manager's channels.
		Click(play);
		Assert.Contains(channels, c => c.clip == click && c.isPlaying);

		EventSystem.current.SetSelectedGameObject(quit.gameObject);
		// With Quit selected, Play's pointer exit lets it shrink back while Quit grows; growth
		// follows selection, not the pointer.
		ExecuteEvents.Execute(play.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
		Stub.Step(60);
		Assert.True(play.transform.localScale.x < 1.01f && quit.transform.localScale.x > 1.15f);
		EventSystem.current.SetSelectedGameObject(volume.gameObject);
		Stub.Step();
		// For a slider, the finger follows the handle: (300, 40) plus 15 up gives (300, 55).
		Assert.Equal(new Vector3(300, 55, 0), finger.rectTransform.position);
	}

	[Fact]
	public void PanelChildrenPopInOneAfterAnotherOnUnscaledTime()
	{
		GameObject panel = null; pcUIButtonFX fx = null;
		Scene(() =>
		{
			panel = new GameObject("Panel");
			panel.SetActive(false);
			for (int i = 0; i < 3; i++) Ui<Image>("Item" + i, panel.transform);
			fx = panel.transform.GetChild(0).gameObject.AddComponent<pcUIButtonFX>();
			pcUI_Anim_ChildrenPopIn pop = panel.AddComponent<pcUI_Anim_ChildrenPopIn>();
			pop._SFX = new PC.CAudioClipList { _Clips = new[] { AudioClip.Create("pop", 1000, 1, 1000, false) } };
		});
		// Time scale 0 shows that the pop-in runs on unscaled time.
		Time.timeScale = 0f;
		panel.SetActive(true);
		Transform a = panel.transform.GetChild(0), c = panel.transform.GetChild(2);
		// On enable, every child shrinks to 0.01, and the button effect is off while the child
		// pops in.
		Assert.Equal(0.01f, a.localScale.x, 3);
		Assert.False(fx.enabled);
		// After 24 frames, the first child is past full size while the third has not started; the
		// children pop in one after another.
		Stub.Step(24);
		Assert.True(a.localScale.x > 1f);
		Assert.Contains(pcSoundManager.Instance.GetComponentsInChildren<AudioSource>(), ch => ch.isPlaying && ch.clip.name == "pop");
		Assert.Equal(0.01f, c.localScale.x, 3);
		Stub.Step(30);
		// The first child settles at scale 1 and its button effect is enabled again.
		Assert.Equal(1f, a.localScale.x);
		Assert.True(fx.enabled);
		Assert.True(c.localScale.x > 0.01f && c.localScale.x < 1.25f);
		Stub.Step(30);
		Assert.Equal(1f, c.localScale.x);
	}

	[Fact]
	public void BarSliderFillsBarsUpToItsValueAndTakesClicks()
	{
		pcUI_BarSlider bar = null;
		Sprite empty = MakeSprite("Empty"), filled = MakeSprite("Filled");
		Scene(() =>
		{
			bar = Ui<pcUI_BarSlider>("Bars");
			bar._FilledSprite = filled; bar._Min = 1;
			// There are ten bar images and _Min is 1, so values run from 1 to 10.
			for (int i = 0; i < 10; i++) Ui<Image>("Bar" + i, bar.transform).sprite = empty;
		});
		bar.SetValueInt(3);
		// The sprites update on the next frame, not inside SetValueInt.
		Stub.Step();
		Image[] bars = bar.GetComponentsInChildren<Image>();
		Assert.Equal(new[] { filled, filled, filled, empty }, new[] { bars[0].sprite, bars[1].sprite, bars[2].sprite, bars[3].sprite });
		// Clicking the seventh bar (index 6) sets the value to 7.
		Click(bars[6]);
		Assert.Equal(7, bar._Value);
		// Values above the bar count are clamped to 10.
		bar.SetValueInt(42); Assert.Equal(10, bar._Value);
		bar.DecrementValue(); Assert.Equal(9, bar._Value);
		// The float is scaled by the bar count: 0 clamps up to _Min 1, and 0.5 × 10 gives 5.
		bar.SetValueFloat(0f); Assert.Equal(1, bar._Value);
		bar.SetValueFloat(0.5f); Assert.Equal(5, bar._Value);
	}

	[Fact]
	public void PanelSelectsItsButtonOnEnable()
	{
		GameObject panel = null, broken = null; Button ok = null;
		Scene(() =>
		{
			panel = new GameObject("Panel"); panel.SetActive(false);
			ok = Ui<Button>("OK", panel.transform);
			panel.AddComponent<CSelectUIObjectOnEnable>()._ToSelect = ok.gameObject;
			broken = new GameObject("Broken"); broken.SetActive(false);
			// No _ToSelect is set, so enabling this object only logs an error ending with its
			// name.
			broken.AddComponent<CSelectUIObjectOnEnable>();
		});
		panel.SetActive(true);
		Assert.Equal(ok.gameObject, EventSystem.current.currentSelectedGameObject);
		broken.SetActive(true);
		Assert.Contains(_Log, l => l.StartsWith("CSelectUIObjectOnEnable has NULL object to select") && l.EndsWith("Broken"));
	}

	[Fact]
	public void SpriteAnimatorCyclesSpritesAtItsFrameRateAndChangesAnimation()
	{
		Sprite[] idle = { MakeSprite("i0"), MakeSprite("i1"), MakeSprite("i2") }, run = { MakeSprite("r0"), MakeSprite("r1") };
		CSpriteAnimator anim = null; SpriteRenderer sr = null;
		Scene(() =>
		{
			sr = new GameObject("Anim").AddComponent<SpriteRenderer>();
			anim = sr.gameObject.AddComponent<CSpriteAnimator>();
			// At 10 FPS, each sprite holds for 6 frames, which is why the steps below advance by
			// 6.
			anim._AnimationFPS = 10; anim._DefaultAnimation = "Idle";
			anim._Animations.Add(new CSpriteAnimator.CAnimationInfo { _ID = "Idle", _Sprites = new List<Sprite>(idle) });
			anim._Animations.Add(new CSpriteAnimator.CAnimationInfo { _ID = "Run", _Sprites = new List<Sprite>(run) });
		});
		Assert.Same(idle[1], sr.sprite);
		Stub.Step(6);
		Assert.Same(idle[2], sr.sprite);
		Stub.Step(6);
		// After the last idle sprite, the animation wraps to the first.
		Assert.Same(idle[0], sr.sprite);
		// The ID is matched without regard to case, but CurrentAnimation keeps the spelling that
		// was passed in.
		anim.Change("RUN");
		Stub.Step();
		Assert.Equal("RUN", anim.CurrentAnimation);
		Assert.Same(run[1], sr.sprite);
		Stub.Step(6);
		Assert.Same(run[0], sr.sprite);
	}

	[Fact]
	public void MouseBehaviorConfinesTheCursor()
	{
		Scene(() => new GameObject("Mouse").AddComponent<pcMouseBehavior>());
		// The behaviour confines the cursor as soon as the scene starts.
		Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
	}
}
