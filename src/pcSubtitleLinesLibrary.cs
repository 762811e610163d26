/*
 * Loads subtitle lines from a CSV TextAsset into a dictionary keyed by lower-cased, trimmed key,
 * taking each line's text from the column named after the current localizer language. One key can
 * map to several timed lines. Awake registers the single instance and loads the default asset, and
 * HandleLanguageChanged reloads it so the text switches language. Lookups pass each line through
 * pcTextPreparer when one exists, which substitutes tokens without localizing again.
 */
using K;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places this after pcTextPreparer (-795) in Unity's script execution order.
/// </summary>
[DefaultExecutionOrder(-790)]
public class pcSubtitleLinesLibrary : MonoBehaviour
{
    public TextAsset _DefaultSourceAsset;

    /// <summary>
    /// Every stored list holds at least one line, because a list is only created right before a
    /// line is added to it.
    /// </summary>
    protected Dictionary<string, List<CLine>> _Lines = new Dictionary<string, List<CLine>>();

    protected bool _HasLoaded;

    public bool _DebugLog;

    protected static pcSubtitleLinesLibrary sInstance;

    public List<CLine> GetLines(string inKey)
    {
        // Keys are normalised the same way as at load, so lookups ignore case and surrounding
        // spaces.
        inKey = inKey.Trim().ToLower();
        if (_Lines.ContainsKey(inKey))
        {
            if (pcTextPreparer.sInstance)
            {
                List<CLine> origLines = _Lines[inKey];
                // New CLine values are built here, so the stored lines keep their raw text.
                // Without a preparer the stored list itself is returned, and changes to it alter
                // the library.
                List<CLine> preparedLines = new List<CLine>();
                for (int i = 0; i < _Lines[inKey].Count; ++i)
                {
                    preparedLines.Add(new CLine(pcTextPreparer.sInstance.PrepareNoLocalize(origLines[i]._Line), origLines[i]._Time));
                }
                return preparedLines;
            }
            return _Lines[inKey];
        }
        else
        {
            Debug.LogError("pcSubtitleLinesLibrary getting lines that don't exist: " + inKey);
        }

        // A missing key gives null after the error, so callers must check for it.
        return null;
    }

    public string GetFirstLineStr(string inKey)
    {
        inKey = inKey.Trim().ToLower();
        if (_Lines.ContainsKey(inKey))
        {
            if (pcTextPreparer.sInstance)
            {
                // Index 0 exists for any present key, since lists are never stored empty.
                return pcTextPreparer.sInstance.PrepareNoLocalize(_Lines[inKey][0]._Line);
            }
            return _Lines[inKey][0]._Line;
        }
        else
        {
            Debug.LogError("pcSubtitleLinesLibrary getting line that don't exist: " + inKey);
        }
        return null;
    }
    public void LoadFromAsset(TextAsset inAsset)
    {
        string language = pcLocalizer.Instance.CurrentLanguage;
        // A fresh dictionary means a reload drops every key from the previous language before
        // refilling.
        _Lines = new Dictionary<string, List<CLine>>();

        K.CCsvLoader loader = new K.CCsvLoader();
        loader.LoadFromText(inAsset.text);

        Debug.Log("pcSubtitleLinesLibrary: Loading " + loader._Data.Length + " Lines from " + inAsset.name + " in language: " + language);

        foreach (Dictionary<string, string> row in loader._Data)
        {
            string key = row["Key"].ToLower().Trim();
            float time = 0f;

            string line = row[language];
            string timeStr = row["Time"];

            // On a parse failure TryParse leaves time at 0, so the line is still added with zero
            // time.
            if (!float.TryParse(timeStr, out time))
            {
                Debug.LogError("> pcSubtitleLinesLibrary: Invalid Time for line: " + line);
            }

            // Fallback to English by default
            if (string.IsNullOrEmpty(line))
            {
                Debug.LogError("> pcSubtitleLinesLibrary: Empty Line for key " + key + " in language " + language);
                line = row["english"];
            }            


            // Rows that repeat a key append to that key's list in file order, which is how one key
            // gets several lines.
            if (!_Lines.ContainsKey(key))
            {
                _Lines.Add(key, new List<CLine>());
            }

            _Lines[key].Add(new CLine(line, time));

            if (_DebugLog)
            {
                Debug.Log("pcSubtitleLinesLibrary: Added [" + key + "]: " + line);
            }
        }
    }

    public void HandleLanguageChanged()
    {
        LoadFromAsset(_DefaultSourceAsset);
    }

    private void Awake()
    {
        if (sInstance != null && sInstance != this)
        {
            // A second library destroys its own object and keeps the existing one with its loaded
            // data.
            Destroy(gameObject);
            Debug.LogWarning("Duplicate pcSubtitleLinesLibrary library: " + K.Unity.GetHierarchicalName(sInstance.gameObject));
            return;
        }
        sInstance = this;

        Debug.Log("pcSubtitleLinesLibrary Loading: " + (_DefaultSourceAsset ? _DefaultSourceAsset.name : "NULL"));

        LoadFromAsset(_DefaultSourceAsset);

        // Set only after loading returns, so IsReady stays false if loading throws.
        _HasLoaded = true;
    }

    public virtual void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    public static bool IsReady()
    {
        return sInstance != null && sInstance._HasLoaded;
    }

    public static pcSubtitleLinesLibrary Instance
    {
        get
        {
            if (sInstance == null)
            {
                // The lazy lookup serves callers that run before Awake has registered the
                // instance.
                sInstance = FindObjectOfType<pcSubtitleLinesLibrary>();
            }
            return sInstance;
        }
    }

    [System.Serializable]
    public struct CLine
    {
        public CLine(string inStr, float inTime)
        {
            _Line = inStr;
            _Time = inTime;
        }

        public string _Line;
        public float _Time;
    }
}
