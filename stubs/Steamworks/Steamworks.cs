// Stand-in for Steamworks.NET and its SteamManager: no Steam client runs here, so Steam never initialises, never
// reports itself running, owns no game and no DLC; client calls that need it throw as the real ones do uninitialised.
using System;
using UnityEngine;

namespace Steamworks
{
	#region API
	public static class SteamAPI
	{
		public static bool IsSteamRunning() => false;
	}

	public static class SteamApps
	{
		public static bool BIsSubscribed() => false;
		public static bool BIsDlcInstalled(AppId_t inAppID) => false;
	}

	public static class SteamFriends
	{
		public static string GetPersonaName() => throw SteamClient.NotInitialized();
	}

	public static class SteamUserStats
	{
		public static bool SetAchievement(string inName) => throw SteamClient.NotInitialized();
		public static bool ClearAchievement(string inName) => throw SteamClient.NotInitialized();
		public static bool SetStat(string inName, int inData) => throw SteamClient.NotInitialized();
		public static bool StoreStats() => throw SteamClient.NotInitialized();
		public static bool ResetAllStats(bool inAchievementsToo) => throw SteamClient.NotInitialized();
	}

	public static class SteamScreenshots
	{
		public static void TriggerScreenshot() => throw SteamClient.NotInitialized();
	}

	static class SteamClient
	{
		internal static InvalidOperationException NotInitialized() => new InvalidOperationException("Steamworks is not initialized.");
	}
	#endregion

	#region Types
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint inValue) { m_AppId = inValue; }
		public override string ToString() => m_AppId.ToString();
	}

	public enum EResult { k_EResultNone = 0, k_EResultOK = 1, k_EResultFail = 2 }

	public struct ScreenshotReady_t
	{
		public EResult m_eResult;
	}

	/// <summary>A callback registration. It keeps its handler; without a Steam client nothing ever dispatches to it.</summary>
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T inParam);
		readonly DispatchDelegate _Func;
		Callback(DispatchDelegate inFunc) { _Func = inFunc; }
		public static Callback<T> Create(DispatchDelegate inFunc) => new Callback<T>(inFunc);
	}
	#endregion
}

/// <summary>The usual Steamworks.NET bootstrap component. SteamAPI never initialises here, so it never reports initialised.</summary>
public class SteamManager : MonoBehaviour
{
	public static bool Initialized => false;
}
