/*
 * Checks two achievements against the current game state and unlocks each one once its condition
 * holds. Start schedules a combined check one second after the scene starts. The two check methods
 * are public so other code can re-run them; pcAppScene_Tool_Box calls the tools check after each
 * purchase. Each check does nothing if its achievement is already unlocked.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;

public class pcAppScene_Achievements : MonoBehaviour
{
    public pcAchivementDefinitionObject _AchievementBeatLevelsFully;
    public pcAchivementDefinitionObject _AchievementUnlockAllDecors;
    public pcAchivementDefinitionObject _AchievementMaxOutAllTools;

    public pcAppScene_Map _MapPanel;

    public List<pcPlayer_Tool_Base> _Tools =
        new List<pcPlayer_Tool_Base>();
    
    // Start is called before the first frame update
    private void Start()
    {
        // Invoke looks the method up by its string name at run time, so renaming
        // CheckAllAchievements would silently stop this check with no compile error.
        Invoke("CheckAllAchievements", 1f);
    }

    private void CheckAllAchievements()
    {
        Debug.Log("AppScene Checking for All Achievements...");

        CheckUnlockAllDecorsAchievement();
        CheckMaxOutallToolsAchievement();
    }

    [UsedImplicitly]
    public void CheckUnlockAllDecorsAchievement()
    {
        Debug.Log("AppScene Checking for Unlock All Decors Achievement...");

        if (_AchievementUnlockAllDecors.IsUnlocked() == false)
        {
            // If the scene has no pcDecorManager, the decor check ends here without unlocking
            // anything.
            pcDecorManager decorManager = FindObjectOfType<pcDecorManager>();
            if (decorManager)
            {
                Debug.Log(
                    "> Got Unloked: " + decorManager.GetUnlockedHatCount() +
                    " /" + decorManager.GetTotalHatsCount() + " hats, " +
                    decorManager.GetUnlockedSkinsCount() + "/" +
                    decorManager.GetTotalSkinsCount() + " skins");

                if (decorManager.AreAllDecorsUnlocked())
                {
                    _AchievementUnlockAllDecors.Unlock();
                }
            }
        }
    }

    [UsedImplicitly]
    public void CheckMaxOutallToolsAchievement()
    {
        Debug.Log("AppScene Checking for Max Out All Tools Achievement...");

        if (_AchievementMaxOutAllTools.IsUnlocked() == false)
        {
            // The flag starts true, so an empty _Tools list unlocks the achievement. The loop
            // stops at the first tool that is not maxed out.
            bool unlocked = true;

            for (int i = 0; i < _Tools.Count; i++)
            {
                Debug.Log("> Achievement: Checking tool " +
                          _Tools[i].gameObject.name);

                if (!_Tools[i].AreAllStatsMaxedOut())
                {
                    Debug.Log(">>> NOT maxed out!");

                    unlocked = false;
                    break;
                }
            }

            if (unlocked)
            {
                _AchievementMaxOutAllTools.Unlock();
            }
        }
    }
}
