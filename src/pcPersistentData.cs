/*
 * Holds the player's saved progress on one scene object: per-level records, tool unlocks and stat
 * levels, avatar choice, decor unlocks, cash and tutorial flags. It registers as a singleton in
 * Awake, early enough to claim the slot first, and Instance falls back to a scene search. Level
 * and tool-stat lookups lower-case IDs and create missing entries on demand. ResetAllProgress
 * replaces everything and notifies sibling components.
 */
using K;
using PC;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An order of -400 runs this Awake before scripts at the default order 0, so their Awake can
/// already see sInstance.
/// </summary>
[DefaultExecutionOrder(-400)]
public class pcPersistentData : MonoBehaviour
{
    public List<CLevelData> _Levels = new List<CLevelData>();
    public bool _HasCompletedTutorial = false;
    public bool _HasBeatenGame = false;

    [HeaderAttribute("Player Avatar")]
    public CPlayerAvatar _PlayerAvatar = new CPlayerAvatar();
    public List<string> _UnlockedDecors = new List<string>();
    public CToolInfo _Tools = new CToolInfo();
    public CAppScene _App = new CAppScene();

    [HeaderAttribute("Cleaning Up Stuff")]
    public int _Cash = 0;
    public int _TotalCashEarned = 0;
    public bool _PlayedAppIntroTutorial = false;
    public bool _PlayedStarsExplanationTutorial = false;
    public bool _PlayedCashSpendReminderTutorial = false;

    public bool IsNewGamePlus()
    {
        return _HasBeatenGame;
    }

    /// <summary>
    /// Case-insensitive lookup that never returns null: a miss appends a new record whose ID is the
    /// lower-cased input, so "Park01" creates "park01".
    /// </summary>
    public CLevelData GetLevelData(string inLevelID)
    {
        inLevelID = inLevelID.ToLower();
        for (int i = 0; i < _Levels.Count; i++)
        {
            if (_Levels[i]._LevelID.ToLower() == inLevelID)
            {
                return _Levels[i];
            }
        }

        Debug.Log("Creating new level data for " + inLevelID);
        var ld = new CLevelData();
        ld._LevelID = inLevelID;
        _Levels.Add(ld);

        return ld;
    }

    /// <summary>
    /// Wipes a level's record but keeps its beaten and tutorial flags, replacing it at the same
    /// index or appending it when absent. Also removes that level's quest data when
    /// pcQuestPersistentData exists.
    /// </summary>
    public CLevelData DeleteAndRecreateLevelData(string inLevelID)
    {
        int levelDataIndex = -1;
        bool isBeaten = false;
        bool isTutorial = false;

        inLevelID = inLevelID.ToLower();
        for (int i = 0; i < _Levels.Count; i++)
        {
            if (_Levels[i]._LevelID.ToLower() == inLevelID)
            {
                isBeaten = _Levels[i]._IsBeaten;
                isTutorial = _Levels[i]._IsTutorial;
                levelDataIndex = i;
                break;
            }
        }

        Debug.Log("Deleting and Re-Creating new level data for " + inLevelID +", was beaten: " + isBeaten);
        var ld = new CLevelData();
        ld._IsBeaten = isBeaten;
        ld._IsTutorial = isTutorial;
        ld._LevelID = inLevelID;
        if (levelDataIndex >= 0)
        {
            _Levels[levelDataIndex] = ld;
        }
        else
        {
            _Levels.Add(ld);
        }

        if (pcQuestPersistentData.Instance)
        {
            pcQuestPersistentData.Instance.DeleteQuestDataForLevel(inLevelID);
        }

        return ld;
    }

