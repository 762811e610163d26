/*
 * In its Callback override, marks the assigned quest task as completed successfully.
 */
using UnityEngine;

public class pcCutscene_Callback_AffectQuestTask : pcCutscene_Callback_Base
{
  [Header("Target")]
  public pcQuestTask _QuestTaskToMarkSuccess;

  //
  protected override void Callback()
  {
    _QuestTaskToMarkSuccess.MarkAsCompletedSuccess();
  }
}
