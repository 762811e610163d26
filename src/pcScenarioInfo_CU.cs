/*
 * Cash values per scenario: reward per star, cost per penalty, amount per bonus.
 */
using UnityEngine;

public class pcScenarioInfo_CU : pcScenarioInfo
{
    [Header("Cleaning Up Settings")]
    public int _CashRewardPerStar = 25;
    public int _CashCostPerPenalty = 10;
    public int _CashPerBonus = 10;
}
