/*
 * Shows one tool in the tools screen. On first refresh, Init clones the upgrade row template up to
 * _UpgradeBoxCount and hides every row. Each RefreshValues call shows either the locked state or
 * the tool's name, icon, tinted background and one upgrade row per upgradable stat. A click on an
 * upgrade spends cash, raises the stat, plays a sound, broadcasts IToolUpgraded so
 * pcAppScene_Tools refreshes every box, and re-checks the max-out-tools achievement.
 */
using PC;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class pcAppScene_Tool_Box : MonoBehaviour
{
    public pcPlayer_Tool_Base _ManagedTool;
    
    [Header("Self References")]
    public GameObject _LockedIcon;
    public Image _imgToolIcon;
    public Image _imgToolIconBackground;
    public bool _imgToolIconBackgroundColorize = true;
    public float _imgToolIconBackgroundColorMul = 1.5f;

    public TextMeshProUGUI _txtToolName;

    private pcAppScene_Tools_Box_Upgrade[] _Upgrades;
    public int _UpgradeBoxCount = 3;
    public GameObject _UpgradeBox;

    [Header("Juice")]
    public PC.CAudioClipList _UpgradeSFX;
    public PC.CAudioClipList _UpgradeMaxedSFX;
    public PC.CAudioClipList _CantUpgradeSFX;

    private bool _HasInitiated = false;

    private void Init()
    {
        // The loop starts at 1 because the template itself is the first row. A count of 3 makes
        // two clones; a count of 0 or 1 makes none.
        for (int i = 1; i < _UpgradeBoxCount; i++)
        {
            GameObject newUpgradeBox =
                Instantiate(_UpgradeBox, _UpgradeBox.transform.parent);
        }

        // The rows are gathered and hidden here. RefreshUpgrade turns back on only the rows that
        // have a stat.
        _Upgrades =
            gameObject.GetComponentsInChildren<pcAppScene_Tools_Box_Upgrade>();

        for (int i = 0; i < _Upgrades.Length; i++)
        {
            _Upgrades[i].gameObject.SetActive(false);
        }

        _LockedIcon.gameObject.SetActive(false);
    }

    public void RefreshValues()
    {
        if (_HasInitiated == false)
        {
            _HasInitiated = true;
            Init();
        }

        // Locked tools show the locked icon, "?????" and no tool icon; their upgrade rows stay hidden
        // from Init.
        if (_ManagedTool.IsUnlocked() == false)
        {
            _LockedIcon.gameObject.SetActive(true);
            _imgToolIcon.gameObject.SetActive(false);
            _txtToolName.text = "?????";
        }
        else
        {
            _LockedIcon.gameObject.SetActive(false);
            _imgToolIcon.gameObject.SetActive(true);

            _imgToolIcon.sprite = _ManagedTool._DisplaySprite;
            _txtToolName.text = _ManagedTool.NameLocalized;

            if (_imgToolIconBackgroundColorize)
            {
                // The background uses the progress bar colour scaled up and fully opaque. With the
                // default 1.5, (0.4, 0.2, 0.6) becomes (0.6, 0.3, 0.9).
                _imgToolIconBackground.color = new Color(_ManagedTool._ProgressBarColor.r * _imgToolIconBackgroundColorMul,
                    _ManagedTool._ProgressBarColor.g * _imgToolIconBackgroundColorMul,
                    _ManagedTool._ProgressBarColor.b * _imgToolIconBackgroundColorMul, 1);
            }

            pcPlayer_Tool_Base.CUpgradableStatFloat[] stats =
                _ManagedTool.GetUpgradableStats();
            if (stats.Length > _Upgrades.Length)
            {
                Debug.LogError("pcAppScene_Tools_Box: Tool [" +
                               _ManagedTool.name +
                               "] has more upgradable stats than we allow (" +
                               _Upgrades.Length + ")");
            }

            // Each stat fills the row with the same index.
            for (int i = 0; i < stats.Length; i++)
            {
                RefreshUpgrade(_Upgrades[i], stats[i]);
            }
        }
    }

    private void RefreshUpgrade(pcAppScene_Tools_Box_Upgrade inBox,
        pcPlayer_Tool_Base.CUpgradableStatFloat inStat)
    {
        // The row name is looked up with the key "Tools_" plus the stat's ID.
        inBox._txtUpgradeName.text =
            pcCutsceneLinesLibrary.Instance.GetFirstLine("Tools_" +
                                                         inStat._ID);

        int level = inStat.GetLevel();
        int maxLevel = inStat.GetMaxLevel();

        // Old stars are cleared backwards, skipping the template. Each is unparented and hidden
        // before Destroy, which only takes effect at the end of the frame.
        for (int i = inBox._StarsRoot.childCount - 1; i >= 0; i--)
        {
            Transform child = inBox._StarsRoot.GetChild(i);

            if (child.gameObject == inBox._StartPrefab)
            {
                continue;
            }

            child.SetParent(null);
            child.gameObject.SetActive(false);

            Destroy(child.gameObject);
        }

        //Place our stars
        for (int i = 0; i <= maxLevel; i++)
        {
            // There are maxLevel + 1 stars, since index 0 counts too. Stars above the current
            // level get the not-upgraded sprite, so level 1 of 3 gives four stars with the first
            // two upgraded. Clones copy the template's inactive state, so each is switched on
            // below.
            GameObject star =
                Instantiate(inBox._StartPrefab, inBox._StarsRoot);

            if (i > level)
            {
                star.GetComponent<Image>().sprite =
                    inBox._StarNotUpgradedSprite;
            }

            star.SetActive(true);
        }

        if (inStat.IsAtMaxLevel() == false)
        {
            inBox._txtUpgradeCost.gameObject.SetActive(true);
            inBox._btnUpgrade.gameObject.SetActive(true);

            int cost = inStat.GetCostToUpgrade();
            inBox._txtUpgradeCost.text = "" + cost;

            // The sprite only signals whether the player can afford the upgrade. The button stays
            // clickable either way, and the click checks the cash again.
            if (cost <= pcPersistentData.Instance._Cash)
            {
                inBox._btnUpgrade.image.sprite = inBox._UpgradeButtonOK;
            }
            else
            {
                inBox._btnUpgrade.image.sprite = inBox._UpgradeButtonBad;
            }

            // Old listeners are cleared before each refresh adds a new one; otherwise listeners
            // would stack up and a single click would buy several levels.
            inBox._btnUpgrade.onClick.RemoveAllListeners();
            inBox._btnUpgrade.onClick.AddListener(() =>
            {
                UpgradeButtonClick(inStat);
            });
        }
        else
        {
            inBox._txtUpgradeCost.gameObject.SetActive(false);
            inBox._btnUpgrade.gameObject.SetActive(false);
            // At max level the cost and button are hidden and the click handler is removed.
            inBox._btnUpgrade.onClick.RemoveAllListeners();
        }

        inBox.gameObject.SetActive(true);
    }

    private void UpgradeButtonClick(
        pcPlayer_Tool_Base.CUpgradableStatFloat inStat)
    {
        // Level and cash are checked again at click time, because the values may have changed
        // since the row was drawn.
        if (!inStat.IsAtMaxLevel())
        {
            int cost = inStat.GetCostToUpgrade();
            if (cost <= pcPersistentData.Instance._Cash)
            {
                //Purchase
                pcPersistentData.Instance._Cash -= cost;

                //Increment the Upgrade!
                inStat.IncrementLevelIfAllowed();

                if (inStat.IsAtMaxLevel())
                {
                    _UpgradeMaxedSFX.Play();
                }
                else
                {
                    _UpgradeSFX.Play();
                }

                // Listeners registered with pcEventSystem for IToolUpgraded react here;
                // pcAppScene_Tools, while enabled, refreshes every box, which redraws this row.
                pcEventSystem
                    .Execute<pcAppScene_Tools.IToolUpgraded>(delegate(
                        pcAppScene_Tools.IToolUpgraded listener, BaseEventData data)
                    {
                        listener.OnToolUpgraded();
                    });

                
                // The achievement is re-checked after each purchase so that maxing out the last
                // tool unlocks it straight away.
                pcAppScene_Achievements ach = FindObjectOfType<pcAppScene_Achievements>();
                if (ach)
                {
                    ach.CheckMaxOutallToolsAchievement();
                }
            }
            else
            {
                // If the player cannot afford the upgrade, only a failure sound plays and nothing
                // changes.
                _CantUpgradeSFX.Play();
            }
        }
    }
}
