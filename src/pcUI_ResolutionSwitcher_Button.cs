/*
 * Picks a screen resolution from Screen.resolutions with next and previous buttons and applies it
 * only when the apply button is pressed, keeping the current fullscreen state. The index comes
 * from the config when saved, otherwise from matching the current screen size, and is then clamped
 * to the list. Stepping skips entries with the same size as the current one, so variants of one
 * size at other refresh rates are passed over.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class pcUI_ResolutionSwitcher_Button : MonoBehaviour
{
    public Button               _btnChangeNext;
    public Button               _btnChangePrev;
    public Button               _btnApply;
    public TextMeshProUGUI      _txtResolutionValue;

    public bool                 _IncrementForward = true;
    /// <summary>
    /// 7 is the fallback used when neither the config nor the current screen size yields an index.
    /// </summary>
    private int                 _ResolutionIndex = 7;

    void Awake()
    {
        _btnChangeNext.onClick.AddListener(this.ChangeNext);
        _btnChangePrev.onClick.AddListener(this.ChangePrev);

        _btnApply.onClick.AddListener(this.ApplyResolution);
    }

    void OnEnable()
    {
        _btnApply.interactable = false;
        if (pcConfig.Instance.HasKey("QUALITY.ResolutionIndex"))
        {
            // The saved index is brought within the length of the resolution list below.
            _ResolutionIndex = pcConfig.Instance.GetInt("QUALITY.ResolutionIndex", 7);
        }
        else
        {
            // Find current if not yet set
            _ResolutionIndex = 7;
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.width == Screen.resolutions[i].width
                    && Screen.height == Screen.resolutions[i].height)
                {
                    _ResolutionIndex = i;
                    break;
                }
            }
        }
        
        // Clamping keeps a saved index within the list this display reports; a saved 12 with 10
        // entries becomes 9.
        _ResolutionIndex = Mathf.Clamp(_ResolutionIndex, 0, Screen.resolutions.Length - 1);
        UpdateLabel();
    }

    void ChangeNext()
    {
        ChangeResolution(true);
    }

    void ChangePrev()
    {
		ChangeResolution(false);
    }

    public void ChangeResolution(bool b)
    {
        int previousWidth = Screen.resolutions[_ResolutionIndex].width;
        int previousHeight = Screen.resolutions[_ResolutionIndex].height;
        int attempts = 0;
        // Steps until the size differs from the starting one; attempts caps this at one full lap,
        // so if every entry has the same size the index wraps back to where it began.
        while (previousWidth == Screen.resolutions[_ResolutionIndex].width
               && previousHeight == Screen.resolutions[_ResolutionIndex].height
               && attempts++ < Screen.resolutions.Length)
        {
            _ResolutionIndex += (b ? +1 : -1);
            if (_ResolutionIndex >= Screen.resolutions.Length)
            {
                _ResolutionIndex = 0;
            }
            else if (_ResolutionIndex < 0)
            {
                _ResolutionIndex = Screen.resolutions.Length - 1;
            }

            Debug.Log("Trying to set tentative resolution: " + Screen.resolutions[_ResolutionIndex].width + "x" + Screen.resolutions[_ResolutionIndex].height + " @ " + Screen.resolutions[_ResolutionIndex].refreshRateRatio);
        }

        // This only marks the choice as pending; the screen changes when ApplyResolution runs.
        _btnApply.interactable = true;
        UpdateLabel();
    }

    private void ApplyResolution()
    {
        _btnApply.interactable = false;
        EventSystem.current.SetSelectedGameObject(_btnChangeNext.gameObject);
        int width = Screen.resolutions[_ResolutionIndex].width;
        int height = Screen.resolutions[_ResolutionIndex].height;
        // Fullscreen is read from the current screen, so applying a resolution keeps the current
        // fullscreen mode.
        bool fullscreen = Screen.fullScreen;
        Debug.Log("Setting Resolution to " + width + "x" + height + ", fullscreen: " + fullscreen);
        Screen.SetResolution(width, height, fullscreen);
    }

    void UpdateLabel()
    {
        if (_txtResolutionValue == null)
            return;

        // The label is written only while the text is active and enabled, so a hidden label keeps
        // its old text until the next change.
        if (_txtResolutionValue &&  _txtResolutionValue.isActiveAndEnabled)
        {
            int width = Screen.resolutions[_ResolutionIndex].width;
            int height = Screen.resolutions[_ResolutionIndex].height;
            _txtResolutionValue.text = width + "x" + height;
        }
    }
}
