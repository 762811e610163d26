// The scenes of the build, built in code as their scene files would hold them. A scene without a builder loads empty.
using UnityEngine;

public static class Scenes
{
	public const string cBootScene = "pcBoot";

	public static void RegisterAll()
	{
		Stub.RegisterScene(cBootScene, BuildBoot);
	}

	/// <summary>The boot scene: the boot object that moves on to the splash screens.</summary>
	static void BuildBoot()
	{
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<pcBoot_Logic>();
	}
}
