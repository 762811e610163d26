/*
 * Holds Nintendo SDK settings and tracks whether setup has finished. IsReady is true only while
 * sInstance is set and its _HasBeenInitted flag is true.
 */
using UnityEngine;

[DefaultExecutionOrder(-1600)]  // 1600 is 100% needed beacuse this needs to init BEFORE Rewired Input System
public class CNintendoSDK : MonoBehaviour
{
    public bool _DebugLog;

    public string _FsMountName = "RainOnYourParade";
    public bool _ShowAppletWhenControllerDisconnected = true;
    public bool _ShowAppletWhenControllerConnected = true;
    public bool _InitializeTouchInput = true;

	public static CNintendoSDK sInstance;

    private bool _HasBeenInitted = false;

    // Save the user's game name
    protected string _UserName = null;

    public static CNintendoSDK Get()
    {
        return sInstance;
    }

    public static bool IsReady()
    {
        return sInstance != null && sInstance._HasBeenInitted == true;
    }

	void Awake()
	{
		Debug.Log("NintendoSDK Awakes...");
    }

    void OnDestroy()
    {
		// An object whose setup never finished leaves sInstance alone. A finished one clears its
		// flag, and clears the shared reference only if it is the registered instance.
		if (_HasBeenInitted == false)
			return;

        _HasBeenInitted = false;

        if (sInstance == this)
            sInstance = null;
    }
}
