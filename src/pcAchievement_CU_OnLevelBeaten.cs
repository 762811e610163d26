/*
 * Reacts to the level-ending event by applying one configured achievement action, but only when
 * the pcLevelLogic_CU instance exists and reports the level as beaten. The action is one of:
 * unlock, clear, clear all, or set a stat value.
 */
using UnityEngine;

/// <summary>
/// Achievement/Stat triggered by Level Beaten Event
/// </summary>
public class pcAchievement_CU_OnLevelBeaten : MonoBehaviour, ILevelEndingEvent	
{
    public enum EActionType
    {
        Unlock,
        Clear,
        ClearAll,
        SetStatValue,
    }

    public pcAchivementDefinitionObject _Achievement;
    /// <summary>
    /// This value is read only by the SetStatValue action, though it is printed in the log for
    /// every action.
    /// </summary>
    public int				      _StatValue =0;
    public EActionType		      _Action = EActionType.Unlock;

	void Start()
	{
        pcEventSystem.Register<ILevelEndingEvent>(this);
	}
    
	void OnDestroy()
	{
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
	}

    public void OnLevelEnding()
    {
        // A lost level or a missing level logic does nothing, so every action here is tied to
        // winning.
        if (pcLevelLogic_CU.InstanceCU == null) return;
        if (pcLevelLogic_CU.InstanceCU.IsLevelBeaten == false) return;

        // The log reads _Achievement.ID, so _Achievement must be assigned even for ClearAll, which
        // otherwise does not use it.
        Debug.Log("pcAchivement_CU_OnLevelBeaten: "+_Achievement.ID+" = "+_Action+" ["+_StatValue+"]");

        switch (_Action)
        {
            case EActionType.Unlock:
                pcAchievementsManager.UnlockAchievement(_Achievement);
                break;
            case EActionType.Clear:
		        pcAchievementsManager.ClearAchievement(_Achievement);
                break;
            case EActionType.ClearAll:
                pcAchievementsManager.ClearAllAchievements();
                break;

            case EActionType.SetStatValue:
                // Writes _StatValue to the stat tied to _Achievement. For example, _StatValue 3
                // sets that stat to 3 each time a level is beaten.
                pcAchievementsManager.SetStat(_Achievement, _StatValue);
                break;
        }
    }
}
