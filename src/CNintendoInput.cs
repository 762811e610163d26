/*
 * Keeps one scene-wide instance reachable through Get and makes debug logging depend on that
 * instance's _DebugLog flag.
 */
using System;
using UnityEngine;
using Rewired;

public class CNintendoInput : MonoBehaviour
{
    public bool _DebugLog;

    public static CNintendoInput sInstance;

    public static CNintendoInput Get()
    {
        return sInstance;
    }

	public void Awake()
	{
        if (sInstance != null)
		{
            UnityEngine.Debug.LogError("Trying to Awake CNintendoInput sInstance, but it's already set, WACK");
            UnityEngine.Object.Destroy(gameObject);
            return;
        }

		sInstance = this;
    }

	protected static void DebugLog(string inStr)
	{
        // Messages still log when no instance exists yet, so output from before Awake is not
        // dropped.
        if (sInstance != null && sInstance._DebugLog == false)
        {
            return;
        }

        Debug.Log("NintendoInput: " + inStr);
	}
}
