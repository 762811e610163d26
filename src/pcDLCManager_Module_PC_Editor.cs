/*
 * License module for PC and the editor that checks ownership through Steam: a DLC counts as owned
 * only if Steam is initialized and running and reports the DLC's app ID installed, and, when it
 * needs an asset bundle, that bundle's main file exists.
 */
using UnityEngine;
using Steamworks;

public class pcDLCManager_Module_PC_Editor : pcDLCManager_Module_StreamingAsset_Base
{
    public override bool PlayerHasLicense()
    {
        if (_DLCInfo._RequiresAssetBundle && !_MainBundleFileExists)
            return false;

        return SteamManager.Initialized && SteamAPI.IsSteamRunning() && SteamApps.BIsDlcInstalled(new AppId_t(_DLCInfo._SteamAppID));
    }

    // Call this when we go into game store
    public override void RefreshLicense()
    {
        // Marked as fetched even when Steam is unavailable; this method only logs, and
        // PlayerHasLicense queries Steam on each call.
        _HasFetchedLicense = true;

        if (SteamManager.Initialized && SteamAPI.IsSteamRunning())
        {
            AppId_t _AppID = new AppId_t(_DLCInfo._SteamAppID);
            Debug.Log("> DLC Checking Steam License for [" + _DLCInfo._SteamAppID + "] - " + SteamApps.BIsDlcInstalled(_AppID));
        }
        else
        {
            Debug.Log("> DLC Checking Steam License for [" + _DLCInfo._SteamAppID + "] - Steam not init or not running");
        }
    }
}
