/*
 * Shows one child tool panel at a time and marks its activation button with the active sprite.
 * Awake finds every pcAppScene_Panel child, including inactive ones, and hides them all. It keeps
 * in _Panels only those allowed by the new-game-plus and UpdateA settings, and wires each kept
 * panel's button to ChangePanel using its index in that filtered list. Start opens the first
 * panel, and Update steps through _Panels with the next and previous input buttons. Awake fills
 * the list before Start makes the first ChangePanel call.
 */
using K;
using PC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class pcAppScene_PanelManager : MonoBehaviour
{
    /// <summary>
    /// When set, the next Start opens the panel at index 1 instead of _FirstPanel and clears the
    /// flag, so it affects only one load.
    /// </summary>
    public static bool sLastLoadWasRequestsPlus = false;

    public int _FirstPanel = 0;
    [Header("Switching")]
    public bool _AllowSwitchWithButtons = true;
    public string _NextPanelButton = "Next Tool";
    public string _PrevPanelButton = "Prev Tool";

    public CanvasGroup _NavigationCanvasGroup;
    public Sprite _PanelButtonSprite_Active;
    public Sprite _PanelButtonSprite_Inactive;

    public CAudioClipList _ChangePanelSFX;

    private List<pcAppScene_Panel> _Panels = new List<pcAppScene_Panel>();
    private CanvasGroup _myCanvasGroup;

    public pcAppScene_Panel CurrentPanel { get; private set; }
    /// <summary>
    /// A value of -1 means no panel is shown. ChangePanel can also leave an out-of-range index here
    /// with CurrentPanel null.
    /// </summary>
    public int CurrentPanelIndex { get; private set; } = -1;


    private void Awake()
    {
        pcEngineObject.FadeInFromBlack();

        _myCanvasGroup = GetComponent<CanvasGroup>();

        // Passing true includes inactive children, so panels disabled in the scene are still found
        // and managed.
        pcAppScene_Panel[] panels = gameObject.GetComponentsInChildren<pcAppScene_Panel>(true);

        for(int f = 0; f < panels.Length; ++f)
        {
            panels[f].gameObject.SetActive(false);

            // A panel is left out of _Panels when it is new-game-plus only and this is not new
            // game plus, or when it needs UpdateA and that is disabled.
            if((panels[f]._IsNewGamePlus && !pcEngineObject.IsNewGamePlus) || (panels[f]._RequireUpdateA && !pcEngineObject.Instance.EnableUpdateA))
            {
                panels[f].gameObject.SetActive(false);

                if(panels[f]._ActivationButton)
                {
                    panels[f]._ActivationButton.interactable = false;

                    // Buttons locked by UpdateA are hidden entirely. Buttons locked by new game
                    // plus stay visible but not clickable, and their label text is replaced.
                    if(panels[f]._RequireUpdateA && !pcEngineObject.Instance.EnableUpdateA)
                    {
                        panels[f]._ActivationButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        TMPro.TextMeshProUGUI text = panels[f]._ActivationButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
                        if(text)
                        {
                            text.text = "??????";
                        }
                    }
                }
            }
            else
            {
                _Panels.Add(panels[f]);

                if(panels[f]._ActivationButton)
                {
                    panels[f]._ActivationButton.image.sprite = _PanelButtonSprite_Inactive;

                    // The id is the position in the filtered _Panels, not in the child array. For
                    // example, if the second child was excluded, the third child gets id 1. Each
                    // loop pass declares its own local, so each lambda keeps its own id.
                    int panelID = _Panels.Count - 1;
                    panels[f]._ActivationButton.onClick.AddListener(() =>
                    {
                        ChangePanel(panelID);
                    });
                }
            }
        }
    }

    void Start()
    {
        if(sLastLoadWasRequestsPlus)
        {
            sLastLoadWasRequestsPlus = false;
            _FirstPanel = 1;
        }

        ChangePanel(_FirstPanel);
    }

    void Update()
    {
        // Input is ignored while this object's own canvas group is not interactable.
        if(_myCanvasGroup.interactable && _AllowSwitchWithButtons)
        {
            if(pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_NextPanelButton))
            {
                // Indices wrap around: with 4 panels, Next from index 3 goes to 0, and Prev from 0
                // goes to 3.
                int toIndex = CurrentPanelIndex + 1;
                if(toIndex >= _Panels.Count)
                {
                    toIndex = 0;
                }

                ChangePanel(toIndex, true);
            }
            else if(pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_PrevPanelButton))
            {
                int toIndex = CurrentPanelIndex - 1;
                if(toIndex < 0)
                {
                    toIndex = _Panels.Count - 1;
                }

                ChangePanel(toIndex, true);
            }
        }
    }

    /// <summary>
    /// Asking for the current index does nothing. The change sound plays only when a panel was
    /// already open, so the first call from Start is silent. An index outside _Panels hides the old
    /// panel without showing a new one.
    /// </summary>
    public void ChangePanel(int inIndex, bool inSelectFirsButton = false)
    {
        if(inIndex == CurrentPanelIndex)
        {
            return;
        }

        if(CurrentPanel)
        {
            if(CurrentPanel._ActivationButton)
            {
                CurrentPanel._ActivationButton.image.sprite = _PanelButtonSprite_Inactive;
            }

            CurrentPanel.gameObject.SetActive(false);
            CurrentPanel = null;
            CurrentPanelIndex = -1;

            if(_ChangePanelSFX != null)
            {
                _ChangePanelSFX.Play();
            }
        }

        CurrentPanelIndex = inIndex;
        if(CurrentPanelIndex >= 0 && CurrentPanelIndex < _Panels.Count)
        {
            CurrentPanel = _Panels[inIndex];
            CurrentPanel.gameObject.SetActive(true);

            if(CurrentPanel._ActivationButton)
            {
                CurrentPanel._ActivationButton.image.sprite = _PanelButtonSprite_Active;
            }

            Debug.Log("Change panel to [" + CurrentPanelIndex + "] " + CurrentPanel.name);
        }

        // Only button-driven switching passes true here, so clicking a panel button does not move
        // the selection.
        if(inSelectFirsButton && CurrentPanel && CurrentPanel._ShouldSelectFirstAvailable)
        {
            CurrentPanel.SelectFirstAvailableButton();
        }
    }

    /// <summary>
    /// The overlay window calls this pair to lock the navigation buttons while it is shown and
    /// unlock them when it hides.
    /// </summary>
    public void OnOverlayWindowShowing()
    {
        _NavigationCanvasGroup.interactable = false;
    }

    public void OnOverlayWindowHiding()
    {
        _NavigationCanvasGroup.interactable = true;
    }
}
