/*
 * Shows one level on the app map. Init works out the locked, unlocked and beaten state from
 * persistent level data and cheat settings. RefreshMarker then draws the title, exactly one of
 * four state visuals, the title box colour and a row of star icons. Update keeps the selection
 * highlight in step with the EventSystem and handles a cheat key. OnActivateMarker asks the parent
 * pcAppScene_Map to open level select for unlocked markers only.
 */
using System.Diagnostics;
using PC;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;

public class pcAppScene_Map_Marker : MonoBehaviour
{
    public pcLevelDefinition _LevelDefinition;

    /// <summary>
    /// With no level definition, the game object's name serves as the ID.
    /// </summary>
    public string LevelID
    {
        get
        {
            if (!_LevelDefinition)
            {
                return gameObject.name;
            }

            return _LevelDefinition._LevelID;
        }
    }

    /// <summary>
    /// The values set in the inspector are the starting state. Init and the cheats only ever set
    /// these flags to true, never back to false.
    /// </summary>
    public bool _IsUnlocked = false;
    public bool _IsBeaten = false;
    public bool _IsBeatenFullyNGPlus = false;
    public bool _UnlockOnNewGamePlus = false;
    
    public bool IsSelected { get; private set; }

    [Header("Custom Icon")] 
    public Sprite _CustomIconSprite;

    [Header("Stars")] 
    public GameObject _StarsContainer;

    public GameObject _StarPrefab;
    public Sprite _StarNotEarnedSprite;

    [Header("Custom Scene to Load when activated")] 
    public string _CustomSceneName;
    public bool _CustomSceneSkipLoader;
    
    protected PC.CLevelData _LevelData;

    public PC.CLevelData LevelData
    {
        get { return _LevelData; }
    }

    protected bool _IsNewGamePlus;

    public bool IsNewGamePlus
    {
        get { return _IsNewGamePlus; }
    }

    protected bool _IsChangingLevel;

    [Header("Juice")] public PC.CAudioClipList _OnChangeLevelSFX;

    [Header("Setup the Marker")] public string _LocGroup = "AppMap";

    public TextMeshProUGUI _txtLevelTitle;

    public GameObject _SelectedVisual;

    public GameObject _LockedVisual;
    public GameObject _UnlockedVisual;
    public GameObject _BeatenVisual;
    public GameObject _BeatenFullyNGPlusVisual;
    public Image _BeatenFullyNGPlusVisual_Icon;
    public bool _ChangeTitleBoxColor = true;
    public Color _TitleBoxColor_Locked = Color.gray;
    public Color _TitleBoxColor_Unlocked = Color.yellow;
    public Color _TitleBoxColor_Beaten = Color.green;
    [Header("Title Box")] 
    public Image _imgTitleBox;

    [Header("title Box Enerlage")] 
    public bool _TitleBiggerIfLong = true;
    public int _TitleBiggerTextLength = 8;
    public float _TitleBiggerHeightMul = 2f;

    protected float _LastHighlight = -1f;

    private pcAppScene_Map _MapLogic;

    /// <summary>
    /// When false, Init reads no persistent data: the state comes only from the inspector flags,
    /// and DeleteLevelData refuses to run.
    /// </summary>
    public bool _GetStateFromLiveData = true;
    public bool CanDeleteLevelData
    {
        get { return _GetStateFromLiveData; }
    }

    void Awake()
    {
        Init();
    }

    private bool _HasInitted = false;

