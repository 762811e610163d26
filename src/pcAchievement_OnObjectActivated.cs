/*
 * When the object starts, it logs and then applies one inspector-chosen action through
 * pcAchievementsManager: unlock or clear _Achievement, clear every achievement, or set
 * _Achievement's stat to _StatValue.
 */
using UnityEngine;

public class pcAchievement_OnObjectActivated : MonoBehaviour
{
    public enum EActionType
    {
        Unlock, 
        Clear, 
        ClearAll, 
        SetStatValue
    }

    public pcAchivementDefinitionObject _Achievement;

    /// <summary>
    /// Read only by the SetStatValue action.
    /// </summary>
    public int _StatValue;

    public EActionType _Action;

    private void Start()
    {
        // _Achievement.ID is read for this log line before the action is chosen, so it is read
        // even for ClearAll.
        Debug.Log("pcAchievement_OnObjectActivated: " + _Achievement.ID + " = " + _Action.ToString() + " [" + _StatValue + "]");
        if (_Action == EActionType.Unlock)
        {
            pcAchievementsManager.UnlockAchievement(_Achievement);
        }
        else if (_Action == EActionType.Clear)
        {
            pcAchievementsManager.ClearAchievement(_Achievement);
        }
        else if (_Action == EActionType.ClearAll)
        {
            pcAchievementsManager.ClearAllAchievements();
        }
        else if (_Action == EActionType.SetStatValue)
        {
            pcAchievementsManager.SetStat(_Achievement, _StatValue);
        }
    }
}
