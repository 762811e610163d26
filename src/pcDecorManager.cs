using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

// Loads all decor data from resources and deals with picking up and spawning decor objects in the scene
[DefaultExecutionOrder(-500)]
public class pcDecorManager : MonoBehaviour {

  /// <summary>
  /// Source of the hat and skin definitions; Start reads both lists, so it must be assigned before
  /// Start runs.
  /// </summary>
  public pcDecor_DecorList _DecorList;

  // Other Decor visuals:
  [Header("Unlock Screen")]
  public Canvas   _myDecorUnlockScreen;                             // screen to show when the player unlocks a new decor
  /// <summary>
  /// Found in Awake from the unlock screen's children; Update checks its layer 0 state to decide
  /// when to hide the screen.
  /// </summary>
  protected Animator _myDecorUnlockScreenAnimator;
  protected TextMeshProUGUI _myDecorUnlockScreen_Name;
  protected TextMeshProUGUI _myDecorUnlockScreen_Desc;
  protected UnityEngine.UI.Image  _myDecorUnlockScreen_PreviewSprite;
  public PC.CAudioSourceChild _UnlockDecorFanfare2;                 // fanfare sound to play when the player unlocks a new decor
  public GameObject _myDecorUnlockScreen_UnlockedText;

  // Debug and Validation
  [Header("Debug and Validation")]
  public bool _EditorUnlockAll;                                     // for every decor defined in this manager, unlock it for the player?

  /// <summary>
  /// Text keys are built as prefix + lowercase ID + "_Name" or "_Desc", e.g. "Decor_tophat_Name".
  /// </summary>
  protected const string cDecorNamePrefix = "Decor_";               // prefix for Decor ID/Keys in text data files

  // Scarf Colors - DEPRECATED
  [Header("Scarf Colors")]
  public Color[] _ScarfColors = new Color[] { new Color(0.9063314f, 0.5203869f, 0.1070793f, 0f), new Color(0.9063314f, 0.5203869f, 0.1070793f, 1f) };

  public bool _VerifyTextDescExists = true;                          // set to false after all perks are completed and verifioed (don't need this being done every gameplay session until we add new items!)

  // ------------------------------

  // DECOR MANAGEMENT:       keeps track of decors, provides info, and handles unlocking the ones for the player
  //  Decors are referred to by their GameObject name: these are also their Locatization Text keys, data, etc.
  //  This namespace ALWAYS needs to be LOWER CASE (for now)

  protected List<string> _HatIDs         = new List<string>();      // Possible Hats
  /// <summary>
  /// Rebuilt from persistent data by RefreshUnlockedList, so it only holds IDs that also appear in
  /// _HatIDs.
  /// </summary>
  protected List<string> _UnlockedHatIDs = new List<string>();      // List of Unlocked Hats - should always be same ca unlocked collectible items in persistent data
  protected List<string> _SkinIDs        = new List<string>();      // Possible Skins
  protected List<string> _UnlockedSkinIDs = new List<string>();     // List of Unlocked Skins

  /// <summary>
  /// Awake looks up the unlock screen's child parts and hides the screen before any Start can show
  /// it.
  /// </summary>
  private bool _NeedsUpdateAfterGameCoreLoad = true;

  // ------------------------------

  private void Awake() {
    if (_myDecorUnlockScreen) {
      _myDecorUnlockScreenAnimator = _myDecorUnlockScreen.GetComponentInChildren<Animator>();
      _myDecorUnlockScreen_Name = _myDecorUnlockScreen.gameObject.GetChildComponentRecursive<TextMeshProUGUI>("DecorName");
      _myDecorUnlockScreen_Desc = _myDecorUnlockScreen.gameObject.GetChildComponentRecursive<TextMeshProUGUI>("DecorDesc");
      _myDecorUnlockScreen_PreviewSprite = _myDecorUnlockScreen.gameObject.GetChildComponentRecursive<UnityEngine.UI.Image>("DecorSprite");
      _myDecorUnlockScreen.gameObject.SetActive(false);
    }
  }


