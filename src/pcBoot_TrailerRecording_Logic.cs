/*
 * Builds a scene-picker menu and seeds a test setup. Awake clones a hidden button template once
 * per line of _LevelList, and each button loads the scene named on its label. Only the first time
 * any instance wakes in this process does it apply the starting cash, tool unlocks, maxed tool
 * stats and config switches chosen by the public flags. The toggle handlers reuse the same
 * levelling routine, and the quit handler exits the application.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.EventSystems;

public class pcBoot_TrailerRecording_Logic : MonoBehaviour
{
    public GameObject _LevelButtonTemplate;
    
    public List<pcPlayer_Tool_Base> _PlayerTools;

    [MultilineAttribute]
    public string _LevelList = "pcAppScene\r\npcApartment01\r\npcAirport\r\npcDiner\r\npcCoffeeShop\r\npcJapaneseClassroom\r\npcMuseum\r\npcBigApartment\r\npcCorporateOffice\r\npcDungeon\r\npcResearchFacility\r\npcCamping\r\npcMoon\r\npcCemetery\r\npcCastle01\r\npcRichMansion";
   
    // ---

    public int _StartCash = 2000;
    public bool _UnlockAllDecors = true;
    public bool _StartToolsMaxed = true;

    public bool _StartMusicOff = true;
    public bool _StartHUDOff = true;

    public bool _UnlockAllTools;

    // ---

    static bool sDidFirstSetup;

    void Awake()
    {
        Transform ButtonContaner = _LevelButtonTemplate.transform.parent;

        // The template is deactivated before cloning, so each clone starts inactive and is
        // switched on only after its label and listener are set.
        _LevelButtonTemplate.SetActive(false);

        // Splitting on the newline leaves a trailing carriage return on each entry of a CRLF list;
        // Trim removes it so the label and the scene name match.
        string[] LevelNameList = _LevelList.Split("\n");
        for (int Lp = 0; Lp < LevelNameList.Length; ++Lp)
        {
            string LevelName = LevelNameList[Lp].Trim();

            GameObject ButtonGO = Instantiate(_LevelButtonTemplate, ButtonContaner);
            Button Button = ButtonGO.GetComponent<Button>();
            Button.GetComponentInChildren<TextMeshProUGUI>(true).text = LevelName;

            // LevelName is declared inside the loop, so each listener captures its own name rather
            // than the last one.
            Button.onClick.AddListener(() => GoToLovel(LevelName));

            ButtonGO.SetActive(true);
        }

        // The flag is static, so it survives scene loads: coming back to this scene rebuilds the
        // buttons but doesn't reset cash or config again.
        if (!sDidFirstSetup)
        {
            sDidFirstSetup = true;

            pcPersistentData.Instance._Cash = _StartCash;

            if(_UnlockAllTools)
            {
                for (int Lp = 0; Lp < _PlayerTools.Count; ++Lp)
                {
                    if (_PlayerTools[Lp])
                    {
                        _PlayerTools[Lp].UnlockPermanently();
                    }
                }
            }

            if (_StartToolsMaxed)
            {
                SetToolsMaxed(true);
            }

            if (_StartMusicOff)
            {
                pcConfig.Instance.SetBool("AUDIO.DisableMusic", true);
            }

            if (_StartHUDOff)
            {
                pcConfig.Instance.SetBool("GAME.ShowHUD", false);
            }

            if (_UnlockAllDecors)
            {
                pcConfig.Instance.SetBool("GAME.UnlockAllDecors", true);
            }
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	void GoToLovel (string inLevel)
    {
        SceneManager.LoadScene(inLevel);
    }

    public void OnMaxOutToolsToggle(bool inIsIt)
    {
        SetToolsMaxed(inIsIt);
    }

    /// <summary>
    /// Sets every upgradable stat of each listed tool to its max level when inIsIt is true, or to
    /// level zero otherwise; null entries in _PlayerTools are skipped.
    /// </summary>
    void SetToolsMaxed(bool inIsIt)
    {
        Debug.Log("Setting tool max out: " + inIsIt.ToString());

        for (int Lp = 0; Lp < _PlayerTools.Count; ++Lp)
        {
            if (_PlayerTools[Lp])
            {
                pcPlayer_Tool_Base.CUpgradableStatFloat[] UpgradableStats = _PlayerTools[Lp].GetUpgradableStats();

                for (int Lp2 = 0; Lp2 < UpgradableStats.Length; ++Lp2)
                {
                    UpgradableStats[Lp2].SetLevel(inIsIt ? UpgradableStats[Lp2].GetMaxLevel() : 0);

                    Debug.Log("Changed " + _PlayerTools[Lp].name + " - " + UpgradableStats[Lp2]._ID + " to level " + UpgradableStats[Lp2].GetLevel());
                }
            }
        }
    }

    public void OnUnlockAllDecorsToggle(bool inIsIt)
    {
        pcConfig.Instance.SetBool("GAME.UnlockAllDecors", inIsIt);
    }

    public void OnQuitClick()
    {
        Application.Quit();
    }
}
