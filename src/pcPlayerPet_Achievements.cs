/*
 * Unlocks the feeding achievement once the pet's growth multiplier reaches the threshold, then
 * disables itself; if the achievement is already unlocked, the check keeps running and does
 * nothing.
 */
using UnityEngine;
using PC;

public class pcPlayerPet_Achievements : MonoBehaviour
{
    public pcAchivementDefinitionObject _FeedAchievement;
    public float _FeedAchievementGrowthMulNeeded = 3f;

    pcPlayerPet _myPet;
    void Start()
    {
        _myPet = GetComponent<pcPlayerPet>();
    }

    void Update()
    {
        if(!_FeedAchievement.IsUnlocked() && _myPet.CurrentGrowthMul >= _FeedAchievementGrowthMulNeeded)
        {
            _FeedAchievement.Unlock();
            enabled = false;
        }
    }
}