    /// <summary>
    /// The _HasInitted guard makes Init run once. That lets RefreshMarker call it safely whether or
    /// not Awake has already run.
    /// </summary>
    public void Init()
    {
        if (_HasInitted)
        {
            return;
        }
        
        _HasInitted = true;

        // The parent map is stored so OnActivateMarker can open the level select window.
        _MapLogic = gameObject.GetComponentInParent<pcAppScene_Map>();
        
        if (_GetStateFromLiveData)
        {
            _LevelData = pcPersistentData.Instance.GetLevelData(LevelID);
            _IsNewGamePlus = pcPersistentData.Instance.IsNewGamePlus();

            //Unlock any Level that is set to be unlocked on New Game Plus, or that was already played
            if (_UnlockOnNewGamePlus && _IsNewGamePlus)
            {
                // In this branch the saved beaten flag is not merged, so _IsBeaten keeps its
                // inspector value.
                _IsUnlocked = true;
            }
            else if (_LevelData != null)
            {
                _IsBeaten =  _IsBeaten || _LevelData._IsBeaten;
                
                // A level counts as unlocked once it is beaten or has been played at least once.
                if(_IsBeaten || _LevelData._PlayedTimesCount >= 1)
                {
                    _IsUnlocked = true;
                }
            }
        }

        // The star prefab is a hidden template. RefreshMarker activates each clone it makes.
        _StarPrefab.SetActive(false);

        if (_LevelDefinition == null)
        {
            Debug.LogError("Level Marker: " + gameObject.name + " has NULL LevelDefinition");
        }
        else
        {
            if (LevelID != _LevelDefinition._LevelID)
            {
                Debug.LogError("Level Marker: " + gameObject.name + " has LevelID [" + LevelID + "] that does not match LevelDefinition LevelID [" + _LevelDefinition._LevelID + "]");
            }
            
            _LevelDefinition.Verify();
        }

        // When cheats are allowed, the OVERWORLD.AllowPlayAll config entry unlocks every marker.
        if (pcEngineObject.ShouldAllowCheats() && pcConfig.Instance.GetBool("OVERWORLD.AllowPlayAll", false))
        {
            _IsUnlocked = true;
        }
    }

    public void Update()
    {
        if (pcEngineObject.ShouldAllowCheats() && Input.GetKeyUp(KeyCode.F9))
        {
            _IsUnlocked = true;
        }

        //Juice:
        if (_SelectedVisual)
        {
            // The highlight is shown only while this exact object is the EventSystem's current
            // selection.
            _SelectedVisual.SetActive(EventSystem.current.currentSelectedGameObject == gameObject);
        }
    }
    
    public void DeleteLevelData()
    {
        if (!_GetStateFromLiveData)
        {
            Debug.LogError("Level Marker [" + gameObject.name + "] trying to delete level data but _GetStateFromLiveData is false");
            return;
        }
        
        // Only _LevelData is replaced. The unlocked and beaten flags already set keep their
        // values, and Init will not run again to recompute them.
        _LevelData = pcPersistentData.Instance.DeleteAndRecreateLevelData(LevelID);
    }

    public void RefreshMarker()
    {
        Init();

        // Outside demo builds in New Game Plus, the star count comes from the definition instead.
        // For example, 3 available in the data and 5 in the definition shows 5 stars. With 3
        // earned, the marker is then not fully beaten.
        int maxStars = _LevelData._StarsAvailable;
        int starsEarned = _LevelData._StarsEarned;
        if (pcEngineObject.IsDemoBuild == false)
        {
            if (pcEngineObject.IsNewGamePlus)
            {
                maxStars = _LevelDefinition._MaxStars;
            }
        }

        //We want to show a fully Earned star on NG+ even when we didn't get a perfect score in the actual NG.
        _IsBeatenFullyNGPlus = _IsNewGamePlus && _LevelData._StarsEarned >= maxStars;

        //We're unlocked or beaten -> use full title
        if (_IsUnlocked)
        {
            // Locked markers instead show a placeholder title.
            _txtLevelTitle.text = _LevelDefinition.GetNameLocalized();
        }
        //We're locked -> ??? title
        else
        {
            _txtLevelTitle.text = "?????";
        }

        //Enlarge the Title if it's long
        if (_TitleBiggerIfLong && _txtLevelTitle && _txtLevelTitle.text.Length >= _TitleBiggerTextLength)
        {
            // The title's parent rect grows by the multiplier, for example from 40 to 80 high.
            // Clearing _TitleBiggerIfLong means later refreshes do not grow it again.
            RectTransform rt = _txtLevelTitle.transform.parent.GetComponent<RectTransform>();
            if (rt)
            {
                _TitleBiggerIfLong = false;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.sizeDelta.y * _TitleBiggerHeightMul);
                _txtLevelTitle.enableWordWrapping = true;
            }
        }

