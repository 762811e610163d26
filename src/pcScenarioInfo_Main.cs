/*
 * Subclass of pcScenarioInfo that adds nothing of its own.
 */
using UnityEngine;

public class pcScenarioInfo_Main : pcScenarioInfo
{
}
