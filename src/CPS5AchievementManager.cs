using System;
using System.Collections.Generic;
using UnityEngine;

public class CPS5AchievementManager: MonoBehaviour
{
    void OnDestroy()
    {

    }

    /// <summary>
    /// Static, so these counts are shared by every instance and outlive scene changes.
    /// </summary>
    static int numTrophiesReturned = 0;
    static int numTrophiesFinished = 0;
    bool isInitialized = false;

    /// <summary>
    /// Only sets the flag; calling it again changes nothing.
    /// </summary>
    public void Init()
    {
        isInitialized = true;
    }

    // for when we have a callback for a trophy unlocking - it's at creation time so we won't need to worry about this atm.
    void PSN_OnUnlockNotification(int trophyId)
    {
    }

    // To unlock the _RAW_ trophies ( non-platinum / non-rank up )
    public void UnlockTrophy(int id,int userID, Action OnComplete = null)
    {
    }

    public void UnlockProgressTrophy(int trophyID, int userID, long value)
    {
    }

    public void GetAllTrophyState(int userID, List<pcAchivementDefinitionObject> achievementChecks)
    {
    }

    // To help or emulators to have trophy data
    public void GetTrophyInfo(int trophyID, int userID, Action OnComplete = null)
    {
    }
}
