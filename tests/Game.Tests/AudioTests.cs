// Area 20 (audio): sound manager, audio-source controller, music player and zones, SFX on start.
using System;
using System.IO;
using System.Linq;
using PC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AudioTests : EngineTest
{
	/// <summary>
	/// The sound manager that Boot adds to the engine object; every helper and assertion below
	/// reads it through this.
	/// </summary>
	static pcSoundManager Sound => pcSoundManager.Instance;
	/// <summary>
	/// A mono clip at 1000 samples per second, so its length in samples is seconds times 1000: the
	/// default 10 seconds gives 10000 samples.
	/// </summary>
	static AudioClip Clip(string inName, float inSeconds = 10f) => AudioClip.Create(inName, (int)(inSeconds * 1000), 1, 1000, false);
	/// <summary>
	/// Active AudioSources under the sound manager's object, in child order. The tests count the
	/// playing ones and pick entries by index, so they rely on that order.
	/// </summary>
	static AudioSource[] Channels => Sound.GetComponentsInChildren<AudioSource>();

	/// <summary>Boots with the engine object holding the config and the sound manager, then loads a level scene built by inBuild.</summary>
	static void Boot(string inConfig = null, Action<pcSoundManager> inSetup = null, Action inLevel = null)
	{
		// The config is written before the boot scene is built, so the sound manager finds it when
		// it starts. When inConfig is null, nothing is written here.
		if (inConfig != null) File.WriteAllText(Path.Combine(Application.persistentDataPath, "config.cfg"), inConfig);
		Begin("pcBoot", () =>
		{
			pcSoundManager sound = Scenes.BuildEngineObject().AddComponent<pcSoundManager>();
			// inSetup runs right after AddComponent, inside the scene build, so any fields it
			// changes (defaults, per-frame limit) are in place before the first Step.
			inSetup?.Invoke(sound);
		});
		Stub.Step();
		// Without a level builder, the call ends in the boot scene after one step.
		if (inLevel == null) return;
		LoadLevel("pcDiner", inLevel);
	}

	static void LoadLevel(string inName, Action inBuild)
	{
		// The builder is registered under the name before LoadScene so the load can find it. Two
		// steps follow before the caller checks anything.
		Stub.RegisterScene(inName, inBuild);
		SceneManager.LoadScene(inName);
		Stub.Step(2);
	}

	[Fact]
	public void SoundManagerReadsVolumesAndDistancesAndMutesMusicOnF10()
	{
		// Config volumes use a 0 to 10 scale: GlobalVolume 5 shows up as AudioListener.volume 0.5,
		// and the other three are read back as the same integers.
		Boot("[AUDIO]\nGlobalVolume = 5\nMusicVolume = 6\nAmbianceVolume = 3\nSfxVolume = 8\nSfxDefaultDistanceMin = 2\nSfxDefaultDistanceMax = 30\n");
		// After boot, the manager holds 16 AudioSources under its object.
		Assert.Equal(16, Channels.Length);
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal((6, 3, 8), (Sound.MusicVolumeInt, Sound.AmbianceVolumeInt, Sound.SfxVolumeInt));
		Assert.Equal(30f, Sound.SfxCurrentDistanceMax);

		// A level whose pcLevelSettings sets _CustomMaxSFXDistance overrides the config's 30 with
		// 12. The next level's settings leave it unset, and the config value returns.
		LoadLevel("pcDiner", () => new GameObject("LevelSettings").AddComponent<pcLevelSettings>()._CustomMaxSFXDistance = 12f);
		Assert.Equal(12f, Sound.SfxCurrentDistanceMax);
		LoadLevel("pcOverworld", () => new GameObject("LevelSettings").AddComponent<pcLevelSettings>());
		Assert.Equal(30f, Sound.SfxCurrentDistanceMax);

		// One press and release of F10 silences music and ambiance but leaves SFX at 8. A second
		// press brings music back to 6, read as 0.6.
		Input.SetKey(KeyCode.F10, true); Stub.Step(); Input.SetKey(KeyCode.F10, false); Stub.Step();
		Assert.Equal((0, 0, 0f, 8), (Sound.MusicVolumeInt, Sound.AmbianceVolumeInt, Sound.MusicVolumeFloat, Sound.SfxVolumeInt));
		Input.SetKey(KeyCode.F10, true); Stub.Step(); Input.SetKey(KeyCode.F10, false); Stub.Step();
		Assert.Equal(0.6f, Sound.MusicVolumeFloat);
	}

	[Fact]
	public void SoundManagerFallsBackToDefaultsAndCanLockTheMusicKey()
	{
		// The config has no volumes, so the component's default fields apply: global 7 gives 0.7
		// and music 4, while ambiance and SFX stay at 5.
		Boot("[AUDIO]\nAllowMusicKeyToggle = false\n", s => { s._DefaultGlobalVolume = 7; s._DefaultMusicVolume = 4; });
		Assert.Equal(0.7f, AudioListener.volume, 5);
		Assert.Equal((4, 5, 5), (Sound.MusicVolumeInt, Sound.AmbianceVolumeInt, Sound.SfxVolumeInt));
		// With AllowMusicKeyToggle false, F10 leaves music at 4.
		Input.SetKey(KeyCode.F10, true); Stub.Step(); Input.SetKey(KeyCode.F10, false); Stub.Step();
		Assert.Equal(4, Sound.MusicVolumeInt);
	}

	[Fact]
	public void PlaySfxIsLimitedPerFrameAndPlaces3DSounds()
	{
		// At most four sounds start per frame: twenty calls in one frame start four channels, and
		// a 3D call and a null clip in that same frame start none.
		Boot("[AUDIO]\nSfxVolume = 5\nSfxDefaultDistanceMin = 2\n", s => s._MaxSFXPerFrame = 4);
		AudioClip clip = Clip("plop");
		for (int i = 0; i < 20; i++) pcSoundManager.PlaySFX(clip);
		Assert.Equal(4, Channels.Count(c => c.isPlaying));
		pcSoundManager.PlaySfx3D(clip, Vector3.one);
		pcSoundManager.PlaySFX(null);
		Assert.Equal(4, Channels.Count(c => c.isPlaying));

		// After a new frame, the 3D call takes the next free channel, index 4. Its volume is 0.5
		// times SFX 5 of 10, giving 0.25; its minDistance of 2 comes from the config and its
		// maxDistance is 50.
		Stub.Step();
		pcSoundManager.PlaySfx3D(clip, new Vector3(1, 2, 3), 0.5f, 1.5f);
		AudioSource s3d = Channels[4];
		Assert.True(s3d.isPlaying);
		Assert.Equal((new Vector3(1, 2, 3), 1f, 0.25f, 1.5f), (s3d.transform.position, s3d.spatialBlend, s3d.volume, s3d.pitch));
		Assert.Equal((2f, 50f), (s3d.minDistance, s3d.maxDistance));
		// Three more calls bring this frame to four, yet the priority call still plays as a fifth.
		// The count reaches 5 + 3 + 1 = 9, with the priority sound, in 2D, on channel 8.
		for (int i = 0; i < 3; i++) pcSoundManager.PlaySFX(clip);
		pcSoundManager.PlaySFX_Priority(clip);
		Assert.Equal(9, Channels.Count(c => c.isPlaying));
		Assert.Equal(0f, Channels[8].spatialBlend);
	}

	[Fact]
	public void VolumeSettersClampWhereMeantAndSaveAllFourKeys()
	{
		Boot();
		Sound.MusicVolumeSetTo(3);
		Sound.SfxAndAmbianceVolumeSetTo(4);
		// 12 is above the 0 to 10 scale and clamps to 1. 0.47 is stored as 0.5, a whole step of
		// the scale, and an increment of 20 on music clamps to 1.
		Sound.GlobalVolumeSet(12);
		Assert.Equal(1f, AudioListener.volume);
		Sound.GlobalVolumeSetFloat(0.47f);
		Assert.Equal(0.5f, AudioListener.volume);
		Sound.MusicVolumeIncrement(20);
		Assert.Equal(1f, Sound.MusicVolumeFloat);
		Sound.MusicVolumeSetTo(3);
		// SaveToConfig puts the values into the config and pcConfig.Save writes the file. Global
		// shows 5 from the 0.5 above, and SfxAndAmbianceVolumeSetTo(4) gave both ambiance and SFX
		// a 4.
		Sound.SaveToConfig();
		pcConfig.Instance.Save();
		string text = File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.cfg"));
		Assert.Contains("[AUDIO]", text);
		foreach (string line in new[] { "GlobalVolume = 5", "MusicVolume = 3", "AmbianceVolume = 4", "SfxVolume = 4" }) Assert.Contains(line, text);

		GameObject owner = new GameObject("Owner");
		// The child is parented to the owner, fully 3D with maxDistance 50 and no playOnAwake, and
		// takes volume 0.4 from SFX 4 of 10.
		pcAudioSourceController child = pcSoundManager.CreateAudioSourceChild(owner, "Hum");
		Assert.Equal(owner.transform, child.transform.parent);
		Assert.Equal((1f, 50f, false), (child.myAudioSource.spatialBlend, child.myAudioSource.maxDistance, child.myAudioSource.playOnAwake));
		Assert.Equal(0.4f, child.myAudioSource.volume, 5);
	}

	[Fact]
	public void AudioSourceControllerScalesByUserVolumeAndFades()
	{
		pcAudioSourceController music = null, sfx = null;
		// Music runs at 5 of 10 and SFX at 10. The music source set to 0.8 therefore plays at 0.4,
		// and the SFX one, left at the default audio type, keeps its 0.5.
		Boot("[AUDIO]\nMusicVolume = 5\nSfxVolume = 10\n", null, () =>
		{
			AudioSource a = new GameObject("Music").AddComponent<AudioSource>();
			a.volume = 0.8f; a.clip = Clip("theme"); a.loop = true;
			music = a.gameObject.AddComponent<pcAudioSourceController>();
			music._AudioType = pcAudioSourceController.EAudioType.Music;
			AudioSource b = new GameObject("Sfx").AddComponent<AudioSource>();
			b.clip = Clip("buzz"); b.volume = 0.5f;
			sfx = b.gameObject.AddComponent<pcAudioSourceController>();
		});
		Assert.Equal(0.4f, music.myAudioSource.volume, 4);
		Assert.Equal(0.5f, sfx.myAudioSource.volume, 4);

		// FadeOut halves the volume by step 30 and reaches 0 by step 61, when IsFadingOut clears.
		// FadeIn climbs back to 0.4 over 61 steps.
		music.FadeOut();
		Stub.Step(30);
		Assert.Equal(0.2f, music.myAudioSource.volume, 2);
		Stub.Step(31);
		Assert.Equal(0f, music.myAudioSource.volume);
		Assert.False(music.IsFadingOut);
		music.FadeIn();
		Stub.Step(61);
		Assert.Equal(0.4f, music.myAudioSource.volume, 4);
		// The user volume is reapplied on the next frame: music at 10 of 10 gives the full 0.8.
		Sound.MusicVolumeSetTo(10);
		Stub.Step();
		Assert.Equal(0.8f, music.myAudioSource.volume, 4);

		// PlayAndFadeInFromZero starts playback at volume 0 and reaches the scaled 0.5 within 61
		// steps.
		sfx.PlayAndFadeInFromZero();
		Assert.True(sfx.IsPlay);
		Assert.Equal(0f, sfx.myAudioSource.volume);
		Stub.Step(61);
		Assert.Equal(0.5f, sfx.myAudioSource.volume, 4);
		// FadeOutAndDestroy keeps the object through 40 steps and has destroyed it by step 65; the
		// bool asserts use Unity's destroyed-object check.
		sfx.FadeOutAndDestroy();
		Stub.Step(40);
		Assert.True(sfx);
		Stub.Step(25);
		Assert.False(sfx);
	}

	[Fact]
	public void MusicPlayerFadesInAndCrossFadesClips()
	{
		pcMusicPlayer player = null;
		AudioClip a = Clip("A"), b = Clip("B");
		// With music at 5 of 10, the player starts on its own, in 2D and looping, and fades in to
		// 0.5 within 60 steps.
		Boot("[AUDIO]\nMusicVolume = 5\n", null, () => { player = new GameObject("Music").AddComponent<pcMusicPlayer>(); player._AudioClip = a; });
		AudioSource src = player.GetComponent<AudioSource>();
		Assert.True(player.IsPlaying);
		Assert.Equal((a, 0f, true), (src.clip, src.spatialBlend, src.loop));
		Stub.Step(60);
		Assert.Equal(0.5f, src.volume, 4);

		// A clip change first fades the old clip down (still clip A, quieter, at step 15), swaps
		// to B by step 35, then fades B back up to 0.5.
		player.FadeChangeClip(b);
		Stub.Step(15);
		Assert.Same(a, src.clip);
		Assert.True(src.volume < 0.5f);
		Stub.Step(20);
		Assert.Same(b, src.clip);
		Assert.True(player.IsPlaying);
		Stub.Step(40);
		Assert.Equal(0.5f, src.volume, 4);

		// Once FadeOutAndStop has finished, a clip change starts playing the new clip at once,
		// with no fade-out first.
		player.FadeOutAndStop();
		Stub.Step(40);
		Assert.False(player.IsPlaying);
		player.FadeChangeClip(a);
		Assert.True(player.IsPlaying);
		Assert.Same(a, src.clip);
	}

	[Fact]
	public void MusicPlayerIsSwitchedOffByConfig()
	{
		pcMusicPlayer player = null;
		// DisableMusic in the config deactivates the player's object, so it never plays.
		Boot("[AUDIO]\nDisableMusic = true\n", null, () => { player = new GameObject("Music").AddComponent<pcMusicPlayer>(); player._AudioClip = Clip("A"); });
		Assert.False(player.gameObject.activeSelf);
		Assert.False(player.IsPlaying);
	}

	[Fact]
	public void MusicZonesChangeTheMusicAsThePlayerWalksThrough()
	{
		pcMusicPlayer player = null; pcMusicPlayer_MusicZoneManager manager = null; Rigidbody hero = null;
		AudioClip main = Clip("Main"), cave = Clip("Cave");
		Boot(null, null, () =>
		{
			// A 0.25 second fade keeps each clip change well inside the 30 steps waited after each
			// move.
			player = new GameObject("Music").AddComponent<pcMusicPlayer>(); player._AudioClip = main; player._FadeTime = 0.25f;
			manager = new GameObject("Zones").AddComponent<pcMusicPlayer_MusicZoneManager>();
			GameObject zone = new GameObject("Cave");
			// The trigger box has the default unit size scaled by 4 around x 10, so it spans x 8
			// to 12. It encloses the point the hero is moved to, and the origin lies outside it.
			zone.transform.position = new Vector3(10, 0, 0); zone.transform.localScale = new Vector3(4, 4, 4);
			zone.AddComponent<BoxCollider>().isTrigger = true;
			zone.AddComponent<pcMusicPlayer_MusicZone>()._MusicClip = cave;
			// The hero is tagged Player and is kinematic with gravity off, so only the teleports
			// below move it into and out of the zone.
			hero = new GameObject("Player") { tag = "Player" }.AddComponent<Rigidbody>();
			hero.isKinematic = true; hero.useGravity = false;
			hero.gameObject.AddComponent<SphereCollider>();
		});
		AudioSource src = player.GetComponent<AudioSource>();
		Stub.Step(30);
		// Walking in switches to the cave clip; walking out restores the main clip under the
		// default exit behaviour.
		hero.transform.position = new Vector3(10, 0, 0);
		Stub.Step(30);
		Assert.Same(cave, src.clip);
		hero.transform.position = Vector3.zero;
		Stub.Step(30);
		Assert.Same(main, src.clip);

		// With Silence as the exit behaviour, leaving the zone stops the player.
		manager._ExitZoneBehavior = pcMusicPlayer_MusicZoneManager.EExitZoneBehavior.Silence;
		hero.transform.position = new Vector3(10, 0, 0); Stub.Step(30);
		hero.transform.position = Vector3.zero; Stub.Step(30);
		Assert.False(player.IsPlaying);
	}

	[Fact]
	public void SfxOnStartPlaysAfterItsDelayAtItsPosition()
	{
		AudioClip clip = Clip("Ding");
		Boot(null, null, () =>
		{
			CPlaySFXOnStart sfx = new GameObject("Bell").AddComponent<CPlaySFXOnStart>();
			sfx.transform.position = new Vector3(5, 0, 5);
			// A one-clip list, played in 3D after a 1 second delay.
			sfx._SFX = new CAudioClipList { _Clips = new[] { clip } }; sfx._Is3D = true; sfx._Delay = 1f;
		});
		// Nothing is playing after 50 steps. By step 62, exactly one channel plays the clip, at
		// the object's position.
		Stub.Step(50);
		Assert.DoesNotContain(Channels, c => c.isPlaying);
		Stub.Step(12);
		AudioSource played = Assert.Single(Channels, c => c.isPlaying);
		Assert.Equal((clip, new Vector3(5, 0, 5)), (played.clip, played.transform.position));
	}
}