    public int GetLevelBeatenCount()
    {
        int count = 0;
        for (int i = 0; i < _Levels.Count; i++)
        {
            if (_Levels[i]._IsBeaten)
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Same count as GetLevelBeatenCount, but records flagged _IsTutorial are left out.
    /// </summary>
    public int GetLevelBeatenCount_ExcludeTutorial()
    {
        int count = 0;
        for (int i = 0; i < _Levels.Count; i++)
        {
            if (!_Levels[i]._IsTutorial && _Levels[i]._IsBeaten)
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Sums _StarsEarned over the records, skipping tutorial ones unless asked, then adds
    /// pcDebugSettings_CU.EditorEarnedStars to the total.
    /// </summary>
    public int GetTotalEarnedStars(bool inIncludeTutorial)
    {
        int stars = 0;

        for (int i = 0; i < _Levels.Count; i++)
        {
            if (inIncludeTutorial || !_Levels[i]._IsTutorial)
            {
                stars += _Levels[i]._StarsEarned;
            }
        }

        return stars + pcDebugSettings_CU.EditorEarnedStars;
    }

    /// <summary>
    /// Puts every field back to its declared default, then calls MsgResetAllProgress on each
    /// component of this GameObject; DontRequireReceiver avoids an error when none defines it.
    /// </summary>
    public void ResetAllProgress()
    {
        _HasCompletedTutorial = false;
        _HasBeatenGame = false;
        _PlayedAppIntroTutorial = false;
        _PlayedCashSpendReminderTutorial = false;
        _PlayedStarsExplanationTutorial = false;
        _Cash = 0;
        _TotalCashEarned = 0;
        _App = new pcPersistentData.CAppScene();
        _Tools = new pcPersistentData.CToolInfo();
        _UnlockedDecors.Clear();
        _PlayerAvatar = new pcPersistentData.CPlayerAvatar();
        _Levels.Clear();
        SendMessage("MsgResetAllProgress", SendMessageOptions.DontRequireReceiver);
    }

    #region Monobehavior 
    private void Awake()
    {
        // The first instance to wake keeps the slot. Any later copy deactivates its own GameObject
        // instead of being destroyed, so components beside it stop too.
        if (sInstance == null || sInstance == this)
        {
            Debug.Log("pcPersistentData Awakening!");
            sInstance = this;
        }
        else
        {
            Debug.Log("pcPersistentData duplicate - disabling self!");
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Only the registered instance clears sInstance, so destroying a deactivated duplicate leaves
    /// the slot alone.
    /// </summary>
    public void OnDestroy()
    {
        if (sInstance == this)
        {
            Debug.Log("Persistent Data destroying!");
            sInstance = null;
        }
    }
    #endregion

    #region Static
    public static bool HasInstance
    {
        get { return sInstance != null; }
    }

    /// <summary>
    /// Falls back to FindObjectOfType, which skips inactive objects, so a deactivated duplicate is
    /// never picked.
    /// </summary>
    public static pcPersistentData Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<pcPersistentData>();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Adds to both the spendable balance and the lifetime total. SubstractCash lowers only _Cash,
    /// so spending never reduces _TotalCashEarned.
    /// </summary>
    public void AddCash(int inAmount)
    {
        _Cash += inAmount;
        _TotalCashEarned += inAmount;
    }

    public void SubstractCash(int inAmount)
    {
        _Cash -= inAmount;
    }
    protected static pcPersistentData sInstance = null;
    #endregion



    #region helper classes

    [Serializable]
    public class CPlayerAvatar
    {
        public string _CurrentHat = "";
        public string _CurrentSkin = "";
    }

    [Serializable]
    public class CToolInfo
    {
        public bool _BroomUnlocked = true;
        public bool _VacuumUnlocked = true;
        public bool _SprayerUnlocked = false;
        public bool _MopUnlocked = false;
        public bool _AirFreshenerUnlocked = false;


        /// <summary>
        /// Adds an entry at level 0 for a lower-cased ID that has none; an existing entry is left
        /// as it is.
        /// </summary>
        public void CreateToolStatLevelIfDNE(string inID)
        {
            inID = inID.ToLower();

            for (int i = 0; i < _Levels.Count; i++)
            {
                // Stored IDs are compared exactly, so they match only because each method here
                // lower-cases the ID before adding it.
                if (_Levels[i].First == inID)
                {
                    return;
                }
            }

            _Levels.Add(new CPair<string, int>(inID, 0));
        }

        /// <summary>
        /// Returns 0 for an unknown ID either way; inAddIfDNE only decides whether a 0 entry is
        /// stored for it.
        /// </summary>
        public int GetToolStatLevel(string inID, bool inAddIfDNE = true)
        {
            inID = inID.ToLower();

            for (int i = 0; i < _Levels.Count; i++)
            {
                if (_Levels[i].First == inID)
                {
                    return _Levels[i].Second;
                }
            }

            if (inAddIfDNE)
            {
                _Levels.Add(new CPair<string, int>(inID, 0));
            }

            return 0;
        }

        public void SetToolStatLevel(string inID, int inValue)
        {
            inID = inID.ToLower();

            for (int i = 0; i < _Levels.Count; i++)
            {
                if (_Levels[i].First == inID)
                {
                    // Assigning Second through the list indexer compiles only for a reference
                    // type, so the stored pair itself is updated.
                    _Levels[i].Second = inValue;
                    return;
                }
            }

            _Levels.Add(new CPair<string, int>(inID, inValue));
        }

        public List<CPair<string, int>> _Levels = new List<CPair<string, int>>();
    }

    [Serializable]
    public class CAppScene
    {
        public int _LastAvailableDecors = 0;
    }

    #endregion
}
