/*
 * Top bar that shows prestige once at Start and refreshes the cash label every frame.
 */
using PC;
using TMPro;
using UnityEngine;

public class pcAppScene_TopBar : MonoBehaviour
{
    public int _InitialPrestige = 5;

    public TextMeshProUGUI _txtMoney;
    public TextMeshProUGUI _txtPrestige;

    void Start()
    {
        // Prestige is the base value plus total earned stars. For example, 5 + 12 stars shows 13.
        _txtPrestige.text = (_InitialPrestige + pcPersistentData.Instance.GetTotalEarnedStars(false)).ToString();
    }

    void Update()
    {
        // Shows 0 when no persistent data instance exists.
        _txtMoney.text = pcPersistentData.Instance ? pcPersistentData.Instance._Cash.ToString() : "0";
    }
}
