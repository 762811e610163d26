/*
 * Shows a modal request window for one map marker and then either starts its level or returns to
 * the map. Show fills the window from the marker's level definition, remembers the current focus
 * and selects the window's first button after a short delay. Hide reverses this: it lets the map
 * and panel manager restore their input and brings back the old focus after the same delay. The
 * window closes through the cancel button or through the UICancel input polled in Update, and
 * OnConfirmClick loads the marker's scene.
 */
using PC;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 649 // is never assigned

public class pcAppScene_Map_LevelSelectWindow : pcAppScene_PanelsOverlayWindow
{
    private CanvasGroup _myCanvasGroup;

    public RectTransform _InnerWindow;

    public Image _imgCharacterIcon;
    public TextMeshProUGUI _txtCharacterName;
    public TextMeshProUGUI _txtDescription;

    public GameObject _FirstButton;
    private GameObject _PreviousSelectedGameObject;

    private pcAppScene_Map_Marker _Marker;
    private pcAppScene_Map _MapLogic;
    private pcAppScene_PanelManager _PanelsManager;

    public bool _IsRequestsPlus;

    /// <summary>
    /// Visibility is tracked by the inner window's active state, while this object's CanvasGroup
    /// only controls input.
    /// </summary>
    public bool IsShowing
    {
        get
        {
            return _InnerWindow.gameObject.activeSelf;
        }
    }

    void Awake()
    {
        _myCanvasGroup = GetComponent<CanvasGroup>();
        _myCanvasGroup.interactable = false;
        _InnerWindow.gameObject.SetActive(false);

        _MapLogic = gameObject.GetComponentInParent<pcAppScene_Map>();
        _PanelsManager = FindObjectOfType<pcAppScene_PanelManager>();
    }

    public void Show(pcAppScene_Map_Marker inMarker)
    {
        _Marker = inMarker;
        var levelDef = inMarker._LevelDefinition;

        _imgCharacterIcon.sprite = levelDef._Character._RequestCharacterIcon;
        _txtCharacterName.text = levelDef._Character.GetLocalizedName();
        _txtDescription.text = pcCutsceneLinesLibrary.Instance.GetFirstLine(levelDef._RequestDescID);

        _InnerWindow.gameObject.SetActive(true);
        _myCanvasGroup.interactable = true;

        _PreviousSelectedGameObject = EventSystem.current.currentSelectedGameObject;

        // Focus is cleared now, and SelectFirst sets it 0.25 seconds later through Invoke by
        // method name.
        EventSystem.current.SetSelectedGameObject(null);

        Invoke("SelectFirst", 0.25f);

        _PanelsManager.OnOverlayWindowShowing();

        // Switch between custom prompt clips or character specific prompts
        if (inMarker._LevelDefinition._RequestShowSFX._Clips.Length > 0)
        {
            // The level's own clips take precedence; otherwise the character's start sound plays
            // if a character is set.
            inMarker._LevelDefinition._RequestShowSFX.Play();
        }
        else if (inMarker._LevelDefinition._Character)
        {
            inMarker._LevelDefinition._Character._StartSFX.Play();
        }
    }

    public void Hide()
    {
        _MapLogic.OnLevelSelectWindowClosing();
        _PanelsManager.OnOverlayWindowHiding();

        _InnerWindow.gameObject.SetActive(false);
        _myCanvasGroup.interactable = false;
        _Marker = null;

        // Focus returns to whatever was selected before Show, after the same delay, and then the
        // stored reference is cleared.
        Invoke("SelectPreviousSelectedGO", 0.25f);
    }

    private void SelectFirst()
    {
        EventSystem.current.SetSelectedGameObject(_FirstButton);
    }

    private void SelectPreviousSelectedGO()
    {
        EventSystem.current.SetSelectedGameObject(_PreviousSelectedGameObject);
        _PreviousSelectedGameObject = null;
    }

    public void Update()
    {
        if (IsShowing)
        {
            // Reacts when the cancel input is released, and only while the window is showing.
            if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp("UICancel"))
            {
                Hide();
            }
        }
    }

    public void OnCancelClick()
    {
        Hide();
    }

    public void OnConfirmClick()
    {
        bool proceedingToLevel = false;

        // A custom scene name takes precedence over the level definition. With neither, no scene
        // loads, and only the requests-plus flag below may still be set.
        if (!string.IsNullOrEmpty(_Marker._CustomSceneName))
        {
            proceedingToLevel = true;

            pcEngineObject.FadeOutAndChangeScene(_Marker._CustomSceneName, _Marker._CustomSceneSkipLoader);
        }
        else if (_Marker._LevelDefinition)
        {
            proceedingToLevel = true;

            pcEngineObject.FadeOutAndChangeScene(_Marker._LevelDefinition._LevelID, false);
        }

        if (proceedingToLevel)
        {
            // Input is turned off on the nearest CanvasGroup found from this object upward, so
            // further clicks don't register during the fade.
            var canvasGroup = gameObject.GetComponentInParent<CanvasGroup>();
            if (canvasGroup)
            {
                canvasGroup.interactable = false;
            }

            var musicPlayer = FindAnyObjectByType<pcMusicPlayer>();
            if (musicPlayer)
            {
                musicPlayer.FadeOut();
            }

            _Marker._OnChangeLevelSFX.Play();
        }

        if (_IsRequestsPlus)
        {
            // Static flag on the panel manager, set after the scene change has been requested.
            pcAppScene_PanelManager.sLastLoadWasRequestsPlus = true;
        }
    }
}
