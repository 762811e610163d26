/*
 * Shows a character portrait and a random spoken line on the level-end screen when it receives
 * MsgLevelEndCanvasShowing. It reads the level definition from pcLevelSettings and picks a win or
 * fail cutscene ID depending on whether the level was beaten. It hides the panel whenever no quote
 * applies.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class pcLevelEndCanvas_CharacterQuote : MonoBehaviour
{
    public GameObject _CharaterContrainer;

    public TextMeshProUGUI _txtSayText;

    public Image _imgCharacterSprite;


    private void Awake()
    {
        // Hidden until the level-end message decides whether to show it.
        _CharaterContrainer.gameObject.SetActive(false);
    }


    /// <summary>
    /// Called by name through SendMessage, so this method name must match the sender's string
    /// exactly.
    /// </summary>
    private void MsgLevelEndCanvasShowing()
    {
        //INFO: Shows a Random Farewell of the selected Character from the selected Scenario
        if (!this.isActiveAndEnabled)
            return;

        Debug.Log("pcLevelEndCanvas_CharacterQuote: Showing...");

        var settings = pcLevelSettings.Instance;
        var source = settings ? settings._LevelDefinition : null;

        // Missing settings, a missing definition, a disabled quote flag or no character all hide
        // the panel.
        if (source == null || !source._ShowEndLevelQuote || source._Character == null)
        {
            _CharaterContrainer.SetActive(false);

            return;
        }

        // get from level def
        var characterDef = source._Character;
        string cutsceneID = null;

        // check overrides from level def
        if (pcLevelLogic_CU.InstanceCU.IsLevelBeaten)
        {
            if (!string.IsNullOrEmpty(source._WinCutsceneID))
                cutsceneID = source._WinCutsceneID;
            else if (!string.IsNullOrEmpty(characterDef._WinCutsceneID))
                cutsceneID = characterDef._WinCutsceneID;
        }
        else
        {
            if (!string.IsNullOrEmpty(source._FailCutsceneID))
                cutsceneID = source._FailCutsceneID;
            else if (!string.IsNullOrEmpty(characterDef._FailCutsceneID))
                cutsceneID = characterDef._FailCutsceneID;
        }

        // If neither source supplies an ID, the panel stays hidden even though a character is set.
        if (!string.IsNullOrEmpty(cutsceneID))
        {
            _imgCharacterSprite.sprite = characterDef._Portrait;
            // The ID selects a pool of lines, and one is chosen at random each time the screen
            // shows.
            _txtSayText.text = pcCutsceneLinesLibrary.Instance.GetRandomLine(cutsceneID);
            _CharaterContrainer.SetActive(true);

            return;
        }

        _CharaterContrainer.SetActive(false);
    }
}
