/*
 * Lets the player step through hats or skins one at a time, showing the selected decor's name and
 * price and applying it to the avatar as the selection changes. The selection is an index into the
 * manager's list, where -1 stands for no decor. OnPanelEnabled seeds the index from what is
 * equipped, and AdvanceIndex wraps it within the first _DecorCountToShow entries. Refresh turns
 * the index into UI text and decides whether to equip, unequip, or only preview an unpurchased
 * decor. TryPurchase pays with persistent cash, unlocks and equips the decor, then refreshes and
 * notifies the parent avatar scene.
 */
using K;
using PC;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Handles the avatar UI for building up the droppable decorations, like pirate hat and skins
// Roles: 
// Scrolls through list of hat/skin options
// GUI with button and description
// Interface with Decor manager

public class pcAppScene_Avatar_DecorSelector : MonoBehaviour
{
    public enum EType
    {
        Hats,
        Skins,
    }

    public EType _Type;

    /// <summary>
    /// A value of -1 means the empty selection; decor indices run from 0 up to the visible limit
    /// minus one.
    /// </summary>
    private int _CurrentSelectedIndex = -1;
    private pcDecorManager _DecorManager;
    private pcAppScene_Avatar _AvatarLogic;

    [Header("UI buttons")]
    public TextMeshProUGUI _txtAvailableDecors;
    public TextMeshProUGUI _txtDecorName;
    public Button _BtnNext;
    public Button _BtnPrev;
    public GameObject _PurchaseContainer;
    public Button _BtnPurchase;
    public TextMeshProUGUI _txtCost;
    public GameObject _AlreadyPurchasedNotice;

    private IDecorDefinition _CurrentSelected;

    [Header("Texts")]
    public string _DefaultDecorLocKey = "Decor_Default_Name";
    public string _AvailbleDecorsKey = "AppScene_Avatar_Available";
    /// <summary>
    /// Localized template read once in Awake; {0} and {1} are replaced by the visible and total
    /// decor counts.
    /// </summary>
    private string _AvailableDecorsText = "";

    [Header("Juice")]
    public PC.CAudioClipList _NextSFX;
    public PC.CAudioClipList _PrevSFX;

    private int _DecorCountToShow = 1;

    /// <summary>
    /// True when the selection needs no purchase: the empty selection, an unlocked decor, or any
    /// decor while the editor unlock flag is on.
    /// </summary>
    public bool CurrentIsPurchased { get; private set; }

    public void SetDecorCountToShow(int inCount)
    {
        _DecorCountToShow = inCount;
    }

    private void Awake()
    {
        _AvatarLogic = GetComponentInParent<pcAppScene_Avatar>();
        _DecorManager = Object.FindAnyObjectByType<pcDecorManager>();

        _BtnNext.onClick.AddListener(() => AdvanceIndex(true));
        _BtnPrev.onClick.AddListener(() => AdvanceIndex(false));
        _BtnPurchase.onClick.AddListener(() => TryPurchase());
        
        _AvailableDecorsText = pcCutsceneLinesLibrary.Instance.GetFirstLine(_AvailbleDecorsKey);
    }

    public void OnPanelEnabled()
    {
        _CurrentSelectedIndex = _Type == EType.Hats ? _DecorManager.GetEquippedHatIndex() : _DecorManager.GetEquippedSkinIndex();
    }

