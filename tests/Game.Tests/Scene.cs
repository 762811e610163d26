// Shared test setup: the engine stand-in is static, so tests run one at a time, each on a fresh engine.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	/// <summary>The errors, exceptions and failed asserts the game logged during the test.</summary>
	protected readonly List<string> Errors = new List<string>();

	protected EngineTest()
	{
		Stub.Reset();
		pcEngineObject.sIsSandboxMode = false;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Application.logMessageReceived += (t, s, l) => { if (l != LogType.Log && l != LogType.Warning) Errors.Add(t); };
	}

	public virtual void Dispose() => Stub.Reset();

	/// <summary>Loads an empty scene named inName, or one built by inBuild, as the player loads a scene file.</summary>
	protected static void Begin(string inName, Action inBuild = null)
	{
		Stub.RegisterScene(inName, inBuild ?? (() => { }));
		Stub.Begin(inName);
	}

	protected static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
