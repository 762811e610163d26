/*
 * Builds one button per language from the localizer and labels each with its display name, using a
 * language-specific font when one exists. A click switches the language, notifies the cutscene
 * line library and loads the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class pcLanguageSelector_Logic : MonoBehaviour
{
    public string _NextSceneIntro = "pcSplashScreens";
    
    // ---

    public GameObject _ButtonTemplate;

    GameObject _FirstButton;

    void Start()
    {
        List<string> Languages = pcLocalizer.Instance.GetLanguageList();

        _FirstButton = null;

        for (int Lp = 0; Lp < Languages.Count; ++Lp)
        {
            string Lang = Languages[Lp];

            string LangDisplayName = pcLocalizer.Instance.GetLanguageDisplayName(Lang);

            GameObject NewButton = Instantiate(_ButtonTemplate, _ButtonTemplate.transform.parent);

            TextMeshProUGUI Text = NewButton.GetComponentInChildren<TextMeshProUGUI>();

            TMP_FontAsset NewFont = pcFontSwapLibrary.sInstance.GetTMPFontForLang(Lang);

            if (NewFont)
            {
                Text.font = NewFont;
            }

            Text.text = LangDisplayName;

            // Lang is a per-iteration local, so each button's listener passes its own language
            // code.
            NewButton.GetComponent<Button>().onClick.AddListener(() => OnButtonClick(Lang));

            if(_FirstButton == null)
            {
                _FirstButton = NewButton;
            }
        }

        // The template is hidden only after the loop, so clones made from the still-active
        // template start out active.
        _ButtonTemplate.gameObject.SetActive(false);

        // The first created button is selected one second later; if the language list is empty,
        // _FirstButton stays null and nothing gets selected.
        Invoke("SelectFirst", 1f);
        
    }

    void SelectFirst()
    {
        EventSystem.current.SetSelectedGameObject(_FirstButton);
    }

    public void OnButtonClick(string inLang)
    {
        Debug.Log("Setting language: " + inLang);

        pcLocalizer.Instance.ChangeLanguage(inLang);

        FindObjectOfType<pcCutsceneLinesLibrary>().HandleLanguageChanged();

        pcSceneLoader.LoadScene(_NextSceneIntro, false);
    }
}
