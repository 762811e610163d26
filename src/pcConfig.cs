/*
 * Keeps the game's settings as a flat map of string values keyed "section.name" and survives scene
 * loads as a single shared object. Load reads an INI-style ".cfg" file from the persistent data
 * folder, and ParseTextData turns each "[section]" header and "key = value" line into map entries.
 * The typed getters convert stored strings on demand. The setters write strings and broadcast
 * IConfigSettingChanged with the key. Save groups keys by their first dot back into sections and
 * rewrites the same file, so it needs Load to have set the path first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using K;



/// <summary>
/// A negative execution order makes this Awake run before scripts on the default order of 0, so the
/// file is loaded before they read settings in their own Awake.
/// </summary>
[DefaultExecutionOrder(-990)]
public class pcConfig : MonoBehaviour
{

	public string _FileName = "config";
	public bool _LoadOnAwake = true;

	[SerializeField]
	public CIStrStrMap _Values = new CIStrStrMap();
	public TextAsset _EditorFile;

	protected bool _HasLoaded = false;
	public bool _DebugLog = false;

	/// <summary>
	/// Only Load sets this path. Until then Save writes nothing and still returns true.
	/// </summary>
	protected string _FilePath;
	protected bool _WasLoadedFromResource = false;

	protected static pcConfig sInstance;
	/// <summary>
	/// Falls back to a scene search when accessed before any Awake has registered an instance.
	/// </summary>
	public static pcConfig Instance
	{
		get
		{
			if (sInstance == null) sInstance = FindObjectOfType<pcConfig>();
			return sInstance;
		}
	}

	protected bool _IsGDK_PC = false;
	
	public void Awake()
	{
		// A second copy destroys itself so settings live in one object. DestroyImmediate removes
		// it within this same Awake call.
		if (sInstance != null && sInstance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		// DontDestroyOnLoad only applies to root GameObjects, so the object is detached from any
		// parent first.
		transform.SetParent(null);

		sInstance = this;
		DontDestroyOnLoad(gameObject);

		Debug.Log("pcConfig Awakes!");

		if (_LoadOnAwake)
		{
			Load();
		}
	}
	public void Destroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}


	public bool HasLoaded
	{
		get { return _HasLoaded; }
	}


	public void LogAll()
	{
		Debug.Log("Logging CFG file " + _FileName + " with " + _Values.Count + " entries...\n" + GetVarListStr());
	}

	public void Load()
	{
		Debug.Log("Loading pcConfig...");
		// Reloading drops every value, including ones added by Define or the setters but never
		// saved.
		_Values.Clear();

		_FilePath = Path.Combine(Application.persistentDataPath, _FileName + ".cfg");

		if (File.Exists(_FilePath))
		{
			Debug.Log("pcConfig: Loading from physical file: " + _FilePath);
			LoadFromFile(_FilePath);
		}
		else
		{
			Debug.Log("pcConfig: Not loaded since file not found: " + _FilePath);
		}

		// Marked loaded even when no file exists, so callers then get only defaults.
		_HasLoaded = true;

		if (GetBool("ENGINE.ShouldLogConfig", false))
		{
			LogAll();
		}
	}

	/// <summary>
	/// Merges into the existing values without clearing them. Returns true even when parsing
	/// reported failure, because ParseTextData's result is not checked; false only means the file
	/// could not be read.
	/// </summary>
	public bool LoadFromFile(string inFilePath)
	{
		try
		{
			using (StreamReader sr = new StreamReader(inFilePath))
			{
				ParseTextData(sr.ReadToEnd());
			}
		}
		catch (Exception exc)
		{
			Debug.LogError("pcConfig: Load Error(" + _FileName + "): Unhandled Exception: " + exc);
			return false;
		}
		_HasLoaded = true;
		return true;
	}

	/// <summary>
	/// Merges the text of the assigned TextAsset. If none is assigned, nothing is parsed but it
	/// still returns true and marks the config loaded.
	/// </summary>
	public bool LoadFromEditorFile()
	{
		try
		{
			if (_EditorFile)
			{
                ParseTextData(_EditorFile.text);
			}
		}
		catch (Exception exc)
		{
			Debug.LogError("pcConfig: Load Error(EDITOR): Unhandled Exception: " + exc);
			return false;
		}
		_HasLoaded = true;
		return true;
	}

	public bool Save()
	{
		try
		{
			if (!string.IsNullOrEmpty(_FilePath))
			{
				Debug.Log("pcConfig: Saving to " + _FilePath);
					
				StreamWriter lFile = new StreamWriter(_FilePath, false);

				// Build sections
				var lSections = new Dictionary<string, List<KeyValuePair<string, string>>>();

				foreach (var lKVP in _Values.KeyValuePairs)
				{
					// Find section
					if (_DebugLog) Debug.Log("> Getting [" + lKVP.Key + "] => " + lKVP.Value);

					// A key without a dot is written under an empty section header, which
					// parses back to a key with no section prefix.
					int lFirstDot = lKVP.Key.IndexOf(".");
					// For "video.width" = "1920", the section is "VIDEO", the key is "width", and
					// the line written is "width = 1920" under "[VIDEO]".
					string lSectionName = lFirstDot < 0 ? "" : lKVP.Key.Substring(0, lFirstDot).ToUpper();
					string lVarKey = lKVP.Key.Substring(lFirstDot + 1);
					
					if (!lSections.ContainsKey(lSectionName))
					{
						lSections.Add(lSectionName, new List<KeyValuePair<string, string>>());
					}

					lSections[lSectionName].Add(new KeyValuePair<string, string>(lVarKey, lKVP.Value));
				}

				// Write sections
				foreach (var lSection in lSections)
				{
					lFile.WriteLine("[" + lSection.Key + "]");

					foreach (var lVar in lSection.Value)
					{
						string lVarValue = lVar.Value ?? ""; // handle wrapping spaces
						// Values containing a space are quoted. ParseTextData trims spaces and
						// quote characters from both ends, so such a value reads back unchanged.
						if (lVarValue.Contains(" ")) lVarValue = Strings.WrapDoubleQuotes(lVarValue);
						lFile.WriteLine(lVar.Key + " = " + lVarValue);
					}

					lFile.WriteLine();
				}

				lFile.Close();
			}
		}
		catch (Exception exc)
		{
			Debug.LogError("pcConfig: Save Error(" + _FileName + "): Unhandled Exception: " + exc);
			return false;
		}
		return true;
	}
	
	void GameCore_Load()
	{
		_HasLoaded = true;
		Debug.LogError("\npcConfig (GameCore): trying to load with Manager but MICROSOFT_GAME_CORE or UNITY_GAMECORE flags are not defined.");
	}

	void GameCore_Save()
	{
		Debug.LogError("\npcConfig (GameCore): trying to save with Manager but MICROSOFT_GAME_CORE or UNITY_GAMECORE flags are not defined.");
	}

	/// <summary>
	/// Reads line by line. Blank lines and lines starting with "#" or "//" are skipped. A header
	/// sets the lowercase section that prefixes the following keys. Returns false only if an
	/// exception escapes.
	/// </summary>
	public bool ParseTextData(string inData)
	{
		Debug.Log("pcConfig Parsing Data:\n\n" + inData);
		
		int lLineNum = 0;
		char[] lTrimChars = {' ', '"'};
		
		try
		{
			StringReader lReader = new StringReader(inData);
			string lLine;
			string lSection = "";
			while ((lLine = lReader.ReadLine()) != null)
			{
				// Skip empty lines
				lLine = lLine.Trim();
				if (string.IsNullOrEmpty(lLine)) continue;

				// Skip comments
				if (lLine.StartsWith("#")) continue;
				if (lLine.StartsWith("//")) continue;

				// Handle section header
				if ( lLine.StartsWith("[") )
				{
					// Drops the first and last characters, so "[Video]" becomes "video".
					lSection = lLine.Substring(1, lLine.Length-2).ToLower();
				}
				else // handle variable
				{
					int lSepIndex = lLine.IndexOf('=');
					// Rejects lines with no "=" (index -1) and lines starting with "=" (index 0,
					// an empty key).
					if (lSepIndex < 1)
					{
						Debug.LogError("pcConfig: Parsing Error: (" + _FileName + ")[line " + lLineNum + "]: no = separator or key found");
						continue;
					}

					// Keys before any header get no section prefix; Save writes such keys under
					// an empty section header.
					string lVarKey = (string.IsNullOrEmpty(lSection) ? "" : lSection + ".") + lLine.Substring(0, lSepIndex).Trim(lTrimChars);
					string lVarVal = lLine.Substring(lSepIndex + 1).Trim(lTrimChars);
					// A key repeated later in the text, or already present from an earlier load,
					// takes the newest value.
					if (_Values.ContainsKey(lVarKey))
					{
						_Values[lVarKey] = lVarVal;
					}
					else
					{
						_Values.Add(lVarKey, lVarVal);
					}
				}

				lLineNum += 1;
			}
		}
		catch (System.Exception exc)
		{
			Debug.LogError("pcConfig: Parsing Error(" + _FileName + ")[line " + lLineNum + "]: Unhandled Exception: " + exc);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Produces the same section layout as Save, but returns it as a string instead of writing a
	/// file.
	/// </summary>
	public string WriteToTextData()
	{
		var lOutput = new StringBuilder();

		// Build sections
		var lSections = new Dictionary<string, List<KeyValuePair<string, string>>>();

		foreach (var lKVP in _Values.KeyValuePairs)
		{
			// Find section
			int lFirstDot = lKVP.Key.IndexOf(".");
			string lSectionName = lKVP.Key.Substring(0, lFirstDot).ToUpper();
			string lVarKey = lKVP.Key.Substring(lFirstDot + 1);

			if (!lSections.ContainsKey(lSectionName))
			{
				lSections.Add(lSectionName, new List<KeyValuePair<string, string>>());
			}

			lSections[lSectionName].Add(new KeyValuePair<string, string>(lVarKey, lKVP.Value));
		}

		// Write sections
		foreach (var lSection in lSections)
		{
			lOutput.AppendLine("[" + lSection.Key + "]");

			foreach (var lVar in lSection.Value)
			{
				string lVarValue = lVar.Value; // handle wrapping spaces
				if (lVarValue.Contains(" ")) lVarValue = Strings.WrapDoubleQuotes(lVarValue);
				lOutput.AppendLine(lVar.Key + " = " + lVarValue);
			}

			lOutput.AppendLine();
		}

		return lOutput.ToString();
	}

	public bool HasAnyDuplicateKeys()
	{
		return _Values.FindFirstDuplicateKey() != null;
	}

	public bool HasKey(string inKey)
	{
		return _Values.ContainsKey(inKey);
	}

	/// <summary>
	/// An unparsable string such as "abc" yields 0.
	/// </summary>
	protected int AsInt(string inValue) {
		int lVal = 0;
		int.TryParse(inValue, out lVal);
		return lVal;
	}
	protected float AsFloat(string inValue) {
		float lVal = 0;
		float.TryParse(inValue, out lVal);
		return lVal;
	}
	/// <summary>
	/// Only "false", "0" (in any case) and null or empty read as false. For example, "no" reads as
	/// true.
	/// </summary>
	protected bool AsBool(string inValue) {
		string lLower = (inValue ?? "").ToLower();
		return lLower != "false" && lLower != "0" && !string.IsNullOrEmpty(lLower);
	}

	/// <summary>
	/// The default applies only when the key is absent. A present but unparsable value yields 0,
	/// not the default.
	/// </summary>
	public int GetInt(string inKey, int inDefault) {
		if (_Values.ContainsKey(inKey)) return AsInt(_Values[inKey]);
		return inDefault;
	}
	public string GetStr(string inKey, string inDefault) {
		if (_Values.ContainsKey(inKey)) return _Values[inKey];
		return inDefault;
	}
	public float GetFloat(string inKey, float inDefault) {
		if (_Values.ContainsKey(inKey)) return AsFloat(_Values[inKey]);
		return inDefault;
	}
	public bool GetBool(string inKey, bool inDefault) {
		if (_Values.ContainsKey(inKey)) return AsBool(_Values[inKey]);
		return inDefault;
	}


	/// <summary>
	/// Adds the key with a null value only when it is missing, so an existing value is never
	/// overwritten.
	/// </summary>
	public void Define(string inKey)
	{
		if (!HasKey(inKey))
		{
			_Values.Add(inKey, null);
		}
	}
	public void Define(string inKey, string inValue)
	{
		if (!HasKey(inKey))
		{
			_Values.Add(inKey, null);
			SetStr(inKey, inValue);
		}
	}

	/// <summary>
	/// Stores the value in memory and notifies every IConfigSettingChanged listener with the key,
	/// without checking whether the value changed. Nothing reaches disk until Save is called.
	/// </summary>
	public void SetInt(string inKey, int inVal) {
		_Values[inKey] = inVal.ToString();
		if (pcEventSystem.HasInstance)
		{
			pcEventSystem.Execute<IConfigSettingChanged>(delegate (IConfigSettingChanged inItem, BaseEventData inData)
			{
				inItem.OnConfigSettingChanged(inKey);
			});
		}
	}
	public void SetFloat(string inKey, float inVal) {
		_Values[inKey] = inVal.ToString();
		if (pcEventSystem.HasInstance)
		{
			pcEventSystem.Execute<IConfigSettingChanged>(delegate (IConfigSettingChanged inItem, BaseEventData inData)
			{
				inItem.OnConfigSettingChanged(inKey);
			});
		}
	}
	public void SetStr(string inKey, string inVal) {
		_Values[inKey] = inVal.ToString();
		if (pcEventSystem.HasInstance)
		{
			pcEventSystem.Execute<IConfigSettingChanged>(delegate (IConfigSettingChanged inItem, BaseEventData inData)
			{
				inItem.OnConfigSettingChanged(inKey);
			});
		}
	}
	/// <summary>
	/// bool.ToString stores "True" or "False". AsBool lowercases them, so they read back correctly.
	/// </summary>
	public void SetBool(string inKey, bool inVal) {
		_Values[inKey] = inVal.ToString();
		if (pcEventSystem.HasInstance)
		{
			pcEventSystem.Execute<IConfigSettingChanged>(delegate (IConfigSettingChanged inItem, BaseEventData inData)
			{
				inItem.OnConfigSettingChanged(inKey);
			});
		}
	}

	/// <summary>
	/// A missing key flips inDefault. With the default of false, the first toggle stores "True".
	/// </summary>
	public void ToggleBool(string inKey, bool inDefault = false)
	{
		SetBool(inKey, !GetBool(inKey, inDefault));
	}


	public string GetVarListStr()
	{
		string lList = "";
		foreach (var lKVP in _Values.KeyValuePairs)
		{
			lList += lKVP.Key + " = " + lKVP.Value + "\n";
		}
		return lList;
	}


}
