/*
 * Accepts setting-change notifications with an empty handler, so none of them has any effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcOptimize_Hooman_SimpleShadows : MonoBehaviour, IConfigSettingChanged
{
    public void OnConfigSettingChanged(string inSetting)
    {
    }

}