    public void Refresh(bool inForceRebuildButtons = false)
    {
        int maxDecor = _Type == EType.Hats ? _DecorManager._DecorList._Hats.Count : _DecorManager._DecorList._Skins.Count;
        // Example: 5 skins with a show count of 3 fills in 3 and 5; a show count of 8 is capped,
        // giving 5 and 5.
        int decorCountThatWillBeVisible = Mathf.Min(_DecorCountToShow, maxDecor);
        _txtAvailableDecors.text = _AvailableDecorsText.Replace("{0}", decorCountThatWillBeVisible.ToString()).Replace("{1}", maxDecor.ToString());

        // Set the decor name and notice display
        if (_CurrentSelectedIndex >= 0)
        {
            _CurrentSelected = _Type == EType.Hats ? (IDecorDefinition)_DecorManager._DecorList._Hats[_CurrentSelectedIndex] : _DecorManager._DecorList._Skins[_CurrentSelectedIndex];
            CurrentIsPurchased = _DecorManager.IsDecorUnlocked(_CurrentSelected) || pcDebugSettings_CU.EditorUnlockAllDecors;

            pcDecorManager.GetDecorNameAndDescription(_CurrentSelected.GetDecorID(), out string name, out string desc);

            // Index 0 is shown as 1 followed by the name, the same numbering the listing buttons
            // use.
            _txtDecorName.text = (_CurrentSelectedIndex + 1).ToString() + ". " + name;

            _PurchaseContainer.gameObject.SetActive(!CurrentIsPurchased);
            _AlreadyPurchasedNotice.gameObject.SetActive(CurrentIsPurchased);
            if (!CurrentIsPurchased)
            {
                _txtCost.text = _CurrentSelected.GetCost().ToString();
            }
        }
        else
        {
            _CurrentSelected = null;
            CurrentIsPurchased = true;

            _txtDecorName.text = pcCutsceneLinesLibrary.Instance.GetFirstLine(_DefaultDecorLocKey);

            _PurchaseContainer.gameObject.SetActive(false);
            _AlreadyPurchasedNotice.gameObject.SetActive(false);
        }

        // An empty selection clears the equipped slot, and an owned decor is equipped through the
        // manager. An unowned decor is only shown on the avatar through the configurator and stays
        // unpurchased.
        if (_CurrentSelected == null)
        {
            if (_Type == EType.Hats)
            {
                _DecorManager.SetEquippedHat(null);
            }
            else if (_Type == EType.Skins)
            {
                _DecorManager.SetEquippedSkin(null);
            }
        }
        else if (CurrentIsPurchased)
        {
            if (_Type == EType.Hats)
            {
                _DecorManager.SetEquippedHat(_CurrentSelected as pcDecor_HatDefinition);
            }
            else if (_Type == EType.Skins)
            {
                _DecorManager.SetEquippedSkin(_CurrentSelected as pcDecor_SkinDefinitionScriptableObject);
            }
        }
        else
        {
            _AvatarLogic._DecorConfigurator.EquipDecorTemporarily(_CurrentSelected);
        }
    }

    private void AdvanceIndex(bool inForward)
    {
        int max = _Type == EType.Hats ? _DecorManager._DecorList._Hats.Count : _DecorManager._DecorList._Skins.Count;
        // The limit is the smaller of the list size and the show count.
        if (max > _DecorCountToShow)
            max = _DecorCountToShow;

        _CurrentSelectedIndex += inForward ? 1 : -1;
        // The range runs from -1 to max - 1 and wraps at both ends. Example with max 3: forward
        // from 2 gives 3, which wraps to -1; back from -1 gives -2, which wraps to 2. With max 0,
        // only -1 can be reached.
        if (_CurrentSelectedIndex < -1)
            _CurrentSelectedIndex = max - 1;
        else if (_CurrentSelectedIndex >= max)
            _CurrentSelectedIndex = -1;

        Refresh();

        // Refresh runs first, so equip changes are already applied when the parent scene is
        // notified.
        _AvatarLogic.OnSelectorChange();

        if (inForward) { _NextSFX.Play(); } else { _PrevSFX.Play(); }
    }

    private void TryPurchase()
    {
        if (CurrentIsPurchased)
        {
            Debug.LogError("Trying to purchase decor that is alread purchased!");
            return;
        }

        if (_CurrentSelected != null)
        {
            int cost = _CurrentSelected.GetCost();

            // With too little cash, only the refusal sound plays and nothing else changes.
            if (pcPersistentData.Instance._Cash >= cost)
            {
                pcPersistentData.Instance._Cash -= cost;
                _DecorManager.UnlockDecor(_CurrentSelected.GetDecorID());
                _DecorManager.SetEquippedDecor(_CurrentSelected);
                CurrentIsPurchased = true;
                _AvatarLogic._PurchaseSFX.Play();

                // The following Refresh hides the purchase container, so focus moves to the next
                // button to keep controller navigation on a visible control.
                if (EventSystem.current)
                    EventSystem.current.SetSelectedGameObject(_BtnNext.gameObject);

                Refresh();

                _AvatarLogic.OnSelectorChange();

                // Check the achievement for collecting all decors
                var achievementPanel = Object.FindObjectOfType<pcAppScene_Achievements>();
                // The achievements panel is looked up by type on each purchase, and the check is
                // skipped if no panel is found.
                if (achievementPanel)
                {
                    achievementPanel.CheckUnlockAllDecorsAchievement();
                }
            }
            else
            {
                _AvatarLogic._CantPurchaseSFX.Play();
            }
        }
    }
}
