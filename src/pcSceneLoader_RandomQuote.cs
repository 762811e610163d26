/*
 * Fills the first child TextMeshPro text with a random line from the _QuotesID group at Start.
 */
using TMPro;
using UnityEngine;

public class pcSceneLoader_RandomQuote : MonoBehaviour
{
    #region Members
    public string _QuotesID = "pcLoading_Quotes";
    #endregion

    private void Start()
    {
        GetComponentInChildren<TextMeshProUGUI>().text = pcCutsceneLinesLibrary.Instance.
            GetRandomLine(_QuotesID);
    }
}
