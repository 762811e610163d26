// The start of the game on the Unity stand-in: it does what the player does with the scene files and the frame loop.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] inArgs)
	{
		int frames = inArgs.Length > 0 && int.TryParse(inArgs[0], out int f) ? f : 600;
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		Scenes.RegisterAll();
		Stub.Begin(Scenes.cBootScene);
		int frame = 0;
		while (frame < frames && !Stub.QuitRequested)
		{
			Stub.Step();
			frame++;
		}
		Debug.Log($"[Host] Stopped after {frame} frames{(Stub.QuitRequested ? " (Application.Quit)" : "")}, in scene '{UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}'.");
		return 0;
	}
}
