/*
 * Shared base for DLC modules that load asset bundles from the StreamingAssets folder. SetForDLC
 * takes the package ID and main bundle name from the DLC info and records whether that bundle file
 * exists. Bundles are keyed by lower-cased, trimmed ID. LoadBundeAsync checks the license and the
 * file, reads the bytes, and starts a coroutine that fills the entry; GetBundle and UnloadBundle
 * use the same key. Subclasses supply the license check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ECM2;
using K;
using Rewired;
using Cinemachine;
using PC;
using System.Security.Cryptography;
using System;

// Abstract base class for platform specific DLC modules. Contains some common code.

public abstract class pcDLCManager_Module_StreamingAsset_Base : MonoBehaviour, pcDLCManager.IDLCModule	
{
    //
    // Protected Data
    //
    protected pcDLCManager.CDLCInfo _DLCInfo;
    protected string _PackageID;
    protected string _MainBundleName;
    protected bool _MainBundleFileExists;
    protected bool _HasFetchedLicense; // For platforms that support entitlements

    /// <summary>
    /// A key with a null value means the bundle is still loading. IsBundleLoaded and GetBundle
    /// treat that as not loaded, while LoadBundeAsync treats it as present and won't start a second
    /// load.
    /// </summary>
    private Dictionary<string, AssetBundle> _Bundles = new Dictionary<string, AssetBundle>(); // Loaded Assetbundles

    public virtual void SetForDLC(pcDLCManager.CDLCInfo inDLC)
    {
        _DLCInfo = inDLC;
        _PackageID = inDLC._PC_PackageID;
        _MainBundleName = inDLC._ScenesBundleName;

        SetStreamingAssetsBundlePathAndCheckIfExists();
    }

    public virtual void OnDestroy() { } // Override to abort all associated callbacks

    public virtual void RefreshLicense() { } // Refreshes the player's license (for platforms that support player entitlements)

    public bool HasFetchedLicense()
    {
        return _HasFetchedLicense;
    }

    public abstract bool PlayerHasLicense();

    public bool IsBundleLoaded(string inID)
    {
        // Normalizes the ID so that " Maps " and "maps" hit the same entry.
        inID = inID.ToLower().Trim();
        return _Bundles.ContainsKey(inID) && _Bundles[inID] != null;
    }

    public void LoadBundeAsync(string inID)
    {
        inID = inID.ToLower().Trim();

        // sentinel
        if (_Bundles.ContainsKey(inID))
        {
            Debug.Log("pcDLCManager_Module_StreamingAsset_Base: Skipping LoadBundleAsync  [" + _PackageID + "][" + inID + "] since we already loaded or are loading the bundle.");
            return;
        }

        if (!this.PlayerHasLicense())
        {
            Debug.LogError("pcDLCManager_Module_StreamingAsset_Base can't LoadBundleAsync [" + _PackageID + "][" + inID + "] because player doesn't have a license");
            return;
        }

        try
        {
            Debug.Log("pcDLCManager_Module_StreamingAsset_Base: Loading LoadBundleAsync for Package [" + _PackageID + "][" + inID + "]");

            string bundlepath = System.IO.Path.Combine(Application.streamingAssetsPath, inID);
            if (!System.IO.File.Exists(bundlepath))
            {
                Debug.LogError("pcDLCManager_Module_StreamingAsset_Base: DLC Bundle doesn't exist: " + bundlepath);
                return;
            }

            // Read file bytes into raw bytes
            byte[] inbundledataunity3d = System.IO.File.ReadAllBytes(bundlepath);

            // The placeholder is added only after the file is read, so a failed read leaves no
            // entry and a later call can try again.
            _Bundles.Add(inID, null);
            StartCoroutine(Internal_LoadBundleAsync(inID, inbundledataunity3d));


        }
        catch (System.Exception e)
        {
            Debug.LogError("pcDLCManager_Module_StreamingAsset_Base: Excpeiton loading [" + _PackageID + "][" + inID + "]: " + e.ToString() + "\n\n" + e.StackTrace.ToString());
        }
    }

    public void UnloadBundle(string inID, bool inFully = false)
    {
        inID = inID.ToLower().Trim();

        if (_Bundles.ContainsKey(inID))
        {
            if (_Bundles[inID] != null)
            {
                // inFully is passed to AssetBundle.Unload; true also unloads objects already
                // loaded from the bundle.
                _Bundles[inID].Unload(inFully);
                _Bundles[inID] = null;
            }

            // Removing the key lets LoadBundeAsync load this ID again.
            _Bundles.Remove(inID);
        }
    }    

    private IEnumerator Internal_LoadBundleAsync(string inID, byte[] inData)
    {
        Debug.Log("Internal_LoadBundleAsync [" + inID + "] started...");

        AssetBundleCreateRequest resultAssetBundle = null;
        resultAssetBundle = AssetBundle.LoadFromMemoryAsync(inData);

        // Polls once per frame until the request completes, then stores the result under the same
        // key.
        yield return new WaitWhile(() => !resultAssetBundle.isDone);

        // done...
        _Bundles[inID] = resultAssetBundle.assetBundle;
        Debug.Log("Internal_LoadBundleAsync [" + inID + "] ended!");
    }

    public AssetBundle GetBundle(string inID)
    {
        inID = inID.ToLower().Trim();
        if ( _Bundles.ContainsKey(inID) && _Bundles[inID] != null)
        {
            return _Bundles[inID];
        }
        return null;
    }

    protected void SetStreamingAssetsBundlePathAndCheckIfExists()
    {
        // Only the main bundle's existence is checked here; other IDs are checked as they are
        // loaded.
        string bundlepath = System.IO.Path.Combine(Application.streamingAssetsPath, this._MainBundleName);

        _MainBundleFileExists = System.IO.File.Exists(bundlepath);
    }

}
