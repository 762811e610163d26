// Stand-in for UnityEngine.SceneManagement: scenes built by the host's registered builders, loaded at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal int _Handle;
		internal string _Name;
		internal int _BuildIndex;
		internal static readonly Scene DontDestroyOnLoadScene = new Scene { _Handle = -1, _Name = "DontDestroyOnLoad", _BuildIndex = -1 };

		public string name => _Name;
		internal int buildIndex => _BuildIndex;
		internal bool IsDontDestroyOnLoad => _Handle == -1;
		internal GameObject[] GetRootGameObjects()
		{
			Scene self = this;
			return StubEngine.LiveGameObjects().Where(g => g.transform.parent == null && g.scene == self).ToArray();
		}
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
		internal static readonly List<Scene> LoadedScenes = new List<Scene>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() => sActive;

		public static void LoadScene(string inName) => LoadScene(inName, LoadSceneMode.Single);
		public static void LoadScene(string inName, LoadSceneMode inMode) => StubEngine.QueueLoad(inName, inMode, false);
		public static void LoadScene(int inIndex) => LoadScene(NameAt(inIndex));
		public static void LoadScene(int inIndex, LoadSceneMode inMode) => LoadScene(NameAt(inIndex), inMode);
		public static AsyncOperation LoadSceneAsync(string inName) => LoadSceneAsync(inName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string inName, LoadSceneMode inMode) => StubEngine.QueueLoad(inName, inMode, true);
		public static AsyncOperation LoadSceneAsync(int inIndex) => LoadSceneAsync(NameAt(inIndex));

		static string NameAt(int inIndex) => StubEngine.SceneNameAt(inIndex) ?? throw new ArgumentException($"Scene with build index {inIndex} couldn't be loaded: it is not in the build.");

		internal static Scene Loaded(string inName, int inBuildIndex)
		{
			Scene s = new Scene { _Handle = sNextHandle++, _Name = inName, _BuildIndex = inBuildIndex };
			LoadedScenes.Add(s);
			return s;
		}
		internal static void Unloaded(Scene inScene) { LoadedScenes.Remove(inScene); sceneUnloaded?.Invoke(inScene); }
		internal static void SetActive(Scene inScene)
		{
			Scene old = sActive;
			sActive = inScene;
			if (old != inScene) activeSceneChanged?.Invoke(old, inScene);
		}
		internal static void RaiseLoaded(Scene inScene, LoadSceneMode inMode) { Time.LevelLoaded(); sceneLoaded?.Invoke(inScene, inMode); }
		internal static void ResetState() { LoadedScenes.Clear(); sActive = default; sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
	}
}
