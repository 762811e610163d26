/*
 * Singleton that loads translated text from one or more CSV assets for the chosen language and
 * serves it through the static GetLine. Awake picks the language from the saved config key
 * GAME.Language, or from the operating system language when that key is absent. LoadLanguageFile
 * then fills a group-to-key-to-text dictionary from the CSV column named after that language.
 * English needs no data: GetLine returns the key unchanged, as it also does, with an error log,
 * for a missing group, a missing key or an empty translation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Loads text resources from CSV file, indexed on language.
/// </summary>
[DefaultExecutionOrder(-800)]
public class pcLocalizer : MonoBehaviour
{
    // --------------	
    // INTERNAL CLASSES

    [System.Serializable]
    public class CLanguageEntry
    {
        /// <summary>
        /// Awake lowercases and trims this value, so GetLanguageDefinition can match it with plain
        /// equality against its normalized argument.
        /// </summary>
        public string   _Language;
        public string _DisplayName;
    }

    [System.Serializable]
    public class CObjectEntry
    {
        /// <summary>
        /// Holds one translated string; GetLine treats a null or empty value as untranslated and
        /// returns the key instead.
        /// </summary>
        public CObjectEntry(string inA)
        {
            _Value0 = inA;
        }

        public string _Value0;
    }     

    // ---------------
    // EDITOR MEMBERS

    public UnityEngine.TextAsset[] _MasterCSVs;

    /// <summary>
    /// English is implicit and needs no entry here; any other language must have one, or
    /// ChangeLanguage and LoadLanguageFile reject it.
    /// </summary>
    public List<CLanguageEntry> _LanguageDefinitions;

    public bool _LocalizationEnabled = true; // if set to false then the game will just ignore any language changes and return keys when pcLocalizer::GetLine(..) is called

    /// <summary>
    /// Overwritten in Awake by the saved config value or the system language. LoadLanguageFile
    /// lowercases it before it is used as a CSV column name.
    /// </summary>
    public string _CurrentLanguage = "english";

    [Header("Error logging")]
    public bool _LogMissedLinesToFile = false;
    public string _LogMissedLinesFileName = "loc_missed_lines.txt";     // this'll be stored inside the application folder

    // ---------------
    // EXTERNAL METHODS

    public string CurrentLanguage
    {
        get
        {
            if ( !string.IsNullOrEmpty( _CurrentLanguage ) )
            {
                return _CurrentLanguage;
            }

            return "english";
        }
    }

    /// <summary>
    /// Also true when localization is switched off, which makes GetLine return keys whatever
    /// language is set.
    /// </summary>
    public bool IsEnglish()
    {
        return ( string.IsNullOrEmpty( _CurrentLanguage ) || _CurrentLanguage == "english" || !_LocalizationEnabled );
    }

    public bool IsArabic()
    {
        return ( _CurrentLanguage == "arabic" );
    }

    public List<string> GetLanguageList()
    {
        List<string> l = new List<string>();

        // always have english

        l.Add( "english" );

        foreach ( CLanguageEntry e in _LanguageDefinitions )
        {
            l.Add( e._Language );
        }

        return l;
    }

    /// <summary>
    /// English is answered without needing a definition. Empty input gives an empty string, and an
    /// unknown language is logged and returned as given.
    /// </summary>
    public string GetLanguageDisplayName( string inLang )
    {
        if ( string.IsNullOrEmpty( inLang ) )
        {
            return "";
        }

        if ( inLang.ToLower().Trim() == "english" )
        {
            return "English";
        }

        CLanguageEntry e = GetLanguageDefinition( inLang );
        if ( e != null )
        {
            return e._DisplayName;
        }

        UnityEngine.Debug.LogError( "pcLocalizer::GetLanguageDisplayName() - Unknown lang: [" + inLang + "]" );
        return inLang;
    }

    public static string ApplicationSystemLanguageToLookupString()
    {
        return ApplicationSystemLanguageToLookupString( Application.systemLanguage );
    }

    /// <summary>
    /// Four languages get special names; any other maps to its enum name in lowercase, so
    /// SystemLanguage.French gives french.
    /// </summary>
    public static string ApplicationSystemLanguageToLookupString( SystemLanguage inLang )
    {
        if ( inLang == SystemLanguage.ChineseSimplified )
        {
            return "simplifiedchinese";
        }

        if ( inLang == SystemLanguage.ChineseTraditional )
        {
            return "traditionalchinese";
        }

        if ( inLang == SystemLanguage.Portuguese )
        {
            return "portuguese-br";
        }

        if ( inLang == SystemLanguage.Spanish )
        {
            return "spanish (Latam)";
        }

        return inLang.ToString().ToLower();
    }

    public virtual void Awake()
    {
        // A second localizer destroys its whole GameObject at once, so sInstance keeps pointing at
        // the first one.
        if ( sInstance != null && sInstance != this )
        {
            UnityEngine.Object.DestroyImmediate( this.gameObject );
            return;
        }

        sInstance = this;

        string langs = "";

        // clean language entries
        foreach ( CLanguageEntry e in _LanguageDefinitions )
        {
            e._Language = e._Language.ToLower().Trim();

            langs += e._Language + "; ";
        }

        // attempt to load language choice from config
        if ( pcConfig.Instance.HasKey( "GAME.Language" ) )
        {
            _CurrentLanguage = pcConfig.Instance.GetStr( "GAME.Language", _CurrentLanguage );
        }
        else
        {
            _CurrentLanguage = ApplicationSystemLanguageToLookupString();
            Debug.Log( "pcLocalizer getting system language: " + _CurrentLanguage );
        }

        Debug.Log( "pcLocalizer Awakes with langauge [" + _CurrentLanguage + "], list of languages: " + langs );

        // Runs before the missed-line log is set up. LoadLanguageFile can reset an unknown
        // language to english, and the log header below records the result.
        LoadLanguageFile();

        // for logging missed lines this is an editor setting
        if ( _LogMissedLinesToFile || pcConfig.Instance.GetBool( "DEBUG.LogLocalizationMissedLines", false ) )
        {
            // Puts the log next to the application. On a macOS player, dataPath is inside the .app
            // bundle's Contents folder, so the path goes two levels up; elsewhere, one level up
            // leaves the data folder.
            string dir = UnityEngine.Application.dataPath;
            if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer )
            {
                dir += "/../../";
            }
            else if ( UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.LinuxPlayer )
            {
                dir += "/../";
            }
            else
            {
                dir += "/../";
            }

            _LogMissedLinesFileName = dir + _LogMissedLinesFileName;

            // remove an old file otherwise it'll be appended to and we don't know what line came from what batch
            if ( File.Exists( _LogMissedLinesFileName + ".old" ) )
            {
                File.Delete( _LogMissedLinesFileName + ".old" );
            }

            if ( File.Exists( _LogMissedLinesFileName ) )
            {
                File.Move( _LogMissedLinesFileName, _LogMissedLinesFileName + ".old" );
            }

            UnityEngine.Debug.Log( "CLocalizer Logging Missed Lines to: " + _LogMissedLinesFileName );

            // start the file over
            File.WriteAllText( _LogMissedLinesFileName, "Logging Missed Lines For: " + _CurrentLanguage + "\n" );
        }
    }

    public CLanguageEntry GetLanguageDefinition( string inLanguage )
    {
        string lang = inLanguage.ToLower().Trim();

        foreach ( CLanguageEntry e in _LanguageDefinitions )
        {
            if ( e._Language == lang )
            {
                return e;
            }
        }

        return null;
    }

    public void ChangeLanguage( string inLanguage )
    {
        string newLang = inLanguage.ToLower().Trim();

        if ( newLang != "english" )
        {
            if ( GetLanguageDefinition( newLang ) == null )
            {
                Debug.LogError( "pcLocalizer: trying to change language, but it doesn't exist: " + inLanguage );
                return;
            }
        }    

        // Stored and saved exactly as passed in. LoadLanguageFile then lowercases and trims
        // _CurrentLanguage, but the config keeps the raw string.
        _CurrentLanguage = inLanguage;

        pcConfig.Instance.SetStr( "GAME.Language", _CurrentLanguage );
        pcConfig.Instance.Save();

        LoadLanguageFile();

        // let the line libraries know the language changed
        if ( pcCutsceneLinesLibrary.Instance )
        {
            pcCutsceneLinesLibrary.Instance.HandleLanguageChanged();
        }

        if ( pcSubtitleLinesLibrary.Instance )
        {
            pcSubtitleLinesLibrary.Instance.HandleLanguageChanged();
        }
    }

    
    /// <summary>
    /// Uses CurrentLanguage, so an empty setting counts as english and returns false; with no
    /// instance it also returns false.
    /// </summary>
    public static bool RequireHyphenationJpn()
    {
        if ( sInstance == null )
        {
            return false;
        }

        if ( sInstance.CurrentLanguage == "japanese" ||
            sInstance.CurrentLanguage == "korean" ||
            sInstance.CurrentLanguage == "chinese" ||
            sInstance.CurrentLanguage == "chinese_simplified" ||
            sInstance.CurrentLanguage == "simplifiedchinese" )
        {
            return true;
        }

        return false;
    }

    public static string GetLine( string inLocalizationGroup, string inKey )
    {
        // English, or localization switched off, needs no loaded data. This shortcut applies only
        // once an instance exists; without one, the check below logs an error and returns the key.
        if (IsInstanceReady() && sInstance.IsEnglish() )
        {
            return inKey;
        }


        if ( sInstance == null || !sInstance._HasLoaded )
        {
            Debug.LogError( "pcLocalizer: Trying to Get line but the data isn't loaded (" + inLocalizationGroup + " : " + inKey + ")" );
            return inKey;
        }

        if ( sInstance._LanguageData == null || sInstance._LanguageData.Count == 0 )
        {
            Debug.LogError( "pcLocalizer getting line, but we have no language data for language: " + sInstance._CurrentLanguage );
            return inKey;
        }

        // clean and lookup group
        if ( string.IsNullOrEmpty( inLocalizationGroup ) )
        {
            // Null becomes the empty group name, which is also where LoadCSV puts rows with a
            // blank Group column.
            inLocalizationGroup = "";
        }
        else
        {
            inLocalizationGroup = inLocalizationGroup.ToLower().Trim();
            // Strips a trailing (clone), as Unity appends to instantiated object names. For
            // example, Door(Clone) is lowercased to door(clone) and then cut to door; cutting at
            // the first occurrence also reduces a(clone)(clone) to a.
            if ( inLocalizationGroup.EndsWith( "(clone)" ) )
            {
                inLocalizationGroup = inLocalizationGroup.Substring( 0, inLocalizationGroup.IndexOf( "(clone)" ) );
            }
        }

        if ( !sInstance._LanguageData.ContainsKey( inLocalizationGroup ) )
        {
            Debug.LogError( "CLocalizer::GetLine, locGroup doesn't exist: " + inLocalizationGroup + " : " + inKey );
            sInstance.LogMissedLineToFile( inLocalizationGroup, inKey );
            return inKey;
        }

        // Uses the same normalization LoadCSV applies to keys, so lookups ignore case, surrounding
        // spaces and carriage returns.
        string key = inKey.ToLower().Trim().Replace("\r", "");

        // get group and then key
        Dictionary<string, CObjectEntry> group = sInstance._LanguageData[inLocalizationGroup];
        if ( !group.ContainsKey( key ) )
        {
            Debug.LogError( "CLocalizer::GetLine, Key doesn't exist: " + inLocalizationGroup + " : " + inKey );
            sInstance.LogMissedLineToFile( inLocalizationGroup, inKey );
            return inKey;
        }

        CObjectEntry localizedValue = group[key];

        // A row that exists in the CSV but is left blank for this language falls back to the key.
        if ( string.IsNullOrEmpty( localizedValue._Value0 ) )
        {
            Debug.LogError( "CLocalizer::GetLine, Translation is empty for: " + inLocalizationGroup + " : " + inKey );
            return inKey;
        }

        return localizedValue._Value0;
    }

    /// <summary>
    /// Appends one quoted group,key line and escapes quotes with a backslash, so group door and key
    /// Say "hi" are written as "door","Say \"hi\"". Any exception is caught and logged, so a file
    /// problem never breaks a lookup.
    /// </summary>
    protected void LogMissedLineToFile( string inLocalizationGroup, string inKey )
    {
        try
        {
            if ( !_LogMissedLinesToFile )
            {
                return;
            }

            // only way we have to do this is to just open the file each time..
            inLocalizationGroup = inLocalizationGroup.Trim().Replace( "\"", "\\\"" );
            inKey = inKey.Trim().Replace( "\"", "\\\"" );

            string l = "\"" + inLocalizationGroup + "\",\"" + inKey + "\"\n";

            File.AppendAllText( _LogMissedLinesFileName, l );
        }
        catch ( System.Exception e )
        {
            UnityEngine.Debug.LogError( "pcLocalized: Exception while LogMissedLineToFile(): " + e.ToString() );
        }
    }

    protected void LoadLanguageFile()
    {
        // Set even when English is chosen or a fallback happens. _LanguageData then stays null,
        // and GetLine relies on its English shortcut instead of the data.
        _HasLoaded = true;
        _LanguageData = null;

        _CurrentLanguage = _CurrentLanguage.ToLower().Trim();

        if ( string.IsNullOrEmpty( _CurrentLanguage ) || _CurrentLanguage == "english" )
        {
            return;
        }

        CLanguageEntry l = GetLanguageDefinition( _CurrentLanguage );
        if ( l == null )
        {
            Debug.LogError( "pcLocalizer set to current language " + _CurrentLanguage + ", but that language is not defined. Defaulting to English." );
            // Falling back changes _CurrentLanguage but not the saved config, so the same
            // undefined language is tried again on the next Awake.
            _CurrentLanguage = "english";
            return;
        }

        // if we don't have a language file, load english
        if ( _MasterCSVs.Length == 0 || _MasterCSVs[ 0 ] == null )
        {
            Debug.LogError( "pcLocalizer set to current language " + _CurrentLanguage + ", but no language file CSV is defined. Defaulting to English." );
            _CurrentLanguage = "english";
            return;
        }

        //-------------------------
        _LanguageData = new Dictionary<string, Dictionary<string, CObjectEntry>>();
        // All CSVs merge into one dictionary. When a group and key appear more than once, the
        // first row loaded wins and later ones are logged and skipped.
        for(int fileIndex=0; fileIndex < _MasterCSVs.Length; fileIndex++)
        {
	        if ( _MasterCSVs[fileIndex] == null )
	        {
	            Debug.LogError( "pcLocalizer has NULL csv at index " + fileIndex );
	            continue;
	        }

	        LoadCSV( _MasterCSVs[ fileIndex ] );
        }
    }

    

    /// <summary>
    /// Each row needs a Group column, a Key column and a column named exactly as the lowercased
    /// current language. If any of these is missing, the dictionary indexer throws.
    /// </summary>
    private void LoadCSV( UnityEngine.TextAsset inAsset )
    {
        K.CCsvLoader csv = new K.CCsvLoader();

        csv.LoadFromText( inAsset.text );

        string lang = _CurrentLanguage;

        Debug.Log( "pcLocalizer: Loading [" + _CurrentLanguage + "] from " + inAsset.name );

        int totalLines = 0;
        foreach ( Dictionary<string, string> o in csv._Data )
        {
            string group = o[ "Group" ].ToLower().Trim();
            string key = o[ "Key" ].ToLower().Trim().Replace("\r", "");
            string value = o[ lang ];

            if ( string.IsNullOrEmpty( group ) )
            {
                group = "";
            }

            Dictionary<string, CObjectEntry> lgroup;
            if ( _LanguageData.ContainsKey( group ) )
            {
                lgroup = _LanguageData[ group ];
            }
            else
            {
                lgroup = new Dictionary<string, CObjectEntry>();
                _LanguageData.Add( group, lgroup );
            }

            if ( lgroup.ContainsKey( key ) )
            {
                Debug.LogError( "pcLocalizer: Duplicate key for object [" + group + "], key [" + key + "], skipping..." );
            }
            else
            {
                lgroup.Add( key, new CObjectEntry( value ) );
                totalLines++;
            }
        }

        Debug.Log( "pcLocalizer Loaded [" + _CurrentLanguage + "] with " + totalLines + " lines :D" );
    }

    /// <summary>
    /// Clears the singleton only when it points to this instance, so destroying a rejected
    /// duplicate leaves the first one in place.
    /// </summary>
    public virtual void OnDestroy()
    {
        if ( sInstance == this )
        {
            sInstance = null;
        }
    }

    public static bool IsReady()
    {
        return IsInstanceReady() && sInstance._HasLoaded;
    }

    // ---------------	
    // INTERNAL MEMBERS

    protected Dictionary<string, Dictionary<string, CObjectEntry>> _LanguageData; // object id -> data

    protected bool _HasLoaded;


    // --------------	
    // SINGLETON
    public static pcLocalizer Instance
    {
        // Falls back to searching the scene if Awake has not run yet. The static methods read
        // sInstance directly and never search.
        get
        {
            // if instance isn't set, find it
            if ( sInstance == null )
            {
                sInstance = FindObjectOfType<pcLocalizer>();
            }

            return sInstance;
        }
    }
    protected static pcLocalizer sInstance;
    //I need to check this because GetLine gets called inside of awake of things that are initializing
    public static bool IsInstanceReady()
    {
        return sInstance != null;
    }
}
