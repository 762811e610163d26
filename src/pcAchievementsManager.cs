/*
 * Records achievement unlocks and stat values in static in-memory collections keyed by each
 * definition's ID. Each change is then forwarded to Steam when IsSteam holds, or else to the
 * PlayStation SDK when that is initialized. IsUnlocked reads only the local set, so it reflects
 * the calls made in this run, not the state the platform has stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Dispatches achievements and stats to the platform: Steam on PC (by _SteamID) while Steam runs, the
/// PlayStation SDK on PlayStation. It keeps each achievement's unlocked state and stat itself; IsUnlocked answers
/// from what it holds.
/// </summary>
public static class pcAchievementsManager
{
	/// <summary>
	/// Being a HashSet makes a repeated unlock of the same ID harmless.
	/// </summary>
	private static readonly HashSet<string> sUnlocked = new HashSet<string>();
	private static readonly Dictionary<string, int> sStats = new Dictionary<string, int>();

	public static void UnlockAchievement(pcAchivementDefinitionObject inAchievement)
	{
		if (inAchievement == null)
			return;

		Debug.Log("pcAchievementsManager: Unlocking " + inAchievement.ID);
		sUnlocked.Add(inAchievement.ID);

		if (IsSteam())
		{
			// SetAchievement changes only Steam's local copy; StoreStats is what sends it on to
			// the server.
			SteamUserStats.SetAchievement(inAchievement._SteamID);
			SteamUserStats.StoreStats();
		}
		else if (CPlaystationSDK.Initialized)
		{
			CPlaystationSDK.Get().UnlockAchievement(inAchievement);
		}
	}

	public static void ClearAchievement(pcAchivementDefinitionObject inAchievement)
	{
		if (inAchievement == null)
			return;

		Debug.Log("pcAchievementsManager: Clearing " + inAchievement.ID);
		sUnlocked.Remove(inAchievement.ID);

		// Clearing reaches Steam only; on other platforms just the local set changes.
		if (IsSteam())
		{
			SteamUserStats.ClearAchievement(inAchievement._SteamID);
			SteamUserStats.StoreStats();
		}
	}

	public static void ClearAllAchievements()
	{
		Debug.Log("pcAchievementsManager: Clearing all achievements and stats");
		sUnlocked.Clear();
		sStats.Clear();

		// The true argument resets achievements as well as stats.
		if (IsSteam())
			SteamUserStats.ResetAllStats(true);
	}

	public static void SetStat(pcAchivementDefinitionObject inAchievement, int inValue)
	{
		if (inAchievement == null)
			return;

		Debug.Log("pcAchievementsManager: Setting stat " + inAchievement.ID + " to " + inValue);
		// The indexer overwrites any earlier value stored for this ID.
		sStats[inAchievement.ID] = inValue;

		if (IsSteam())
		{
			SteamUserStats.SetStat(inAchievement._SteamID, inValue);
			SteamUserStats.StoreStats();
		}
		else if (CPlaystationSDK.Initialized)
		{
			CPlaystationSDK.Get().SetStat(inAchievement, inValue);
		}
	}

	public static bool IsUnlocked(pcAchivementDefinitionObject inAchievement)
	{
		return inAchievement != null && sUnlocked.Contains(inAchievement.ID);
	}

	private static bool IsSteam()
	{
		// Needs a PC platform, a live engine object, and Steam both initialized and running;
		// otherwise Steam is skipped.
		return pcEngineObject.IsPlatformPC() && pcEngineObject.Instance && pcEngineObject.Instance.IsSteamAndRunning();
	}
}
