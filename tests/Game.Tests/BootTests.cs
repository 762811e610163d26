/*
 * Boots a scene holding only the boot component, kept across loads, and checks it stays put for
 * three frames, then loads the splash scene exactly once and disables itself.
 */
using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
	[Fact]
	public void BootLoadsNextSceneOnceAfterDelayAndDisablesItself()
	{
		pcBoot_Logic boot = null;
		int loads = 0;
		Begin("pcBoot", () =>
		{
			boot = new GameObject("Boot").AddComponent<pcBoot_Logic>();
			Object.DontDestroyOnLoad(boot.gameObject);
		});
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += (s, m) => loads++;

		Stub.Step(3);
		Assert.Equal("pcBoot", ActiveScene);

		Stub.Step(30);
		Assert.Equal("pcSplashScreens", ActiveScene);
		Assert.Equal(1, loads);
		Assert.False(boot.enabled);
	}
}
