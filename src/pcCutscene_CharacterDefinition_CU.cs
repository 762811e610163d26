/*
 * Adds a request icon and win and fail cutscene ids to cutscene character definitions.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "pcCutscene_Char_", menuName = "CleaninGup/Cutscene Character Definition", order = 1)]
public class pcCutscene_CharacterDefinition_CU : pcCutscene_CharacterDefinition
{
    [Header("CleaningUP Extras")]
    public Sprite _RequestCharacterIcon;

    public string _WinCutsceneID;
    public string _FailCutsceneID;
}
