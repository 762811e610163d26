// The scenes of the build, built in code as their scene files would hold them. A scene without a builder loads empty.
using UnityEngine;

public static class Scenes
{
	public const string cBootScene = "pcBoot";

	public static void RegisterAll()
	{
		Stub.RegisterScene(cBootScene, BuildBoot);
	}

	/// <summary>
	/// The boot scene: the persistent engine object with the managers that live on it, and the boot object
	/// that moves on to the splash screens.
	/// </summary>
	public static void BuildBoot()
	{
		BuildEngineObject();
		GameObject boot = new GameObject("Boot");
		boot.AddComponent<pcBoot_Logic>();
	}

	public static GameObject BuildEngineObject()
	{
		GameObject engine = new GameObject("pcEngineObject");
		engine.AddComponent<pcEngineObject>();
		pcScenarioInfo_CU scenario = engine.AddComponent<pcScenarioInfo_CU>();
		scenario._ScenarioName = "CU";
		engine.AddComponent<pcConfig>();
		engine.AddComponent<pcScreenFader>();
		return engine;
	}
}