  /// <summary>
  /// Runs after pcDecor_DecorList has refreshed its hats, so the IDs gathered here match the
  /// scene's hat children.
  /// </summary>
  public void Start() {

    // Unlock Answer Screen Sounds:
    _UnlockDecorFanfare2.Create(this, "FanfareSFX");

    // Update IDs and gather decor info :  Collect up all the valid Hat and Skin GameObjects
    _DecorList.RefreshHatList();    // make sure our decor list is up to date with everything 
    // Hat IDs are lowercased here because every lookup lowercases its input before comparing.
    for (int h = 0; h < _DecorList._Hats.Count; h++)
      _HatIDs.Add(_DecorList._Hats[h].name.ToLower());
    for (int s = 0; s < _DecorList._Skins.Count; s++)
      _SkinIDs.Add(_DecorList._Skins[s].DecorID);

    // Has to run after both ID lists are filled, because it only keeps IDs found in those lists.
    RefreshUnlockedList();    // update arrays with list of Unlocked Hats and Skins


    // Looks up each decor's name and description keys once, so any lookup problems show up at
    // startup and not when the unlock screen first opens.
    if (_VerifyTextDescExists) {
      UnityEngine.Debug.Log("Verfiying Decor Names and Descriptions...");
      for (int h = 0; h < _HatIDs.Count; h++)
        VerifyDecorNameAndDescriptionExist(_HatIDs[h]);
      for (int s = 0; s < _SkinIDs.Count; s++)
        VerifyDecorNameAndDescriptionExist(_SkinIDs[s]);
    }
    
    // For Arabic the "unlocked" text object is hidden and only the name and description stay
    // visible.
    if (pcLocalizer.Instance && pcLocalizer.Instance.IsArabic() && _myDecorUnlockScreen && _myDecorUnlockScreen_UnlockedText)
        _myDecorUnlockScreen_UnlockedText.gameObject.SetActive(false);
  }


