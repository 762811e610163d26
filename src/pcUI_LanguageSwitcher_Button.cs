/*
 * Lets the player step through the localizer's language list with next and previous buttons and
 * shows the chosen language's display name. Depending on settings the change applies at once or
 * waits for the apply button, which can then reload the active scene. OnEnable resyncs the index
 * and the label with the localizer each time the object is enabled.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class pcUI_LanguageSwitcher_Button : MonoBehaviour
{
    public Button                 _btnChangeNext;
    public Button				  _btnChangePrev;
    public TextMeshProUGUI        _txtValue;

    public bool					  _IncrementForward = true;
    public bool                    _OnlApplyRebootScene = true;

    [Header("Apply Button")]
    public Button                _btnApply;
    public bool                  _RequireApplyButton;

    private int					_CurrentLanguageIndex;
    private List<string>		_LanguageList = new List<string>();
    private string              _ProspectiveLanguage;

    void Awake()
    {
        _btnChangeNext.onClick.AddListener(this.ChangeNext);
        _btnChangePrev.onClick.AddListener(this.ChangePrev);

        if (_btnApply)
        {
            _btnApply.onClick.AddListener(this.ApplySetting);
        }
        else
        {
            // With no apply button, changes have to apply immediately, or they could never take
            // effect.
            _RequireApplyButton = false;
        }
    }

    void OnEnable()
    {
        if (_btnApply)
        {
            _btnApply.interactable = false;
        }
        _ProspectiveLanguage = pcLocalizer.Instance.CurrentLanguage;
        {
            _LanguageList = pcLocalizer.Instance.GetLanguageList();
            // English is taken to sit at index 0; for any other language the list is searched, and
            // if it is not found the index keeps its previous value.
            if (pcLocalizer.Instance.IsEnglish())
            {
                _CurrentLanguageIndex = 0;
            }
            else
            {
                for (int i = 0; i < _LanguageList.Count; i++)
                {
                    if (_LanguageList[i] == pcLocalizer.Instance._CurrentLanguage)
                    {
                        _CurrentLanguageIndex = i;
                        break;
                    }
                }
            }
        }
        UpdateLabel();
    }

    void ChangeNext()
    {

        ChangeValue(true);
    }

    void ChangePrev()
    {
        ChangeValue(false);
    }

    public void ChangeValue(bool b)
    {
        _CurrentLanguageIndex += (b ? +1 : -1);
        // Wraps in both directions: with 5 languages, next from 4 goes to 0 and previous from 0
        // goes to 4.
        if (_CurrentLanguageIndex >= _LanguageList.Count)
        {
            _CurrentLanguageIndex = 0;
        }
        else if (_CurrentLanguageIndex < 0)
        {
            _CurrentLanguageIndex = _LanguageList.Count - 1;
        }

        // The index can be negative here only when the list is empty, which falls back to english.
        _ProspectiveLanguage = _CurrentLanguageIndex < 0
            ? "english"
            : _LanguageList[_CurrentLanguageIndex];

        if (!_RequireApplyButton)
        {
            pcLocalizer.Instance.ChangeLanguage(_ProspectiveLanguage);
        }
        if (_btnApply)
        {
            _btnApply.interactable = true;
        }

        UpdateLabel();
    }

    private void ApplySetting()
    {
        if (_btnApply)
        {
            _btnApply.interactable = false;
        }

        pcLocalizer.Instance.ChangeLanguage(_ProspectiveLanguage);

        // Either reloads the active scene by name or moves selection to the next button, since the
        // apply button has just become non-interactable.
        if (_OnlApplyRebootScene)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(_btnChangeNext.gameObject);
        }


    }

    void UpdateLabel()
    {
        _txtValue.text = pcLocalizer.Instance.GetLanguageDisplayName(_ProspectiveLanguage);
    }
}
