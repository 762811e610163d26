/*
 * Loads localized cutscene lines from CSV assets into a map from lowercase keys to lists of lines.
 * Each row's "Key" column selects the list, and the column named by the current language supplies
 * the text. Several rows with the same key build a list that GetRandomLine picks from. Getters
 * trim and lowercase the requested key the same way. They pass results through pcTextPreparer when
 * one exists. A language change rebuilds the whole map.
 */
using System.Collections.Generic;
using UnityEngine;
using K;

/// <summary>
/// Runs after pcConfig (-990) but before scripts on the default order.
/// </summary>
[DefaultExecutionOrder(-790)]
public class pcCutsceneLinesLibrary : MonoBehaviour
{
	protected bool _HasLoaded = false;
	public bool _DebugLog = false;

	/// <summary>
	/// Rows sharing a key are appended in file order, so GetFirstLine returns the first such row.
	/// </summary>
	protected Dictionary<string, List<string>> _Lines = new Dictionary<string, List<string>>();

	protected static pcCutsceneLinesLibrary sInstance;

	public TextAsset[] _SourceAssets;

	public bool HasKey(string inKey)
	{
		return _Lines.ContainsKey(inKey.Trim().ToLower());
	}
	/// <summary>
	/// Logs an error and returns null for unknown keys instead of throwing.
	/// </summary>
	public List<string> GetLines(string inKey)
	{
		inKey = inKey.Trim().ToLower();
		if (_Lines.ContainsKey(inKey))
		{
			if (pcTextPreparer.sInstance)
			{
				return pcTextPreparer.sInstance.PrepareNoLocalize(_Lines[inKey]);
			}
			return _Lines[inKey];
		}
		Debug.LogError("pcCutsceneLinesLibrary getting lines that don't exist: " + inKey);
		return null;
	}

	public string GetFirstLine(string inKey)
	{
		inKey = inKey.Trim().ToLower();
		if (_Lines.ContainsKey(inKey))
		{
			if (pcTextPreparer.sInstance)
			{
				return pcTextPreparer.sInstance.PrepareNoLocalize(_Lines[inKey][0]);
			}
			return _Lines[inKey][0];
		}
		Debug.LogError("pcCutsceneLinesLibrary getting line that don't exist: " + inKey);
		return null;
	}
	public string GetRandomLine(string inKey)
	{
		inKey = inKey.Trim().ToLower();
		if (_Lines.ContainsKey(inKey))
		{
			if (pcTextPreparer.sInstance)
			{
				return pcTextPreparer.sInstance.PrepareNoLocalize(_Lines[inKey].ArrayRandomElement());
			}
			return _Lines[inKey].ArrayRandomElement();
		}
		Debug.LogError("pcCutsceneLinesLibrary getting line that don't exist: " + inKey);
		return null;
	}

	void LoadFromAsset(TextAsset inAsset)
	{
        string lLanguage = pcLocalizer.Instance.CurrentLanguage;

        CCsvLoader lCsv = new CCsvLoader();
        lCsv.LoadFromText(inAsset.text);
        Debug.Log("pcCutsceneLinesLibrary: Loading " + lCsv._Data.Length + " Lines from " + inAsset.name + " in language: " + lLanguage);

        // Load Line objects
        foreach (var lRow in lCsv._Data)
        {
            string lKey = lRow["Key"].ToLower().Trim();
            // An empty cell in the current language falls back to the "english" column of the same
            // row.
            string lLine = lRow[lLanguage];

            if (string.IsNullOrEmpty(lLine))
            {
                Debug.LogError("> pcCutsceneLinesLibrary: Empty Line for key " + lKey + " in language " + lLanguage);
                lLine = lRow["english"];
            }

            // Add to library
            if (!_Lines.ContainsKey(lKey))
            {
                _Lines.Add(lKey, new List<string>());
            }
            _Lines[lKey].Add(lLine);

            if (_DebugLog) Debug.Log("pcCutsceneLinesLibrary: Added [" + lKey + "]: " + lLine);
        }
    }

    public void HandleLanguageChanged()
	{
		LoadAll();
	}

	void LoadAll()
	{
		// A new dictionary replaces the old one, so lines from the previous language are dropped
		// rather than appended to.
		_Lines = new Dictionary<string, List<string>>();
        for (int i = 0; i < _SourceAssets.Length; i++)
        {
            if (_SourceAssets[i])
            {
                LoadFromAsset(_SourceAssets[i]);
            }
        }
	}

	void Awake()
	{
		// A later copy destroys itself and keeps the first instance and its loaded lines.
		if (sInstance != null && sInstance != this)
		{
			Destroy(gameObject);
			Debug.LogWarning("Duplicate pcCutsceneLinesLibrary library: " + sInstance.gameObject.GetHierarchicalName());
			return;
		}
		sInstance = this;

		Debug.Log("pcCutsceneLinesLibrary Awaking with " + _SourceAssets.Length + " assets.");
        LoadAll();
        _HasLoaded = true;
	}
	public virtual void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	/// <summary>
	/// True only once an instance has finished loading all assets in Awake.
	/// </summary>
	public static bool IsReady()
	{
		return sInstance != null && sInstance._HasLoaded;
	}
	public static pcCutsceneLinesLibrary Instance
	{
		get
		{
			if (sInstance == null) sInstance = FindObjectOfType<pcCutsceneLinesLibrary>();
			return sInstance;
		}
	}
}
