using UnityEngine;

/// <summary>
/// This is a game object specific implementation for the behavior of the cat. This triggers when it's hit,
/// but also calls an achivement. This script lets you de-couple the cat behavior from the achivement and the
/// script as a whole. 
/// </summary>
public class pcCat_Behavior : MonoBehaviour
{
    public pcCatHazard _CatHazard;
    public pcAchivementDefinitionObject _OnSprayedAchievement;

    public void OnHitByCleaningBlob()
    {
        // While the cat is freaked out, further hits give no penalty and do not restart the freak
        // out.
        if(!_CatHazard.IsFreakedOut)
        {
            pcLevelPenaltySystem.Instance.IncurPenalty();
            _CatHazard.TriggerFreakOut();
            
            if(_OnSprayedAchievement)
            {
                _OnSprayedAchievement.Unlock();
            }
        }
    }
}
