// Stand-in for UnityEngine.SceneManagement: scenes built by the host's registered builders, loaded at the end of a frame.
using System;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Only Single exists here, so each load replaces the loaded scenes; Unity also offers
	/// Additive.
	/// </summary>
	public enum LoadSceneMode { Single }

	public struct Scene : IEquatable<Scene>
	{
		internal int _Handle;
		internal string _Name;
		internal int _BuildIndex;
		internal static readonly Scene DontDestroyOnLoadScene = new Scene { _Handle = -1, _Name = "DontDestroyOnLoad", _BuildIndex = -1 };

		public string name => _Name;
		internal int buildIndex => _BuildIndex;
		internal bool IsDontDestroyOnLoad => _Handle == -1;
		public bool Equals(Scene o) => _Handle == o._Handle;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => _Handle;
		public static bool operator ==(Scene a, Scene b) => a._Handle == b._Handle;
		public static bool operator !=(Scene a, Scene b) => a._Handle != b._Handle;
	}

	public static class SceneManager
	{
		static int sNextHandle = 1;
		static Scene sActive;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => sActive;

		public static void LoadScene(string inName) => StubEngine.QueueLoad(inName, false);
		public static AsyncOperation LoadSceneAsync(string inName) => StubEngine.QueueLoad(inName, true);

		/// <summary>A new scene that replaces the active one.</summary>
		internal static Scene Loaded(string inName, int inBuildIndex)
		{
			sActive = new Scene { _Handle = sNextHandle++, _Name = inName, _BuildIndex = inBuildIndex };
			return sActive;
		}
		internal static void RaiseLoaded(Scene inScene) { Time.LevelLoaded(); sceneLoaded?.Invoke(inScene, LoadSceneMode.Single); }
		internal static void ResetState() { sActive = default; sceneLoaded = null; }
	}
}
