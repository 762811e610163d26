/*
 * Builds a grid of decor buttons, hats or skins depending on _Type, by cloning a hidden template
 * button under that template's parent. GenerateButtons removes the old clones, then adds one
 * empty-decor button followed by one button per decor in the decor manager's list, and only the
 * first _DecorCountToShow of those get no locked overlay. RefreshButtons recolors each button's
 * background from the manager's equipped and unlocked state, and it generates the buttons first if
 * none exist yet. Visibility is fixed only when buttons are created, so a new count from
 * SetDecorCountToShow needs Refresh(true) to show up.
 */
using K;
using PC;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 108

// Handles the avatar UI for building up the droppable decorations, like pirate hat and skins
// Roles: 
// Scrolls through list of hat/skin options
// GUI with button and description
// Interface with Decor manager

public class pcAppScene_Avatar_DecorListing : MonoBehaviour
{
    public enum EType
    {
        Hats,
        Skins,
    }

    [System.Serializable]
    public class CButton
    {
        public IDecorDefinition _Decor;
        public Button _Button;
        public bool _IsVisible;
        public bool _IsUnlocked;
    }

    public EType _Type;
    public GameObject _ButtonPrefab;
    private Transform _ButtonsRoot;
    private List<CButton> _Buttons = new List<CButton>();
    private pcDecorManager _DecorManager;
    private pcAppScene_Avatar _AvatarLogic;

    private Sprite _DefaultButtonSprite;

    public Sprite _DecorEquippedBakgroundSprite;
    public Sprite _DecorUnlockedBakgroundSprite;

    /// <summary>
    /// Number of decors, counted from the start of the list, that are built without the locked
    /// overlay; the empty-decor button is always built visible.
    /// </summary>
    private int _DecorCountToShow = 1;

    public void SetDecorCountToShow(int inCount)
    {
        _DecorCountToShow = inCount;
    }

    private void Awake()
    {
        _AvatarLogic = GetComponentInParent<pcAppScene_Avatar>();

        // The template's own parent becomes the container for the clones, and the template itself
        // is hidden so that only the clones appear.
        _ButtonsRoot = _ButtonPrefab.transform.parent;
        _ButtonPrefab.gameObject.SetActive(false);
        _DefaultButtonSprite = _ButtonPrefab.GetComponent<Button>().image.sprite;

        _DecorManager = Object.FindAnyObjectByType<pcDecorManager>();
    }

    public void Refresh(bool inForceRebuildButtons = false)
    {
        if (inForceRebuildButtons)
        {
            GenerateButtons();
        }
        RefreshButtons();
    }

    private void RefreshButtons()
    {
        // Either the config flag or the editor debug flag makes every decor count as unlocked.
        bool unlockAll = pcConfig.Instance.GetBool("GAME.UnlockAllDecors", false) || pcDebugSettings_CU.EditorUnlockAllDecors;

        if (_Buttons.Count == 0)
            GenerateButtons();

        for (int i = 0; i < _Buttons.Count; ++i)
        {
            var buttonInfo = _Buttons[i];

            string id = buttonInfo._Decor != null ? buttonInfo._Decor.GetDecorID() : "";
            bool unlocked = unlockAll || id == null || _DecorManager.IsDecorUnlocked(id);

            // Equipped takes priority over unlocked. A locked, unequipped decor keeps whatever
            // sprite it already has, which on a fresh clone is the template's sprite.
            if (_DecorManager.IsDecorEquipped(buttonInfo._Decor))
            {
                buttonInfo._Button.image.sprite = _DecorEquippedBakgroundSprite;
            }
            else if (unlocked || buttonInfo._Decor == null)
            {
                buttonInfo._Button.image.sprite = _DecorUnlockedBakgroundSprite;
            }

            buttonInfo._IsUnlocked = unlocked;
        }
    }

    public void OnButtonClicked(CButton inButton)
    {
    }

    private void GenerateButtons()
    {
        if (_ButtonsRoot == null)
            return;

        // Destroy all previous buttons
        for (int i = _ButtonsRoot.childCount - 1; i >= 0; --i)
        {
            // The loop runs backward so that detaching a child does not shift the indices still to
            // be visited.
            Transform child = _ButtonsRoot.GetChild(i);
            // The template is skipped so that later rebuilds still have a source to clone.
            if (child.gameObject != _ButtonPrefab)
            {
                // Destroy only takes effect at the end of the frame, so the clone is detached and
                // disabled first to drop it from the container right away.
                child.SetParent(null);
                child.gameObject.SetActive(false);
                Object.Destroy(child.gameObject);
            }
        }

        _Buttons.Clear();
        if (_Type == EType.Hats)
        {
            // Add null hat
            AddButton(null, true);

            // Example: with three hats and a show count of 2, the buttons are empty, hat 0 and hat
            // 1 shown normally, and hat 2 with its locked overlay.
            var hats = _DecorManager._DecorList._Hats;
            for (int i = 0; i < hats.Count; ++i)
            {
                var hat = hats[i];
                bool visible = i < _DecorCountToShow;
                AddButton(hat, visible);
            }
        }
        else if (_Type == EType.Skins)
        {
            // No Skin
            AddButton(null, true);

            var skins = _DecorManager._DecorList._Skins;
            for (int i = 0; i < skins.Count; ++i)
            {
                var skin = skins[i];
                bool visible = i < _DecorCountToShow;
                AddButton(skin, visible);
            }
        }
    }

    private void AddButton(IDecorDefinition inDecor, bool isVisible)
    {
        var newButtonItem = Instantiate(_ButtonPrefab, _ButtonsRoot);

        var imgIcon = newButtonItem.GetChildComponentRecursive<Image>("imgIcon");
        if (imgIcon)
        {
            if (inDecor == null)
            {
                imgIcon.gameObject.SetActive(false);
            }
            else
            {
                imgIcon.sprite = inDecor.GetPreviewSprite();
            }
        }

        var txtCost = newButtonItem.GetChildComponentRecursive<TextMeshProUGUI>("txtText");
        if (txtCost)
        {
            // Shows the button's position in _Buttons before it is added. The empty button takes
            // index 0, so the first decor reads 1, the second 2, and so on.
            txtCost.text = inDecor == null
                ? ""
                : _Buttons.Count.ToString();
        }

        // Show the "locked" game object on decors that are not visible yet
        var txtLocked = newButtonItem.GetGameObjectChildRecursive("Locked");
        if (txtLocked)
        {
            // The overlay depends only on the show count, not on whether the decor is unlocked.
            txtLocked.SetActive(!isVisible);
        }

        var button = newButtonItem.GetComponent<Button>();
        newButtonItem.SetActive(true);

        CButton buttonInfo = new CButton();
        buttonInfo._Button = button;
        buttonInfo._Decor = inDecor;
        buttonInfo._IsVisible = isVisible;

        _Buttons.Add(buttonInfo);
        // The lambda captures this call's buttonInfo, so each button passes its own entry to
        // OnButtonClicked.
        buttonInfo._Button.onClick.AddListener(() => OnButtonClicked(buttonInfo));
    }
}
