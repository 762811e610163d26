// Stand-in for UnityEngine (core module): Time, Debug, Application, Input, Screen, Cursor, QualitySettings, attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float sTime, sUnscaledTime, sDeltaTime, sUnscaledDeltaTime, sFixedTime, sLevelLoadTime;
		static bool sInFixed;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float time => sInFixed ? sFixedTime : sTime;
		public static float deltaTime => sInFixed ? fixedDeltaTime * timeScale : sDeltaTime;
		public static float unscaledTime => sUnscaledTime;
		public static float unscaledDeltaTime => sUnscaledDeltaTime;
		internal static float fixedTime => sFixedTime;
		/// <summary>
		/// Only the sum of the stepped frame times, so it stands still within a frame; Unity's
		/// value is measured real time since startup.
		/// </summary>
		public static float realtimeSinceStartup => sUnscaledTime;
		public static float timeSinceLevelLoad => sTime - sLevelLoadTime;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float inStep)
		{
			frameCount++;
			sUnscaledDeltaTime = inStep;
			sUnscaledTime += inStep;
			sDeltaTime = Math.Min(inStep, maximumDeltaTime) * timeScale;
			sTime += sDeltaTime;
		}
		internal static void BeginFixed() { sFixedTime += fixedDeltaTime; sInFixed = true; }
		internal static void EndFixed() { sInFixed = false; }
		internal static void LevelLoaded() { sLevelLoadTime = sTime; }
		internal static void ResetState()
		{
			sTime = sUnscaledTime = sDeltaTime = sUnscaledDeltaTime = sFixedTime = sLevelLoadTime = 0;
			sInFixed = false; timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild => Application.sIsDevelopmentBuild;
		public static void Log(object inMessage) => Write(LogType.Log, inMessage);
		/// <summary>
		/// This and the other context overloads ignore the context, which Unity uses to point at
		/// that object in the editor.
		/// </summary>
		public static void Log(object inMessage, Object inContext) => Write(LogType.Log, inMessage);
		public static void LogWarning(object inMessage) => Write(LogType.Warning, inMessage);
		public static void LogWarning(object inMessage, Object inContext) => Write(LogType.Warning, inMessage);
		public static void LogError(object inMessage) => Write(LogType.Error, inMessage);
		public static void LogError(object inMessage, Object inContext) => Write(LogType.Error, inMessage);
		internal static void LogException(Exception inException) => Write(LogType.Exception, inException);
		// Lines and rays are drawn only in the editor's scene view; there is no renderer here.
		public static void DrawLine(Vector3 inStart, Vector3 inEnd) { }
		public static void DrawLine(Vector3 inStart, Vector3 inEnd, Color inColor, float inDuration = 0f, bool inDepthTest = true) { }

		static void Write(LogType inType, object inMessage)
		{
			string text = inMessage?.ToString() ?? "Null";
			if (inType == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine((inType == LogType.Warning ? "Warning: " : inType == LogType.Exception ? "Exception: " : "Error: ") + text);
			// Handlers get an empty stack trace except for exceptions, which get the exception's
			// ToString text; Unity can pass a captured stack trace for any message.
			Application.RaiseLog(text, inType == LogType.Exception ? inMessage.ToString() : "", inType);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
		WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
		German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown,
	}

	public static class Application
	{
		internal static bool sIsDevelopmentBuild;
		static string sPersistentDataPath;
		public delegate void LogCallback(string inCondition, string inStackTrace, LogType inType);
		public static event LogCallback logMessageReceived;
		public static event Action onBeforeRender;
		public static event Action quitting;
		internal static void RaiseLog(string inText, string inStack, LogType inType) => logMessageReceived?.Invoke(inText, inStack, inType);

		/// <summary>The host chooses the folder; by default a folder under the system's temporary path.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (sPersistentDataPath == null) sPersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-stub", productName);
				Directory.CreateDirectory(sPersistentDataPath);
				return sPersistentDataPath;
			}
			set => sPersistentDataPath = value;
		}
		public static string dataPath { get; set; } = AppContext.BaseDirectory;
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string version { get; set; } = "1.0";
		/// <summary>
		/// A fixed text, where Unity gives the engine's version.
		/// </summary>
		public static string unityVersion => "stub";
		internal static string productName { get; set; } = "Game";
		/// <summary>
		/// Always true, where Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		/// <summary>
		/// Only kept: frames step by 1/Stub.FrameRate whatever this holds, while Unity paces frames
		/// by it.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>A development build runs with the debug tools; the host sets this.</summary>
		public static bool isDevelopmentBuild { get => sIsDevelopmentBuild; set => sIsDevelopmentBuild = value; }
		/// <summary>
		/// Raises quitting at once and sets a flag for the host; frames can still be stepped
		/// afterwards, where a Unity player shuts down.
		/// </summary>
		public static void Quit() { quitting?.Invoke(); StubEngine.sQuitRequested = true; }
		internal static void ResetState()
		{
			platform = RuntimePlatform.LinuxPlayer; targetFrameRate = -1; version = "1.0"; Stub.FrameRate = 60;
			dataPath = AppContext.BaseDirectory; streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); ScalableBufferManager.ResizeBuffers(1f, 1f); systemLanguage = SystemLanguage.English; sIsDevelopmentBuild = false;
			logMessageReceived = null; onBeforeRender = null; quitting = null;
			Screen.SetResolution(1920, 1080, true);
			QualitySettings.SetQualityLevel(QualitySettings.count - 1);
			Cursor.lockState = CursorLockMode.None;
		}
		public static void Quit(int inExitCode) => Quit();
		/// <summary>
		/// Only writes a log line; Unity opens the address.
		/// </summary>
		public static void OpenURL(string inURL) => Debug.Log("[Application] OpenURL " + inURL);
		internal static void BeforeRender() => onBeforeRender?.Invoke();
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	/// <summary>The old input manager. The host sets key, button and axis state; Down and Up last one frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> sDownFrame = new Dictionary<KeyCode, int>();
		static readonly Dictionary<KeyCode, int> sUpFrame = new Dictionary<KeyCode, int>();
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }

		/// <summary>Presses or releases a key; the change is seen in the next frame.</summary>
		public static void SetKey(KeyCode inKey, bool inDown)
		{
			if (inDown && sHeld.Add(inKey)) sDownFrame[inKey] = Time.frameCount + 1;
			if (!inDown && sHeld.Remove(inKey)) sUpFrame[inKey] = Time.frameCount + 1;
		}
		public static void SetAxis(string inAxis, float inValue) => sAxes[inAxis] = inValue;
		internal static void ResetState() { sHeld.Clear(); sDownFrame.Clear(); sUpFrame.Clear(); sAxes.Clear(); mousePosition = Vector3.zero; }

		public static bool GetKeyDown(KeyCode inKey) => sDownFrame.TryGetValue(inKey, out int f) && f == Time.frameCount;
		public static bool GetKeyUp(KeyCode inKey) => sUpFrame.TryGetValue(inKey, out int f) && f == Time.frameCount;
		public static bool GetMouseButtonDown(int inButton) => GetKeyDown(KeyCode.Mouse0 + inButton);
		public static bool GetMouseButtonUp(int inButton) => GetKeyUp(KeyCode.Mouse0 + inButton);
		/// <summary>
		/// The host's value with no smoothing, and 0 for an unset axis, where Unity throws for an
		/// axis not in the input manager.
		/// </summary>
		public static float GetAxis(string inAxis) => sAxes.TryGetValue(inAxis, out float v) ? v : 0f;
		public static bool anyKey => sHeld.Count > 0;
		public static bool anyKeyDown { get { foreach (KeyValuePair<KeyCode, int> kv in sDownFrame) if (kv.Value == Time.frameCount) return true; return false; } }
	}

	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	public struct Resolution
	{
		public int width, height;
		public int refreshRate;
		public RefreshRate refreshRateRatio => new RefreshRate { numerator = (uint)refreshRate, denominator = 1 };
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public struct RefreshRate
	{
		public uint numerator, denominator;
		internal double value => denominator == 0 ? 0 : (double)numerator / denominator;
		public override string ToString() => value.ToString("0.##");
	}

	/// <summary>A plain window: the host's fixed list of resolutions, the chosen one kept as state.</summary>
	public static class Screen
	{
		static Resolution sCurrent = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static Resolution[] resolutions { get; set; } =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 },
		};
		public static Resolution currentResolution => sCurrent;
		public static int width => sCurrent.width;
		public static int height => sCurrent.height;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int inWidth, int inHeight, bool inFullscreen)
		{
			// Width and height change at once, where Unity applies a new resolution after the
			// current frame.
			sCurrent = new Resolution { width = inWidth, height = inHeight, refreshRate = sCurrent.refreshRate };
			fullScreen = inFullscreen;
		}
	}

	public static class QualitySettings
	{
		static int sLevel = 2;
		internal static string[] names { get; set; } = { "Low", "Medium", "High" };
		public static int count => names.Length;
		public static int GetQualityLevel() => sLevel;
		public static void SetQualityLevel(int inIndex) => SetQualityLevel(inIndex, true);
		/// <summary>
		/// The second argument is ignored; in Unity it decides whether expensive changes apply now.
		/// </summary>
		public static void SetQualityLevel(int inIndex, bool inApplyExpensiveChanges) => sLevel = Mathf.Clamp(inIndex, 0, count - 1);
	}

	#region Inspector and serialization attributes
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string inHeader) { header = inHeader; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string inTooltip) { tooltip = inTooltip; } }
	public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float inHeight) { } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float inMin, float inMax) { min = inMin; max = inMax; } }
	public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float inMin) { } }
	public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int inLines) { } }
	public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int inMin, int inMax) { } }
	public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool inShowAlpha) { } public ColorUsageAttribute(bool inShowAlpha, bool inHdr) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string inName) { } public ContextMenu(string inName, bool inValidate) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string inMenu) { } }
	#endregion
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string inOldName) { oldName = inOldName; } public string oldName { get; } }
}
