/*
 * Asset holding one achievement's identifier for each platform, with helpers that pass this asset
 * to pcAchievementsManager.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "pcAchievement_", menuName = "PC/Achievement Definition", order = 1)]
public class pcAchivementDefinitionObject : ScriptableObject
{
    public string _SteamID = "";

    public string _XboxID = "";

    public int _PlayStationID = -1;

    /// <summary>
    /// Only the Steam identifier is exposed as ID; the Xbox and PlayStation fields are not read in
    /// this class.
    /// </summary>
    public string ID => _SteamID;

    public void Unlock()
    {
        pcAchievementsManager.UnlockAchievement(this);
    }

    public void ClearUnlocked()
    {
        pcAchievementsManager.ClearAchievement(this);
    }

    public bool IsUnlocked()
    {
        return pcAchievementsManager.IsUnlocked(this);
    }
}
