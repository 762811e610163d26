// Area 15: cutscenes, on scenes built as their scene files would hold them. Helpers are shared with LevelTests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using Febucci.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene in the callback given to Begin, then advances frames with Stub.Step
/// and drives input through the first Rewired player; the static helpers below are reused by
/// LevelTests.
/// </summary>
public class CutsceneTests : EngineTest
{
	/// <summary>
	/// Tests press actions on this player with SetButton; the name given must be a Rewired action
	/// name such as "Confirm" or "Cancel".
	/// </summary>
	internal static Player Pad => ReInput.players.GetPlayer(0);
	/// <summary>
	/// One static list shared by every test in the class; Listen clears it, so it only holds
	/// messages logged since the current test began, each as "LogType: text".
	/// </summary>
	internal static readonly List<string> Log = new List<string>();
	/// <summary>Records the log of this test (the engine reset drops the listener between tests).</summary>
	internal static void Listen() { Log.Clear(); Application.logMessageReceived += (t, s, l) => Log.Add(l + ": " + t); }
	/// <summary>
	/// xUnit builds a new instance for each test method, so this constructor gives every test an
	/// empty Log and a fresh listener.
	/// </summary>
	public CutsceneTests() => Listen();

	internal static T Add<T>(GameObject inGO) where T : Component => inGO.AddComponent<T>();
	/// <summary>
	/// The components in inTypes are added when the object is made, before it is parented, so their
	/// Awake runs while the object is still at the scene root.
	/// </summary>
	internal static GameObject Child(GameObject inParent, string inName, params Type[] inTypes)
	{
		GameObject go = new GameObject(inName, inTypes);
		go.transform.SetParent(inParent.transform);
		return go;
	}
	/// <summary>A child holding T (and the other types given).</summary>
	internal static T C<T>(GameObject inParent, string inName, params Type[] inTypes) where T : Component => Add<T>(Child(inParent, inName, inTypes));
	/// <summary>
	/// Returns the first active object of that type, or null when there is none.
	/// </summary>
	internal static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>The engine object the boot scene keeps (once) with its managers and the lines given as "key,line" rows; the scene's cutscene manager and camera.</summary>
	internal static void Managers(string inLines = "")
	{
		// The engine object is built only when none exists yet, so a second call within one test
		// keeps the first lines library, and the inLines of that later call are not loaded.
		if (!pcEngineObject.Instance)
		{
			GameObject engine = Scenes.BuildEngineObject();
			engine.AddComponent<pcEventSystem>();
			Add<pcLocalizer>(engine);
			engine.AddComponent<pcTextPreparer>();
			// The library reads one CSV with the header "Key,english"; each row in inLines is
			// "key,line" and must end in "\n", e.g. "talk,Hello\ntalk,Bye\n" gives key talk two
			// lines.
			engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset("Key,english\n" + inLines) };
			engine.AddComponent<pcPersistentData>();
		}
		// These scene objects are made on every call, whether or not the engine object already
		// existed.
		new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
		new GameObject("CutsceneManager", typeof(pcCutsceneManager));
		// The tag makes Camera.main and FindWithTag("MainCamera") return this camera.
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
	}

	/// <summary>A letterbox speaker: a panel with a portrait and typewriter text.</summary>
	internal static pcCutsceneSpeaker_CanvasTextAnimator Speaker(GameObject inParent)
	{
		// Builds Speaker > Panel (CanvasGroup) > Text and Portrait, and wires the speaker's fields
		// by hand, as a scene file would.
		pcCutsceneSpeaker_CanvasTextAnimator s = C<pcCutsceneSpeaker_CanvasTextAnimator>(inParent, "Speaker");
		s._myCanvasGroup = C<CanvasGroup>(s.gameObject, "Panel");
		s._myTextAnimator = C<TextAnimatorPlayer>(s._myCanvasGroup.gameObject, "Text", typeof(TextMeshProUGUI));
		s._imgPortrait = C<Image>(s._myCanvasGroup.gameObject, "Portrait");
		return s;
	}
	/// <summary>
	/// The true argument also searches inactive children, so the text can be read while the panel
	/// is hidden.
	/// </summary>
	internal static string Said(Component inSpeaker) => inSpeaker.GetComponentInChildren<TMP_Text>(true).text;

	/// <summary>A cutscene on its own object, played by the player type given (the bare base player when none).</summary>
	internal static pcCutscene Cutscene(string inName, string inLinesID = "", Type inPlayer = null)
	{
		GameObject go = new GameObject(inName);
		// With no inPlayer the bare pcCutscenePlayer_Base is used; the player is added before
		// pcCutscene on the same object.
		go.AddComponent(inPlayer ?? typeof(pcCutscenePlayer_Base));
		pcCutscene c = Add<pcCutscene>(go);
		c._CutsceneLinesID = inLinesID;
		return c;
	}

	/// <summary>
	/// Holds the action for one frame, then releases it and steps once more so the release is also
	/// seen: two frames in all.
	/// </summary>
	internal static void Press(string inAction) { Pad.SetButton(inAction, true); Stub.Step(); Pad.SetButton(inAction, false); Stub.Step(); }
	/// <summary>
	/// Holds for inFrames frames, then takes one more frame for the release.
	/// </summary>
	static void Hold(string inAction, int inFrames) { Pad.SetButton(inAction, true); Stub.Step(inFrames); Pad.SetButton(inAction, false); Stub.Step(); }

	[Fact]
	public void OneCutscenePlaysAtATimeAndItsCallbacksFireAtStartOrEnd()
	{
		pcCutscene a = null, b = null, c = null, next = null;
		GameObject shown = null, hidden = null;
		Rigidbody crate = null;
		// A plays on _Start and C on _LevelStart, while B and Next play only when started; A
		// carries three callbacks and B carries a delayed start of Next.
		Begin("pcDiner", () =>
		{
			Managers();
			a = Cutscene("A"); a._PlayOn = pcCutscene.EPlayOn._Start;
			b = Cutscene("B");
			c = Cutscene("C"); c._PlayOn = pcCutscene.EPlayOn._LevelStart;
			next = Cutscene("Next");
			// Shown starts inactive so that its activation by A's callback can be seen.
			shown = new GameObject("Shown"); shown.SetActive(false);
			Add<pcCutscene_Callback_ActivateGameObjects>(a.gameObject)._GameObjects = new[] { shown };
			hidden = new GameObject("Hidden");
			Add<pcCutscene_OnEndedDisableGOs>(a.gameObject)._GameObjects = new[] { hidden };
			crate = new GameObject("Crate", typeof(Rigidbody)).GetComponent<Rigidbody>();
			pcCutscene_Callback_ChangeRigidbody rb = Add<pcCutscene_Callback_ChangeRigidbody>(a.gameObject);
			(rb._Rigidbodies, rb._OnCutsceneStart, rb._OnCutsceneEnd, rb._SetGravityTo) = (new[] { crate }, true, false, false);
			pcCutscene_Callback_PlayCutscene play = Add<pcCutscene_Callback_PlayCutscene>(b.gameObject);
			(play._CutScene, play._Delay) = (next, 0.5f);
		});
		List<string> events = new List<string>();
		a._OnStartEvent.AddListener(x => events.Add("start " + x.name));
		a._OnEndEvent.AddListener(x => events.Add("end " + x.name));
		// Three frames are enough for A to start by itself through _Start.
		Stub.Step(3);
		// Starting B while A plays is expected to be refused: A stays active, B and C stay idle
		// and an error naming both is logged.
		b.CutsceneStart();
		Assert.Same(a, pcCutscene.ActiveCutscene);
		Assert.True(pcCutscene.IsCutscenePlayingAndFreezePlayer && !b.IsPlaying && !c.IsPlaying);
		Assert.Contains("Error: pcCutscene [B] starthing while anothe cutscene [A] is playing.", Log);
		Assert.True(crate.isKinematic && !crate.useGravity);

		// Ending A is expected to activate Shown, disable Hidden and fire the start then end
		// events, in that order.
		a.CutsceneEnd();
		Assert.True(shown.activeSelf && !hidden.activeSelf);
		Assert.Equal(new[] { "start A", "end A" }, events);
		// C, which waited on _LevelStart while A played, is expected to be active two frames after
		// A ends.
		Stub.Step(2);
		Assert.Same(c, pcCutscene.ActiveCutscene);
		c.CutsceneEnd();
		// Ending B fires its callback, which starts Next after 0.5 s: if each step is 1/60 s, as
		// the FPS overlay test expects, 20 frames (about 0.33 s) is too soon and 40 frames (about
		// 0.67 s) is late enough.
		b.CutsceneStart();
		b.CutsceneEnd();
		Stub.Step(20);
		Assert.False(next.IsPlaying);
		Stub.Step(20);
		Assert.True(next.IsPlaying);
		next.CutsceneEnd();

		pcCutscene lone = null;
		// A pcCutscene with no player component on its object.
		Begin("pcDiner", () => { Managers(); lone = new GameObject("Lone").AddComponent<pcCutscene>(); });
		Stub.Step();
		lone.CutsceneStart();
		// Starting it is expected to do nothing: it does not play and the player is not frozen.
		Assert.False(lone.IsPlaying || pcCutscene.IsCutscenePlayingAndFreezePlayer);
	}

	[Fact]
	public void ControlPromptsShowWhileCutscenePlaysAndHoldingCancelFillsTheBar()
	{
		// The prompts prefab holds the cancel filler and its filler image child.
		GameObject prompts = Stub.Prefab("Prompts");
		Add<pcCutscene_ControlPromptsCanvas_CancelFiller>(prompts)._FillerGraphic = C<Image>(prompts, "Filler");
		pcCutscene cs = null;
		Begin("pcDiner", () => { Managers(); cs = Cutscene("Talk"); });
		pcCutsceneManager manager = pcCutsceneManager.Instance;
		// The prefabs are set after Begin but before the first step, and the manager is expected
		// to spawn both as "(Clone)" children of itself on that step.
		manager._ControlsPromptCanvasPrefab = prompts;
		manager._ControlsPromptCanvasSkipOnlyPrefab = Stub.Prefab("SkipOnly");
		Stub.Step();
		GameObject shown = manager.transform.Find("Prompts(Clone)").gameObject;
		// The prompts stay hidden until a cutscene plays.
		Assert.False(shown.activeSelf);
		cs.CutsceneStart();
		// A cutscene with the base player shows the full prompts, not the skip-only ones.
		Assert.True(shown.activeSelf && !manager.transform.Find("SkipOnly(Clone)").gameObject.activeSelf);
		Pad.SetButton("Cancel", true);
		// Cancel stays pressed for 31 frames, which is expected to fill about half the bar
		// (anchorMax.x near 0.5, checked to one decimal).
		Stub.Step(31);
		Assert.Equal(0.5f, shown.GetComponentInChildren<Image>().rectTransform.anchorMax.x, 1);
		cs.CutsceneEnd();
		Assert.False(shown.activeSelf);

		// After a language change the next start is expected to spawn the prompts again and log
		// why.
		pcLocalizer.Instance._CurrentLanguage = "german";
		cs.CutsceneStart();
		Assert.Contains("Log: pcCutsceneManager: Re-spawning Control Prompts since our langauge changed", Log);
	}

	[Fact]
	public void MultiSpeakerSpeaksThroughNamedCharacterWaitsAndEndsAfterLastLine()
	{
		pcCutscene cs = null;
		pcCutscenePlayer_MultiSpeaker player = null;
		pcCutsceneSpeaker_CanvasTextAnimator bob = null;
		Begin("pcDiner", () =>
		{
			// Lines starting with "#" are commands here: Bob speaks "Hello", the camera cuts
			// close, a 0.5 s wait comes before "Bye", and the unknown speaker Nobody is named
			// before "Lost".
			Managers("talk,#speaker Bob\ntalk,Hello\ntalk,#camera close\ntalk,#wait 0.5\ntalk,Bye\ntalk,#speaker Nobody\ntalk,Lost\n");
			cs = Cutscene("Talk", "talk", typeof(pcCutscenePlayer_MultiSpeaker));
			player = cs.GetComponent<pcCutscenePlayer_MultiSpeaker>();
			bob = Speaker(cs.gameObject);
			// The name " BOB" has a leading space and other casing than "#speaker Bob", and the
			// test expects it to match anyway.
			player._Characters.Add(new pcCutscenePlayer_MultiSpeaker.CCharacter { _Name = " BOB", _Speaker = bob, _CharacterAnimator = C<Animator>(cs.gameObject, "Bob") });
			player._VirtualCamera = C<CinemachineVirtualCamera>(cs.gameObject, "Cam");
		});
		Stub.Step();
		cs.CutsceneStart();
		// Starting is expected to raise the virtual camera's priority to 1001, and ending sets it
		// back to 0.
		Assert.Equal(1001, player._VirtualCamera.Priority);
		// Ninety frames let the panel fade in and "Hello" finish typing.
		Stub.Step(90);
		Assert.Equal("Hello", Said(bob));
		// Bob's animator is expected to be in its Speak state while he talks.
		Assert.True(player._Characters[0]._CharacterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Speak"));
		Press("Confirm");
		// After Confirm the "#wait 0.5" holds "Hello": 22 frames (about 0.37 s) is inside the wait
		// and 52 frames (about 0.87 s) is past it.
		Stub.Step(20);
		Assert.Equal("Hello", Said(bob));
		Stub.Step(30);
		Assert.Equal("Bye", Said(bob));
		Press("Confirm");
		// One Confirm after "Bye" is expected to end the cutscene, so the line under the unknown
		// speaker Nobody does not keep it playing.
		Assert.False(cs.IsPlaying);
		Assert.Equal(0, player._VirtualCamera.Priority);
	}

	[Fact]
	public void SingleSpeakerTypesLinesWithPortraitAndFocusAndHoldingCancelSkips()
	{
		pcCutscene cs = null;
		pcCutscenePlayer_SingleSpeaker player = null;
		// The character definition is built in code, with a 2x2 sprite as its portrait; its name
		// Granny is what selects the "Granny_Name" row.
		pcCutscene_CharacterDefinition granny = ScriptableObject.CreateInstance<pcCutscene_CharacterDefinition>();
		granny.name = "Granny";
		granny._Portrait = Sprite.Create(new Texture2D(2, 2, TextureFormat.RGBA32, false), new Rect(0, 0, 2, 2), Vector2.zero);
		Begin("pcDiner", () =>
		{
			Managers("talk,Hello\ntalk,Bye\nGranny_Name,Granny Smith\n");
			// The main camera gets a post volume with DepthOfField and a camera controller, so the
			// player's _CameraFocalLength of 20 can be read back through GetDOF.
			GameObject cam = GameObject.FindWithTag("MainCamera");
			VolumeProfile profile = ScriptableObject.CreateInstance<VolumeProfile>();
			profile.components.Add(ScriptableObject.CreateInstance<DepthOfField>());
			C<Volume>(cam, "PostFX").sharedProfile = profile;
			Add<pcCameraController_Base>(cam);
			cs = Cutscene("Talk", "talk", typeof(pcCutscenePlayer_SingleSpeaker));
			cs._Character = granny;
			player = cs.GetComponent<pcCutscenePlayer_SingleSpeaker>();
			(player._Speaker, player._CameraFocalLength) = (Speaker(cs.gameObject), 20f);
		});
		Stub.Step();
		List<int> started = new List<int>();
		// The event passes the index of each line as it starts, so the list should read 0 then 1.
		player._OnLineStartedEvent.AddListener(started.Add);
		cs.CutsceneStart();
		Stub.Step(70);
		Assert.Equal("Hello", Said(player._Speaker));
		Assert.Same(granny._Portrait, player._Speaker.GetComponentInChildren<Image>().sprite);
		Assert.Equal(20f, Find<pcCameraController_Base>().GetDOF().focalLength.value);
		Press("Confirm");
		Stub.Step(20);
		Assert.Equal("Bye", Said(player._Speaker));
		Assert.Equal(new[] { 0, 1 }, started);
		Assert.Equal("Granny Smith", granny.GetLocalizedName());
		// Holding Cancel for 70 frames is expected to skip the cutscene and log "Cutscene
		// skipping".
		Hold("Cancel", 70);
		Assert.False(cs.IsPlaying);
		Assert.Contains("Log: Cutscene skipping", Log);
	}

	[Fact]
	public void SpeechBubbleZoomsCameraInSaysItsOwnLinesWithBouncesAndZoomsBackOut()
	{
		pcCutscene cs = null;
		pcCutscenePlayer_SingleSpeechbubble player = null;
		GameObject granny = null;
		Begin("pcDiner", () =>
		{
			Managers("bubble,Hi\nbubble,Bye\n");
			// The lines ID is left empty; this player reads its lines from its own
			// _LinesLibraryKey, "bubble".
			cs = Cutscene("Bubble", "", typeof(pcCutscenePlayer_SingleSpeechbubble));
			player = cs.GetComponent<pcCutscenePlayer_SingleSpeechbubble>();
			player._LinesLibraryKey = "bubble";
			player._SpeechBubble = C<pcCutsceneSpeaker_SpeechBubble>(cs.gameObject, "Bubble", typeof(CanvasGroup));
			player._SpeechBubble._myCanvasGroup = player._SpeechBubble.GetComponent<CanvasGroup>();
			player._SpeechBubble._myTextAnimator = C<TextAnimatorPlayer>(player._SpeechBubble.gameObject, "Text", typeof(TextMeshProUGUI));
			player._ZoomInCam = C<Camera>(cs.gameObject, "ZoomCam");
			// The main camera is expected to move to this zoom camera's position while the bubble
			// talks and return to the origin, where Managers created it, afterwards.
			player._ZoomInCam.transform.position = new Vector3(0f, 1f, 5f);
			granny = Child(cs.gameObject, "Granny");
			// While Granny talks the bounce is expected to move her y scale away from 1.
			Add<pcCutscene_MakeCharacterBounce>(cs.gameObject)._BounceTarget = granny;
		});
		Transform cam = Camera.main.transform;
		Stub.Step(30);
		cs.CutsceneStart();
		Stub.Step(66);
		Assert.Equal(new Vector3(0f, 1f, 5f), cam.position);
		Assert.Equal("Hi", Said(player._SpeechBubble));
		Assert.NotEqual(1f, granny.transform.localScale.y, 2);
		Press("Confirm");
		Stub.Step(5);
		Assert.Equal("Bye", Said(player._SpeechBubble));
		Press("Confirm");
		Stub.Step(30);
		// After the last Confirm the cutscene is expected to go on for the zoom back out: still
		// playing at 30 frames, over by 62.
		Assert.True(cs.IsPlaying);
		Stub.Step(32);
		Assert.False(cs.IsPlaying);
		Assert.Equal(0f, cam.position.magnitude, 2);
		// Log entries start with their LogType, so this checks that no exception was logged during
		// the whole run.
		Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
	}

	/// <summary>
	/// A timeline cutscene whose director runs for 3 s; when inAfter is null (Unity's bool test) an
	/// empty array is given instead.
	/// </summary>
	static pcCutscenePlayer_Timeline Timeline(string inName, GameObject inAfter = null)
	{
		pcCutscenePlayer_Timeline player = Cutscene(inName, "", typeof(pcCutscenePlayer_Timeline)).GetComponent<pcCutscenePlayer_Timeline>();
		player._PlayableDirector = Director(player.gameObject, 3d);
		player._ObjectsToEnableAfterTimeline = inAfter ? new[] { inAfter } : new GameObject[0];
		return player;
	}
	static PlayableDirector Director(GameObject inParent, double inSeconds)
	{
		// The director does not play on awake, and wrap mode None makes it stop at the end; an
		// empty TimelineAsset gets its length from fixedDuration.
		PlayableDirector d = C<PlayableDirector>(inParent, "Director");
		(d.playOnAwake, d.extrapolationMode, d.playableAsset) = (false, DirectorWrapMode.None, ScriptableObject.CreateInstance<TimelineAsset>());
		((TimelineAsset)d.playableAsset).fixedDuration = inSeconds;
		return d;
	}

	[Fact]
	public void TimelineCutsceneLastsWhileItsDirectorPlaysAndSkippableOneShowsSkipPrompt()
	{
		pcCutscene intro = null;
		pcCutscenePlayer_Timeline shown = null, skippable = null;
		GameObject after = null;
		Begin("pcDiner", () =>
		{
			Managers();
			after = new GameObject("After");
			after.SetActive(false);
			shown = Timeline("Shown", after);
			skippable = Timeline("Skippable");
			skippable._CanBeSkipped = true;
			intro = Cutscene("Intro");
			// The intro's callback starts the Shown timeline cutscene.
			Add<pcCutscene_Callback_PlayTimeline>(intro.gameObject)._CutsceneTimeline = shown;
		});
		Transform prompts = pcCutsceneManager.Instance.transform;
		pcCutsceneManager.Instance._ControlsPromptCanvasPrefab = Stub.Prefab("Prompts");
		pcCutsceneManager.Instance._ControlsPromptCanvasSkipOnlyPrefab = Stub.Prefab("SkipOnly");
		Stub.Step();
		// Starting and ending the intro is what starts the timeline cutscene.
		intro.CutsceneStart();
		intro.CutsceneEnd();
		Stub.Step(10);
		Assert.True(shown.myCutscene.IsPlaying);
		// A timeline that cannot be skipped is expected not to show the control prompts.
		Assert.False(prompts.Find("Prompts(Clone)").gameObject.activeSelf);
		// At 60 steps a second the 3 s timeline (180 frames) is still playing after 10 + 170
		// frames and over after 190; then its director object is off and After is on.
		Stub.Step(170);
		Assert.True(shown.myCutscene.IsPlaying);
		Stub.Step(10);
		Assert.False(shown.myCutscene.IsPlaying || shown._PlayableDirector.gameObject.activeSelf);
		Assert.True(after.activeSelf);

		skippable.myCutscene.CutsceneStart();
		// A skippable timeline is expected to show the skip-only prompt.
		Assert.True(prompts.Find("SkipOnly(Clone)").gameObject.activeSelf);
		Hold("Cancel", 70);
		Assert.False(skippable.myCutscene.IsPlaying);
		// Skipping is expected to leave the director paused rather than stopped.
		Assert.Equal(PlayState.Paused, skippable._PlayableDirector.state);
	}

	[Fact]
	public void TimelinePausesWhileTextTypesAndResumesAfterTheDelay()
	{
		PlayableDirector director = null;
		TextAnimatorPlayer text = null;
		Begin("pcDiner", () =>
		{
			director = Director(new GameObject("Timeline"), 10d);
			text = C<TextAnimatorPlayer>(director.gameObject, "Text", typeof(TextMeshProUGUI));
			// The pause component sits on the text object and resumes the timeline 0.5 s after the
			// text is typed; this scene needs no managers.
			Add<CTimeline_PauseUntilTextAnimatorFinished>(text.gameObject)._ResumeDelay = 0.5f;
		});
		director.Play();
		text.ShowText("Thirty characters are typed...");
		Stub.Step(86);
		// The director is expected to be paused while the 30 characters type, still at frame 86,
		// and playing again by frame 96.
		Assert.Equal(PlayState.Paused, director.state);
		Stub.Step(10);
		Assert.Equal(PlayState.Playing, director.state);
	}

	[Fact]
	public void SpeakerFadesInTypesLineReportsItFinishedAndFadesOut()
	{
		pcCutsceneSpeaker_CanvasTextAnimator letterbox = null;
		Begin("pcDiner", () => { Managers(); letterbox = Speaker(new GameObject("Letterbox")); });
		List<string> finished = new List<string>();
		letterbox._OnLineFinishedShowing.AddListener(s => finished.Add(Said(s)));
		// The panel stays inactive until the first line is said.
		Assert.False(letterbox._myCanvasGroup.gameObject.activeSelf);
		letterbox.SayLine("Hello there");
		Stub.Step(30);
		// Thirty frames into the fade-in the alpha is expected to be about 0.5, checked to one
		// decimal.
		Assert.Equal(0.5f, letterbox._myCanvasGroup.alpha, 1);
		// Showing the line fully is expected to fire _OnLineFinishedShowing at once, passing the
		// speaker whose text is read back.
		letterbox.ShowCurrentLineFully();
		Assert.Equal(new[] { "Hello there" }, finished);
		letterbox.FadeOut();
		// Within 31 frames of FadeOut the panel is expected to be deactivated.
		Stub.Step(31);
		Assert.False(letterbox._myCanvasGroup.gameObject.activeSelf);
	}

	[Fact]
	public void TriggersStartTheirCutsceneOnceWhenThePlayerOrTheItemComesIn()
	{
		pcCutscene enter = null, item = null, delayed = null, late = null;
		GameObject player = null, key = null;
		Begin("pcDiner", () =>
		{
			Managers();
			enter = Cutscene("Enter");
			// Enter's zone is a trigger child at x = 10 that reacts to the object tagged Player.
			C<BoxCollider>(enter.gameObject, "Zone", typeof(pcCutsceneTrigger_PlayerEnterTrigger)).isTrigger = true;
			enter.transform.position = new Vector3(10f, 0f, 0f);
			item = Cutscene("Item");
			pcCutsceneTrigger_PlayerAndRequiredItem t = C<pcCutsceneTrigger_PlayerAndRequiredItem>(item.gameObject, "Zone", typeof(BoxCollider));
			t.GetComponent<BoxCollider>().isTrigger = true;
			item.transform.position = new Vector3(20f, 0f, 0f);
			(t._PlayerNotRequired, t._RequiredGameObject) = (true, key = new GameObject("Key", typeof(Rigidbody), typeof(BoxCollider)));
			key.transform.position = new Vector3(-20f, 0f, 0f);
			key.GetComponent<Rigidbody>().useGravity = false;
			delayed = Cutscene("Delayed");
			// Delayed has no trigger and is expected to start by itself after 5 s.
			Add<pcCutscene_StartAfterDelay>(delayed.gameObject)._Delay = 5f;
			late = Cutscene("Late");
			pcCutsceneTrigger_PlayerAndRequiredItem lt = C<pcCutsceneTrigger_PlayerAndRequiredItem>(late.gameObject, "Zone", typeof(BoxCollider));
			lt.GetComponent<BoxCollider>().isTrigger = true;
			(lt._RequiredGameObject, lt._AmountOfTimeBeforeTriggering) = (key, 1f);
			late.transform.position = new Vector3(30f, 0f, 0f);
			player = new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider)) { tag = "Player" };
			// Player and Key have no gravity, so they stay where the test puts them.
			player.GetComponent<Rigidbody>().useGravity = false;
		});
		Stub.Step(3);
		player.transform.position = new Vector3(20f, 0f, 0f);
		Stub.Step(3);
		// The player alone in Item's zone is expected not to start it, since the Key is missing.
		Assert.False(item.IsPlaying);
		player.transform.position = new Vector3(10f, 0f, 0f);
		Stub.Step(3);
		// Once Enter starts, its Zone child is expected to be deactivated, so it can only fire
		// once.
		Assert.True(enter.IsPlaying && !enter.transform.GetChild(0).gameObject.activeSelf);
		enter.CutsceneEnd();
		// The Key alone in Item's zone is expected to start it, since the player is not required.
		key.transform.position = new Vector3(20f, 0f, 0f);
		Stub.Step(3);
		Assert.True(item.IsPlaying);
		item.CutsceneEnd();
		Assert.False(delayed.IsPlaying);
		Stub.Step(300);
		// Three hundred frames is 5 s at 60 steps a second.
		Assert.True(delayed.IsPlaying);
		delayed.CutsceneEnd();
		key.transform.position = player.transform.position = new Vector3(30f, 0f, 0f);
		// Ninety frames, about 1.5 s, is longer than Late's 1 s wait.
		Stub.Step(90);
		Assert.True(late.IsPlaying);
	}

	[Fact]
	public void ConsoleOverrideKeyReplacesTheLinesKeyOnThatConsoleOnly()
	{
		pcCutscene cs = null;
		pcCutscene_PlatformSpecificLibraryKeyOverrides keys = null;
		try
		{
			// The platform is set before Begin so the override is in force when the cutscene first
			// reads its key.
			Application.platform = RuntimePlatform.PS5;
			Begin("pcDiner", () =>
			{
				Managers("talk,Hello\nps5talk,Hello PS5\n");
				cs = Cutscene("Talk", "talk", typeof(pcCutscenePlayer_SingleSpeaker));
				cs.GetComponent<pcCutscenePlayer_SingleSpeaker>()._Speaker = Speaker(cs.gameObject);
				keys = Add<pcCutscene_PlatformSpecificLibraryKeyOverrides>(cs.gameObject);
				(keys._Playstation5Key, keys._XboxOneKey) = ("ps5talk", "xbox");
			});
			Stub.Step();
			cs.CutsceneStart();
			Stub.Step(30);
			// Said on the cutscene finds its speaker's text, the first TMP_Text below it, which
			// shows the PS5 line instead of "Hello".
			Assert.Equal("Hello PS5", Said(cs));
			Application.platform = RuntimePlatform.WindowsPlayer;
			// No key is set for a Windows player, so no override is returned.
			Assert.Null(keys.GetOverrideKey());
		}
		finally { Application.platform = RuntimePlatform.LinuxPlayer; }
	}
}
