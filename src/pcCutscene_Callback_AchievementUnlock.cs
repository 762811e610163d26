/*
 * In its Callback override, unlocks the assigned achievement, doing nothing when none is assigned.
 */
using UnityEngine;
using static UnityEngine.ParticleSystem;

public class pcCutscene_Callback_AchievementUnlock : pcCutscene_Callback_Base
{
  [Header("Target")]
  public pcAchivementDefinitionObject _Achievement;

  //
  protected override void Callback()
  {
    if (_Achievement)
      _Achievement.Unlock();
  }
}
