using System;
using UnityEngine;
using System.Reflection;

//======================================
//	For a certain category of game data we want to have settings available. They are stored in pcConfig and used here.
//	These settings are loaded from pcConfig; if no key is found, the default init value is kept
//		_RigidBodyKinematicCollision_KnockFactor
//======================================

public class pcGameSettings : MonoBehaviour
{
	protected const string cConfigPrefix = "GAME.";
	//===================================
	//-- Statics
	//===================================
	protected static pcGameSettings sInstance = null;
	
	public float						_RigidBodyKinematicCollision_KnockFactor																			= 2.0f;

	void Awake()
    {
        // A duplicate disables itself before loading, so only the registered instance reads config
        // values.
        if (sInstance != null && sInstance != this)
		{
			enabled = false;
			return;
		}

		sInstance = this;
        Debug.Log("pcGameSettings Awakes! Loading from Config...");
		LoadFromConfig();
    }

	//------------------------------------
	//------ Config Methods
	//------------------------------------
	public void LoadFromConfig()
	{
        pcConfig tConfig = pcConfig.Instance;
		//---- Using reflection to loop through all possible settings, this HAS to be safe to call. If no key found for a value, we use the default init value
		FieldInfo[] tFields = GetType().GetFields();
		foreach (FieldInfo tCurFieldInfo in tFields)
		{
			//- Build Key: GAME. + SettingName
			string tCleanedFieldName	= tCurFieldInfo.Name.StartsWith("_") ? tCurFieldInfo.Name.Substring(1) : tCurFieldInfo.Name;
			string tKeyName				= cConfigPrefix + tCleanedFieldName;

			//---- Is Config Data Available?
			if (tConfig.HasKey(tKeyName))
			{
				//---- Get the right type
				if (tCurFieldInfo.FieldType == typeof(int))
				{
                    // The current field value is passed as the fallback, so a value that cannot be
                    // read also leaves the field unchanged.
                    tCurFieldInfo.SetValue(this, tConfig.GetInt(tKeyName, (int)tCurFieldInfo.GetValue(this)));
				}
				else if (tCurFieldInfo.FieldType == typeof(bool))
				{
                    tCurFieldInfo.SetValue(this, tConfig.GetBool(tKeyName, (bool)tCurFieldInfo.GetValue(this)));
				}
				else if (tCurFieldInfo.FieldType == typeof(float))
				{
                    tCurFieldInfo.SetValue(this, tConfig.GetFloat(tKeyName, (float)tCurFieldInfo.GetValue(this)));
				}
				else if (tCurFieldInfo.FieldType == typeof(string))
				{
                    // Fields of any type other than int, bool, float or string are skipped
                    // silently, even when a key exists.
                    tCurFieldInfo.SetValue(this, tConfig.GetStr(tKeyName, (string)tCurFieldInfo.GetValue(this)));
				}
			}
		}
	}
	//======================================
	//------ Statics
	//======================================
	public static pcGameSettings 			Instance
	{
		get
		{
			if (sInstance == null)
			{
				// Calling this before Awake finds the object without loading its config values.
				sInstance = GameObject.FindObjectOfType<pcGameSettings>();
			}
			return sInstance;
		}
	}
	
	//======================================
	//------ Unity Methods
	//======================================
	void							OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

}

//======================================
//======================================
//======================================