  private void Update()
  {
    if(_myDecorUnlockScreen && _myDecorUnlockScreen.gameObject.activeSelf)
    {
      // Hides the screen once layer 0's animation has played through (normalizedTime 1.0 is one
      // full pass), so the screen shows for exactly one playthrough.
      if(_myDecorUnlockScreenAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
      {
        _myDecorUnlockScreen.gameObject.SetActive(false);
      }
    }
  }
  
  
  public bool IsDecorUnlocked(string inID) {
    // If all decors cheat is enabled, all decors are considered unlocked
    var config = pcConfig.Instance;
    // With cheats allowed and CHEATS.AllDecors set, every ID counts as unlocked, including IDs
    // that match no decor.
    if (pcEngineObject.ShouldAllowCheats() && config.GetBool("CHEATS.AllDecors",false))
        return true;
    // Standard unlock check
    inID = inID.ToLower();
    // Persistent unlocks are stored in lowercase, so the ID is lowercased before this check.
    return pcPersistentData.Instance._UnlockedDecors.Contains(inID);
  }

  public bool IsDecorUnlocked(IDecorDefinition inDecor) {
    if (inDecor == null) return false;
    return IsDecorUnlocked(inDecor.GetDecorID());
  }

  public bool IsDecorEquipped(IDecorDefinition inDecor) {
    if (inDecor == null) return false;
    string inID = inDecor.GetDecorID().ToLower();
    var type = inDecor.GetDecorType();
    switch (type) {
      // Both sides are lowercased, so a saved ID with different casing still counts as equipped.
      case EDecorType.Hat:  return pcPersistentData.Instance._PlayerAvatar._CurrentHat.ToLower() == inID;
      case EDecorType.Skin: return pcPersistentData.Instance._PlayerAvatar._CurrentSkin.ToLower() == inID;
    }
    return false;
  }

  // Unlock a given collectible and all it's data (for the current session and player profile save data). Also refresh any neccessary lists
  public void UnlockDecor(string inID) {
    Debug.Log("Unlocking Decor: " + inID + " with " + pcPersistentData.Instance._UnlockedDecors.Count + " total unlocks and " + _UnlockedHatIDs.Count + " hats and " + _UnlockedSkinIDs.Count + " skins.");
    inID = inID.ToLower();
    // Skips IDs that are already stored, so persistent data never holds duplicates and the refresh
    // runs only when something changed.
    if (!pcPersistentData.Instance._UnlockedDecors.Contains(inID)) {
      pcPersistentData.Instance._UnlockedDecors.Add(inID);
      // An ID that is no hat or skin is still saved here, but it never shows up in the unlocked
      // hat or skin lists.
      RefreshUnlockedList();
    }
  }
  


  // Returns true is a Decor collectible exists with a given ID:
  public bool DoesDecorExist(string inID) {
    inID = inID.ToLower();
    // Callers may pass any casing; both ID lists hold lowercase IDs.
    return _HatIDs.Contains(inID) || _SkinIDs.Contains(inID);
  }

  // helper functions to make clients not need to know info about my different decor types
  public bool IsDecorAHat(string inID) {
    return _HatIDs.Contains(inID.ToLower());
  }
  public bool IsDecorASkin(string inID) {
    return _SkinIDs.Contains(inID.ToLower());
  }


  // Update our cashed lists unlocked hats and skins (for quick reference) from persistent game data
  public void RefreshUnlockedList() {

    // Use some shortcuts to check
    var unlocked = pcPersistentData.Instance._UnlockedDecors;  // always LOWERCASE

    // Both lists are rebuilt from scratch each call, so unlocks removed from persistent data
    // disappear here too.
    _UnlockedHatIDs.Clear();
    _UnlockedSkinIDs.Clear();


    // Goes through IsDecorUnlocked, so while the all-decors cheat is on, every hat and skin lands
    // in these lists.
    for (int h = 0; h < _HatIDs.Count; h++)
      if (IsDecorUnlocked(_HatIDs[h]) && !_UnlockedHatIDs.Contains(_HatIDs[h]))
        _UnlockedHatIDs.Add(_HatIDs[h]);
    for (int s = 0; s < _SkinIDs.Count; s++)
      if (IsDecorUnlocked(_SkinIDs[s]) && !_UnlockedSkinIDs.Contains(_SkinIDs[s]))
        _UnlockedSkinIDs.Add(_SkinIDs[s]);

    Debug.Log("Unlocked Decors Refreshed with " + _UnlockedHatIDs.Count + " hats and " + _UnlockedSkinIDs.Count + " skins.");
  }

  public void UnlockAllDecors() {
    Debug.Log("Unlocking ALL decors");
    // Overwrites any unlocks that match no known decor, then stores every hat and skin ID in
    // lowercase.
    pcPersistentData.Instance._UnlockedDecors.Clear();
    for (int h = 0; h < _HatIDs.Count; h++)
      pcPersistentData.Instance._UnlockedDecors.Add(_HatIDs[h]);
    for (int s = 0; s < _SkinIDs.Count; s++)
      pcPersistentData.Instance._UnlockedDecors.Add(_SkinIDs[s]);
    RefreshUnlockedList();
  }

  public bool AreAllDecorsUnlocked() {
    // Uses >= because the unlocked lists are subsets of the ID lists, so they can only be equal in
    // size at most.
    return _UnlockedHatIDs.Count >= _HatIDs.Count && _UnlockedSkinIDs.Count >= _SkinIDs.Count;
  }
  
	
	// 'Current' Managemnet Functions -----------------------------------------------------
	
  // retrieve the ID of the currently equipped hat. null if there isn't one
	public string GetEquippedHatID() {
    // An empty string counts as "no hat" and comes back as null.
    if (!string.IsNullOrEmpty(pcPersistentData.Instance._PlayerAvatar._CurrentHat))
      return pcPersistentData.Instance._PlayerAvatar._CurrentHat.ToLower();
    else
      return null;
	}
	
  // deprecated...
  public int GetEquippedHatIndex() {
    string inID = GetEquippedHatID();
    if (!string.IsNullOrEmpty(inID)) {
      // Index into _DecorList._Hats, which has the same order as _HatIDs.
      for (int h = 0; h < _DecorList._Hats.Count; h++) {
        if (_DecorList._Hats[h].GetDecorID().ToLower() == inID)
          return h;
      }
    }

    return -1;
  }
	
  // Retrieve the currently equipped hat itself, null if there is none
	public pcDecor_HatDefinition GetEquippedHat() {
    string inID = GetEquippedHatID();
    if (!string.IsNullOrEmpty(inID)) {
      for (int h = 0; h < _DecorList._Hats.Count; h++) {
        if (_DecorList._Hats[h].GetDecorID().ToLower() == inID)
          return _DecorList._Hats[h];
      }
    }

    return null;
  }



  public string GetEquippedSkinID() {
    if (!string.IsNullOrEmpty(pcPersistentData.Instance._PlayerAvatar._CurrentSkin))
      return pcPersistentData.Instance._PlayerAvatar._CurrentSkin.ToLower();
    else
      return null;
  }

  // deprecated...
  public int GetEquippedSkinIndex() {
    string inID = GetEquippedSkinID();
    if (!string.IsNullOrEmpty(inID)) {
      for (int h = 0; h < _DecorList._Skins.Count; h++) {
        if (_DecorList._Skins[h].GetDecorID().ToLower() == inID)
          return h;
      }
    }

    return -1;
  }
  
  // Retrieve the currently equipped skin itself, null if there is none
  public pcDecor_SkinDefinitionScriptableObject GetEquippedSkin() {
    string inID = GetEquippedSkinID();
    if (!string.IsNullOrEmpty(inID)) {
      for (int h = 0; h < _DecorList._Skins.Count; h++) {
        if (_DecorList._Skins[h].GetDecorID().ToLower() == inID)
          return _DecorList._Skins[h];
      }
    }

    return null;
  }



  // Decor Change Management:  -------------
  //    All decor changes write to persitent data, then send an OnPlayerDecorChanged to notify listening objects to refresh their visuals


  public void AdvanceCurrentPlayerHat(bool inForward = true) {
    string currHat = pcPersistentData.Instance._PlayerAvatar._CurrentHat;
    int index = -1;
    // The saved hat ID is compared without lowercasing; if its casing differs, index stays -1 and
    // cycling starts again from the first unlocked hat.
    for (int i = 0; i < _UnlockedHatIDs.Count; i++) {
      if (_UnlockedHatIDs[i] == currHat) {
        index = i; break;
      }
    }

    // advance:
    index += inForward ? 1 : -1;

    // overflow/underflow controls:
    if (index >= _UnlockedHatIDs.Count)
      index = -1;  // -1 here will set the hat to nothing
    else if (index < -1)
      index = _UnlockedHatIDs.Count - 1;

    // Cycling order is none, first, ..., last, none. For example, with 3 unlocked hats, going
    // forward from index 2 gives -1, which means no hat.
    pcPersistentData.Instance._PlayerAvatar._CurrentHat = index < 0 ? "" : _UnlockedHatIDs[index];

    // Execute changes for IEquippedDecorChanged to all the monobehaviours that need to refresh what they should look like
    pcEventSystem.Execute<ICurrentPlayerDecorChanged>((e, d) => e.OnPlayerDecorChanged(true, false));
  }

  public void SetEquippedDecor(IDecorDefinition inDecor) {
    if (inDecor == null) {
      UnityEngine.Debug.LogError("pcDecorManager: Trying to equip NULL Decor");
      return;
    }

    var decorType = inDecor.GetDecorType();
    switch (decorType) {
      // A hat definition that is not a pcDecor_HatDefinition becomes null after the "as" cast, and
      // that null unequips the hat.
      case EDecorType.Hat   : SetEquippedHat(inDecor as pcDecor_HatDefinition); break;
      case EDecorType.Skin  : SetEquippedSkin(inDecor as pcDecor_SkinDefinitionScriptableObject); break;
      default: {
        UnityEngine.Debug.LogError("pcDecorManager: Trying to equip decor of unknwo type: " + inDecor.GetDecorID() + " [" + inDecor.GetDecorType() + "]");
      } break;
    }
  }

  // store the given hat as the equipped one and notify listeners
  public void SetEquippedHat(pcDecor_HatDefinition inHat) {
    // Passing null stores "" and so unequips the hat. Only the hat-changed flag is raised.
    pcPersistentData.Instance._PlayerAvatar._CurrentHat = inHat ? inHat.DecorID : "";
    pcEventSystem.Execute<ICurrentPlayerDecorChanged>((e, d) => e.OnPlayerDecorChanged(true, false));
  }




  // deprecated function :
  public void AdvanceCurrentPlayerSkin(bool inForward = true) {
    string currSkin = pcPersistentData.Instance._PlayerAvatar._CurrentSkin;
    int index = -1;
    for (int i = 0; i < _UnlockedSkinIDs.Count; i++) {
      if (_UnlockedSkinIDs[i] == currSkin) {
        index = i; break;
      }
    }

    // advance:
    index += inForward ? 1 : -1;

    // overflow/underflow controls:
    if (index >= _UnlockedSkinIDs.Count)
      index = -1;  // -1 here will set the skin to nothing
    else if (index < -1)
      index = _UnlockedSkinIDs.Count - 1;

    // Cycling order is none, first, ..., last, none, the same as for hats. Only the skin-changed
    // flag is raised.
    pcPersistentData.Instance._PlayerAvatar._CurrentSkin = index < 0 ? "" : _UnlockedSkinIDs[index];

    // Execute changes for IEquippedDecorChanged to all the monobehaviours that need to refresh what they should look like
    pcEventSystem.Execute<ICurrentPlayerDecorChanged>((e, d) => e.OnPlayerDecorChanged(false, true));
  }

  public void SetEquippedSkin(pcDecor_SkinDefinitionScriptableObject inSkin) {
    pcPersistentData.Instance._PlayerAvatar._CurrentSkin = inSkin ? inSkin.DecorID : "";
    pcEventSystem.Execute<ICurrentPlayerDecorChanged>((e, d) => e.OnPlayerDecorChanged(false, true));
  }


  // Decor Unlock screen Management:
  public void ShowUnlockScreen(string inDecorID) {
    // Activated first; Update hides it again once its animation ends. The canvas must be assigned
    // before this is called.
    _myDecorUnlockScreen.gameObject.SetActive(true);

    // Fill ui with info:
    string name, desc;
    GetDecorNameAndDescription(inDecorID, out name, out desc);
    Sprite decorSprite = GetDecorPreviewSprite(inDecorID);

    if(_myDecorUnlockScreen_Name)
      _myDecorUnlockScreen_Name.text = name;
    if(_myDecorUnlockScreen_Desc)
      _myDecorUnlockScreen_Desc.text = desc;
    if(_myDecorUnlockScreen_PreviewSprite)
      _myDecorUnlockScreen_PreviewSprite.sprite = decorSprite;

    if (_UnlockDecorFanfare2 != null)
        _UnlockDecorFanfare2.Play();
  }



  // Decor Name and Description retrieval from localized text!
  public static void GetDecorNameAndDescription(string inID, out string oName, out string oDesc) {

    // A null or empty ID falls back to the default name and description keys.
    if (string.IsNullOrEmpty(inID)) {
      oName = pcCutsceneLinesLibrary.Instance.GetFirstLine("Decor_Default_Name");
      oDesc = pcCutsceneLinesLibrary.Instance.GetFirstLine("Decor_Default_Desc");
      return;
    }
    
    inID = inID.ToLower();
    oName = pcCutsceneLinesLibrary.Instance.GetFirstLine(cDecorNamePrefix + inID + "_Name");
    oDesc = pcCutsceneLinesLibrary.Instance.GetFirstLine(cDecorNamePrefix + inID + "_Desc");
  }

  // vrify that every decor has text entries
  public static void VerifyDecorNameAndDescriptionExist(string inID) {
    pcCutsceneLinesLibrary.Instance.GetFirstLine(cDecorNamePrefix + inID + "_Name");
    pcCutsceneLinesLibrary.Instance.GetFirstLine(cDecorNamePrefix + inID + "_Desc");
  }


  // Decor Preview GUI sprite management:
  public Sprite GetDecorPreviewSprite(string inID) {

    // Skins are checked before hats, so if an ID is in both lists the skin's sprite is returned.
    inID = inID.ToLower();
    if(_SkinIDs.Contains(inID))
    {
      for (int i = 0; i < _DecorList._Skins.Count; i++) {
        if(_DecorList._Skins[i].DecorID == inID)  
          return _DecorList._Skins[i]._PreviewSprite;
      }
    }else if(_HatIDs.Contains(inID))
    {
      for (int i = 0; i < _DecorList._Hats.Count; i++) {
        if(_DecorList._Hats[i].DecorID == inID)
          return _DecorList._Hats[i]._PreviewSprite;
      }
    }

    // Also reached when the ID is known but no definition with a matching DecorID is found in the
    // lists.
    Debug.LogError("Could not find Preview Sprite for Decor ID: " + inID);

    return null;
  }

  



  // Counters and unlock counts:
  public int GetTotalHatsCount()        { return _HatIDs.Count; }
  public int GetUnlockedHatCount()      { return _UnlockedHatIDs.Count; }

  public int GetTotalSkinsCount()       { return _SkinIDs.Count; }
  public int GetUnlockedSkinsCount()    { return _UnlockedSkinIDs.Count; }

  public bool HasUnlockedAllHats() {
    return _UnlockedHatIDs.Count >= _HatIDs.Count;
  }
  public bool HasUnlockedAllSkins() {
    return _UnlockedSkinIDs.Count >= _SkinIDs.Count;
  }
}
