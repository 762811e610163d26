/*
 * Holds the references for one upgrade row, which pcAppScene_Tool_Box.RefreshUpgrade fills in.
 * Awake hides the star template when it sits directly under _StarsRoot, so the template never
 * shows as an extra star, while RefreshUpgrade switches on each clone itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class pcAppScene_Tools_Box_Upgrade : MonoBehaviour
{
    public TextMeshProUGUI _txtUpgradeName;
    public TextMeshProUGUI _txtUpgradeCost;

    public Transform _StarsRoot;
    public GameObject _StartPrefab;

    public Button _btnUpgrade;

    [Header("Sprite Swaps")]
    public Sprite _StarNotUpgradedSprite;
    public Sprite _UpgradeButtonOK;
    public Sprite _UpgradeButtonBad;

    private void Awake()
    {
        if (_StartPrefab.transform.parent == _StarsRoot)
        {
            _StartPrefab.SetActive(false);
        }
    }
}
