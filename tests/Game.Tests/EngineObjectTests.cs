/*
 * These tests drive the engine object's scene changes, in which a fade leads to the pcSceneLoader
 * scene, along with its key-sequence level skip and its platform and Steam checks. They also cover
 * the case-insensitive string map and the static object pool. Each scene test builds pcBoot
 * through Begin and then advances frames with Stub.Step, asserting on state between frames.
 */
using System.Collections.Generic;
using K;
using PC;
using UnityEngine;
using Xunit;

public class EngineObjectTests : EngineTest
{
	[Fact]
	public void FadeOutAndChangeSceneFadesThenLoadsThroughTheLoaderOnce()
	{
		Begin("pcBoot", () => Scenes.BuildEngineObject());
		Stub.Step();

		// The second call arrives while the first fade is running. The test expects a single fade
		// that ends in the loader scene.
		pcEngineObject.FadeOutAndChangeScene("pcDiner");
		pcEngineObject.FadeOutAndChangeScene("pcAirport");
		Assert.True(pcScreenFader.Instance.IsFadingOutToNextScene);
		Stub.Step(10);
		// Ten frames in, the fade is still running and the boot scene stays active.
		Assert.Equal("pcBoot", ActiveScene);

		Stub.Step(30);
		Assert.Equal("pcSceneLoader", ActiveScene);
		Assert.False(pcScreenFader.Instance.IsFadingOutToNextScene);
		// The engine object survives the change into pcSceneLoader, and the fading flag is cleared
		// once the scene has changed.
		Assert.True(pcEngineObject.Instance);
	}

	[Fact]
	public void FadeOutAndChangeSceneWithoutFaderSkipsLoaderWhenAsked()
	{
		// Only a pcConfig exists here, so there is no fader. The true argument skips the loader,
		// and pcDiner becomes active after one frame.
		Begin("pcBoot", () => new GameObject("Config").AddComponent<pcConfig>());
		pcEngineObject.FadeOutAndChangeScene("pcDiner", true);
		Stub.Step();
		Assert.Equal("pcDiner", ActiveScene);
	}

	[Fact]
	public void SkipCodePulsesForExactlyOneFrame()
	{
		Begin("pcBoot", () => Scenes.BuildEngineObject());
		pcEngineObject engine = pcEngineObject.Instance;
		// Press holds a key for one frame and then releases it for one frame, recording each frame
		// in which the skip flag reads true.
		engine._LevelSkipCodeSequence = new[] { KeyCode.A, KeyCode.B, KeyCode.A };
		List<int> pulses = new List<int>();
		void Press(KeyCode inKey)
		{
			Input.SetKey(inKey, true); Stub.Step();
			if (engine.IsLevelSkipCodeSquenceActivated) pulses.Add(Time.frameCount);
			Input.SetKey(inKey, false); Stub.Step();
			if (engine.IsLevelSkipCodeSquenceActivated) pulses.Add(Time.frameCount);
		}

		Press(KeyCode.A); Press(KeyCode.A); Press(KeyCode.B);
		Assert.Empty(pulses);
		// After A, A, B, the final A completes A-B-A; the first, stray A does not block the match.
		// The flag is true on exactly one recorded frame.
		Press(KeyCode.A);
		Assert.Single(pulses);
		Stub.Step();
		Assert.False(engine.IsLevelSkipCodeSquenceActivated);
	}

	[Fact]
	public void GameCountsAsPiratedUnderTheSteamStandIn()
	{
		Begin("pcBoot", () => Scenes.BuildEngineObject());
		Assert.Equal(pcEngineObject.EPlatform.PC_Linux, pcEngineObject.GetPlatform());
		Assert.False(pcEngineObject.Instance.IsSteamAndRunning());
		// The platform reports PC_Linux and Steam is not running, and under that setup IsPirated
		// returns true.
		Assert.True(pcEngineObject.IsPirated());
	}

	[Fact]
	public void StrStrMapIgnoresCaseAndKeepsOneEntryPerKey()
	{
		CIStrStrMap map = new CIStrStrMap();
		map.Add("game.ShowHUD", "false");
		Assert.True(map.ContainsKey("GAME.showhud"));
		// Assigning through a key in another case overwrites the existing entry rather than adding
		// one, so the count stays 1.
		map["GAME.SHOWHUD"] = "true";
		Assert.Equal(1, map.Count);
		Assert.Equal("true", map["game.showhud"]);
		Assert.Null(map.FindFirstDuplicateKey());
		// Add, unlike the indexer, throws for a key that differs only in case.
		Assert.Throws<System.ArgumentException>(() => map.Add("Game.ShowHud", "x"));
	}

	[Fact]
	public void PoolHandsOutTheOldestCloneAgainWhenFull()
	{
		GameObject prefab = Stub.Prefab("Blob");
		// A 100-second delay keeps clones from destroying themselves while the test runs.
		prefab.AddComponent<pcDestroySelfAfterDelay>()._Delay = 100f;
		GameObject host = null;
		CGameObjectStaticPool pool = null;
		Begin("pcLevel", () => host = new GameObject("Host"));
		pool = CGameObjectStaticPool.AddPoolToGameObject(host, prefab, 2, true, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned);

		GameObject first = pool.SpawnInactive();
		first.SetActive(true);
		GameObject second = pool.SpawnInactive();
		second.SetActive(true);
		Assert.NotSame(first, second);
		Assert.True(first.activeSelf);
		Assert.True(first.GetComponent<pcDestroySelfAfterDelay>().IsPooled);

		GameObject third = pool.SpawnInactive();
		// With both of the two slots active and ReUseSpawned set, the pool hands back the oldest
		// clone, first, deactivated.
		Assert.Same(first, third);
		Assert.False(third.activeSelf);

		pool.ReturnToPoolAndDeactivate(second);
		// A returned clone is the next one handed out.
		Assert.Same(second, pool.SpawnInactive());
	}
}
