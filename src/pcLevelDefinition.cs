/*
 * Asset describing one level: its ID, cleaning thresholds, end-of-level behaviour, face sprites
 * and sounds, cutscene IDs and player settings. The display name and description are looked up
 * through pcCutsceneLinesLibrary with keys built from _LevelID. New instances are created from the
 * editor's asset menu.
 */
using System;
using PC;
using UnityEngine;

[CreateAssetMenu(fileName = "pcLevelDefinition_", menuName = "PC/LEvel Definition", order = 1)]
public class pcLevelDefinition: ScriptableObject
{
    /// <summary>
    /// The key is the ID plus a suffix: _LevelID "park" looks up "park_Name", and
    /// GetDescriptionLocalized uses "park_Desc". Both need pcCutsceneLinesLibrary.Instance to
    /// exist.
    /// </summary>
    public string GetNameLocalized() { return pcCutsceneLinesLibrary.Instance.GetFirstLine(_LevelID + "_Name"); }
    public string GetDescriptionLocalized() { return pcCutsceneLinesLibrary.Instance.GetFirstLine(_LevelID + "_Desc"); }

    public string _LevelID;
    public bool _IsTutorialLevel = false;

    [HeaderAttribute("Cleaning Settings")]
    public bool _TrashCleanedTresholdOverride = false;
    public bool _SprayerCleanedTresholdOverride = false;
    public bool _MopCleanedTresholdOverride = false;
    public bool _AirFreshCleanedTresholdOverride = false;
    public bool _AirFreshenerExtraMaxCloudCount = false;

    [HeaderAttribute("Level End Behavior")]
    public ELevelEndBehavior _OnLevelEnd = ELevelEndBehavior.ReturnToLevelSelect;
    public bool _LevelEndGoToCustomSceneIfBeaten = false;
    public string _LevelEndCustomSceneIfBeaten;
    public EEndSequenceStyle _EndSequenceStyle;

    [HeaderAttribute("Level End Face")]
    public Sprite _Mouth;
    public Sprite _RightEye;
    public Sprite _LeftEye;
    public AudioClip[] _FaceDialogueSFX;

    [HeaderAttribute("Cleaning Up - Extra Data")]
    public pcCutscene_CharacterDefinition_CU _Character;
    public CAudioClipList _RequestShowSFX;
    public pcCutscene_CharacterDefinition_CU _IntroCutsceneCharacter;
    public string _IntroCutsceneID;
    public string _OutroFaceCutsceneID;

    [HeaderAttribute("Exta Tasks")]
    public bool _HasExtraTasks = false;
    public string _WinCutsceneID;
    public string _FailCutsceneID;


    public bool _SavePersistentState = true;
    public int _MaxStars = 5;
    public string _WipDisplayName = "Level";

    [HeaderAttribute("Player Settings")]
    public float _PlayerSpeedMultiplier = 1.0f;
 

    public bool _AllowPet = true;

    /// <summary>
    /// Range limits these fractions to 0..1 only in the inspector slider; values set from code are
    /// not clamped.
    /// </summary>
    [Range(0.0f, 1.0f)] public float _TrashCleanedTreshold = 0.99f;
    [Range(0.0f, 1.0f)] public float _SprayerCleanedTreshold = 0.99f;
    [Range(0.0f, 1.0f)] public float _MopCleanedTreshold = 0.99f;
    [Range(0.0f, 1.0f)] public float _AirFreshCleanedTreshold = 0.95f;




    public float _LevelEndFadeoutDelay = 3;
    public string _LevelEndNextScene = "pcPrototypeEndScreen";
    public bool _ShowLevelEndSequence = true;

    public float _FaceDialogueSFX_Pitch = 1;


    public string _RequestDescID = "";

    [HeaderAttribute("Intro / Outro cutscene texts")]
    public bool _ShowIntroCutscene = true;
    public bool _StopIntroCutsceneWhenBeaten = true;
    public string _ExtraTasksTextID = "";

    [HeaderAttribute("DEPRECATED - Custom End-Level Quotes. If empty, defaults from Character used")]
    public bool _ShowEndLevelQuote = true;


    /// <summary>
    /// Values run from 0 to 3 in declaration order. Unity stores enum fields as these numbers, so
    /// inserting or reordering members changes what saved assets mean.
    /// </summary>
    [Serializable]
    public enum ELevelEndBehavior
    {
        ReturnToLevelSelect = 0,
        ReturnToMainMenu,
        CustomScene,
        Nothing
    }

    public void Verify()
    {
        
    }
}
