using ECM2;
using PC.CleaningUp;
using UnityEngine;

// Any Mod level settings configuration logic can go here

public class pcLevelSettings_CU : pcLevelSettings
{
}