        // Exactly one of these four visuals is active. Beaten markers show one of the two beaten
        // visuals, even if they are not flagged unlocked.
        _LockedVisual.gameObject.SetActive(_IsBeaten == false && _IsUnlocked == false);
        _UnlockedVisual.gameObject.SetActive(_IsBeaten == false && _IsUnlocked == true);
        _BeatenVisual.gameObject.SetActive(_IsBeaten == true && _IsBeatenFullyNGPlus == false);
        _BeatenFullyNGPlusVisual.gameObject.SetActive(_IsBeaten == true && _IsBeatenFullyNGPlus == true);

        if (_CustomIconSprite)
        {
            // The custom sprite goes on the first Image found under each state visual, plus the
            // separate New Game Plus icon.
            _LockedVisual.GetComponentInChildren<Image>().sprite = _CustomIconSprite;
            _UnlockedVisual.GetComponentInChildren<Image>().sprite = _CustomIconSprite;
            _BeatenVisual.GetComponentInChildren<Image>().sprite = _CustomIconSprite;
            _BeatenFullyNGPlusVisual_Icon.sprite = _CustomIconSprite;
        }

        if (_ChangeTitleBoxColor)
        {
            if (_IsUnlocked == false) //Locked
            {
                _imgTitleBox.color = _TitleBoxColor_Locked;
            }
            else //Unlocked and/or beaten
            {
                // In New Game Plus, only a full star count gets the beaten colour. In a normal
                // game, beating the level is enough.
                if ((_IsNewGamePlus && _IsBeatenFullyNGPlus) || (_IsNewGamePlus == false && _IsBeaten))
                {
                    _imgTitleBox.color = _TitleBoxColor_Beaten;
                }
                else
                {
                    _imgTitleBox.color = _TitleBoxColor_Unlocked;
                }
            }
        }

        //Create Our Stars
        if (maxStars <= 0)
        {
            // With no stars to show, the container is hidden and the method returns before
            // clearing or placing any stars.
            _StarsContainer.SetActive(false);
            return;
        }

        _StarsContainer.SetActive(true);
        // Stars are placed under the template's own parent, and cleared from there too.
        Transform starParent =  _StarPrefab.transform.parent;

        //Clear existing
        for (int i = starParent.childCount - 1; i >= 0; i--)
        {
            // Children are walked backwards and the template is skipped. Each old star is
            // unparented and hidden first, because Destroy only takes effect at the end of the
            // frame; otherwise the old stars would sit beside the new ones until then.
            Transform child = starParent.GetChild(i);
            
            if (child.gameObject == _StarPrefab)
            {
                continue;
            }
            
            child.SetParent(null);
            child.gameObject.SetActive(false);

            Destroy(child.gameObject);
        }

        //Place our stars
        for (int i = 0; i < maxStars; i++)
        {
            // Clones start inactive like the template, so each one is switched on below. Stars at
            // or past the earned count get the not-earned sprite: with 3 stars and 1 earned, one
            // keeps the template sprite and two are swapped.
            GameObject star = Instantiate(_StarPrefab, starParent);

            if (i >= starsEarned)
            {
                star.GetComponent<Image>().sprite = _StarNotEarnedSprite;
            }

            star.SetActive(true);
        }
    }

    public void OnActivateMarker()
    {
        // Locked markers ignore activation.
        if (_IsUnlocked)
        {
            _MapLogic.ShowLevelSelectWindow(this);
        }
    }
}
