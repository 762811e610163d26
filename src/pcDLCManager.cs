using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;
using Steamworks;

/// <summary>
/// Runs early so the Start singleton registration happens before most other scripts.
/// </summary>
[DefaultExecutionOrder(-900)]
public class pcDLCManager : MonoBehaviour
{
    public bool _LoadOnStart = true;

    // DLC List
    [HeaderAttribute("DLCs Available")]
    public List<CDLCInfo> _DLCs = new List<CDLCInfo>();

    [System.Serializable]
    public class CDLCInfo
    {
        public string _Name = "Some DLC";

        [HeaderAttribute("Platform-specific package IDs")]
        public string _PC_PackageID = "LeafBlowerMan.DLC.A";        // The bundle name (<product>.<name> for Steam Depot)
        /// <summary>
        /// Zero must be replaced with the DLC's Steam app ID before ownership can be checked.
        /// </summary>
        public uint _SteamAppID = 0; // The Steam App ID for the DLC (need to pull this off steam)

        public string _Xbox_PackageID = "BelmeTor.LeafBlowerMan.DLC.A";	    // Xbox/Microsoft Store package ID
        public string _GDK_PackageID = "BelmeTor.LeafBlowerMan.DLC.A";	    // GDK package ID

        public int _Switch_AocIndex = 1; // The AOC index for the DLC (need to pull this off switch)

        // Assume names of bundles
        [HeaderAttribute("Asset Bundle stuff")]
        public bool _RequiresAssetBundle;
        public string _ScenesBundleName = "pc_dlc_a_scenes";
        public string _DataBundleName = "pc_dlc_a_data";

        [HeaderAttribute("Nintendo Switch Settings")]
        // Set this to override the mounting of the DLC files and allow for fast loading of the bundles into memory from a hard data array of bytes
        public bool _SwitchUseStaticByteArray = true;
        // The Min Byte size of the DLC data to test for mounting before the array has been set/loaded
        public long _SwitchStaticByteArrayMinSize;

        // Interface
        public IDLCModule _Interface;
    }

    // Module interface, one per platform
    public interface IDLCModule
    {
        void SetForDLC(CDLCInfo inDLC);
        void RefreshLicense();
        bool HasFetchedLicense();
        bool PlayerHasLicense();
        bool IsBundleLoaded(string inID);
        void LoadBundeAsync(string inID);
        void UnloadBundle(string inID, bool inFully = false);
        AssetBundle GetBundle(string inID);
    }

    // Singleton
    protected static pcDLCManager sInstance = null;
    public static pcDLCManager Instance { get { return sInstance; } }

    // Usability
    public CDLCInfo GetDLCInfo(string inName)
    {
        // Names compare case-insensitively; a null name throws here.
        inName = inName.ToLower();
        for (int i = 0; i < _DLCs.Count; i++)
        {
            if (inName == _DLCs[i]._Name.ToLower())
                return _DLCs[i];
        }
        // Null for unknown names, which HasLicense reports as an error.
        return null;
    }
    public IDLCModule GetDLCInterface(string inDLCName)
    {
        CDLCInfo _DLCInfo = GetDLCInfo(inDLCName);
        if (_DLCInfo != null)
        {
            return _DLCInfo._Interface;
        }
        return null;
    }

    // Verify the player has this DLC
    public bool HasLicense(string inDLC)
    {
        IDLCModule _Interface = GetDLCInterface(inDLC);
        if (_Interface != null)
        {
            // Before Start runs, _Interface is null and every query is treated as unknown.
            return _Interface.PlayerHasLicense();
        }
        else
        {
            Debug.LogError("pcDLCManager: Checking License for Unknown DLC: " + inDLC);
            return false;
        }
    }

    void Start()
    {
        // Do Singleton Init
        if (sInstance != null)
        {
            Debug.LogError("Duplicate DLC Manager created, destroying!");
            // The duplicate is only deactivated, not destroyed, so OnDestroy leaves the registered
            // instance alone.
            gameObject.SetActive(false);
            return;
        }
        sInstance = this;

        Debug.Log("pcDLCManager awakes, initing " + _DLCs.Count + " DLCs...");

        // Check for DLCs we have access to via licences
        for (int i = 0; i < _DLCs.Count; i++)
        {
            InitDLCInterfaceAndRefresh(_DLCs[i]);
        }
    }

    private void OnDestroy()
    {
        if (sInstance == this)
            sInstance = null;
    }

    void InitDLCInterfaceAndRefresh(CDLCInfo inDLC)
    {
        Debug.Log("DLC: Initing for " + inDLC._Name);

        // Every DLC gets its own new component of this one module type, whatever the platform.
        inDLC._Interface = gameObject.AddComponent<pcDLCManager_Module_PC_Editor>();

        if (inDLC._Interface != null)
        {
            inDLC._Interface.SetForDLC(inDLC);
            inDLC._Interface.RefreshLicense();
        }
    }

    // Call this from your DLC Module classes, to keep the interface simple...
    public static AssetBundle LoadBundle_FromBinary(byte[] inData, string inName)
    {
        AssetBundle _Bundle = AssetBundle.LoadFromMemory(inData);
        // LoadFromMemory returns null on bad or duplicate bundle data; callers must handle null.
        if (_Bundle == null)
        {
            Debug.LogError("DLC Manager: DLC Bundle exists but failed to load: " + inName);
            return null;
        }

        Debug.Log("DLC Manager: Loaded DLC bundle: " + inName);
        return _Bundle;
    }
}
