/*
 * In its Callback override, applies the chosen action to the assigned quest.
 */
using UnityEngine;

public class pcCutscene_Callback_AffectQuest : pcCutscene_Callback_Base
{
  [Header("Target")]
  public pcQuest _Quest;

  public EQuestAction _Action;

  //
  protected override void Callback()
  {
    switch (_Action)
    {
      case EQuestAction.Start: _Quest.StartQuest(); break;
      case EQuestAction.Unhide: _Quest.UnhideQuest(); break;
      // StartOrUnhide calls both methods, starting the quest before unhiding it.
      case EQuestAction.StartOrUnhide: _Quest.StartQuest(); _Quest.UnhideQuest(); break;
      case EQuestAction.Succeed: _Quest.SucceedQuest(); break;
      case EQuestAction.Fail: _Quest.FailQuest(); break;
    }
  }

  /// <summary>
  /// The serialized enum value picks the switch branch; a value outside these five does nothing.
  /// </summary>
  [System.Serializable]
  public enum EQuestAction
  {
    Start,
    Unhide,
    StartOrUnhide,
    Succeed,
    Fail
  }

}
