/*
 * Polls every frame for conditions that end the level and asks pcLevelLogic_CU to end it. Polling
 * pauses while the level is already ending or while any button is held on the default Rewired
 * player. There are two independent triggers: every available cleaning system reports fully
 * cleaned, or the chosen quest finishes successfully.
 */
using UnityEngine;

public class pcLevelEndConditionsChecker : MonoBehaviour
{
	[Header("Trash Collected")]
	public bool _OnAllSystemsCleanedFully = true;

    [Header("Quest Completed")]
    public bool _OnQuestCompleted = false;
    public pcQuest _Quest;

    pcLevelLogic_CU _LevelLogic;
    
    void Start()
	{
		_LevelLogic = FindObjectOfType<pcLevelLogic_CU>();
        
    }

    void Update()
    {
        // Methods
        bool IsEverythingCleanedUp()
        {
            var b = 0;

            b = b | ((pcGrimeSystem.Instance && pcGrimeSystem.Instance.AvailabelThisLevel && !pcGrimeSystem.Instance.IsCleanedFully) ? 1 : 0);
            b = b | ((PC.CleaningUp.pcTrashSystem.Instance && PC.CleaningUp.pcTrashSystem.Instance.AvailabelThisLevel && !PC.CleaningUp.pcTrashSystem.Instance.IsCleanedFully) ? 1 : 0);
            b = b | ((pcSprayerSystem.Instance && pcSprayerSystem.Instance.AvailabelThisLevel && !pcSprayerSystem.Instance.IsCleanedFully) ? 1 : 0);
            b = b | ((pcMopSystem.Instance && pcMopSystem.Instance.AvailabelThisLevel && !pcMopSystem.Instance.IsCleanedFully) ? 1 : 0);
            b = b | ((pcAirFreshenerSystem.Instance && pcAirFreshenerSystem.Instance.AvailabelThisLevel && !pcAirFreshenerSystem.Instance.IsCleanedFully) ? 1 : 0);

            return (b == 0);
        }

        // Code
        if (_LevelLogic.IsLevelEnding)
            return;

        // While any button is held, the end is postponed until the player releases all input.
        if (pcEngineObject.DefaultRewiredPlayer.GetAnyButton())
            return;

        // Check for Cleaning Conditions
        if (_OnAllSystemsCleanedFully)
        {
            var endIt = IsEverythingCleanedUp();
            
            if (endIt)
            {
                Debug.Log("pcLevelEndConditionsChecker: All Systems Cleaned Fully!");
                _LevelLogic.TriggerLevelEnd(false);
            }
        }

        // Check for Quest
        if (_OnQuestCompleted && _Quest && _Quest.IsComplete && _Quest.State == pcQuest.EState.CompletedSuccess)
        {
            Debug.Log("pcLevelEndConditionsChecker: Triggering Player Victory because of completed quest!");
            _LevelLogic.TriggerLevelEnd(false);
        }
    }
}
