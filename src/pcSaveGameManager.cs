/*
 * Keeps save slots as text files on disk and restores them into the persistent game data
 * components. At startup the manager registers itself as the single instance and scans the save
 * folder. It parses each .sav file's header into a CSlotInfo keyed by slot ID, then may load
 * whichever slot the dictionary yields first. Saving writes every public CSlotInfo field except
 * the payload as "name: value" lines, then a DATA_START line, then JSON sections for
 * pcPersistentData and, if present, pcQuestPersistentData. Each section is wrapped in start and
 * end markers named after the component type, and loading cuts the sections back out by those
 * markers. _SlotList and _LoadedSlotIDs are kept in step by scanning, saving and deleting.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using K;

using System.Runtime.CompilerServices;

/// <summary>
/// A negative execution order makes this Awake run before scripts on the default order, so Instance
/// is already set when default-order scripts in the same scene run their own Awake.
/// </summary>
[DefaultExecutionOrder(-600)]
public class pcSaveGameManager : MonoBehaviour
{
	/// <summary>
	/// Written into each slot's _SaveGameVersion header; loading parses it back into the slot, but
	/// this class does not compare it against anything.
	/// </summary>
	public const Int32 cVersion = 0;

	#region Members

	/// <summary>
	/// Forces LogExtra output even when the config key SAVEGAME.LogExtraInfo is false.
	/// </summary>
	public bool _LogExtra = false;

	[Header("Editor Behavior - by default we don't save or load")]
	public bool _LoadInEditor = false;
	public bool _SaveInEditor = false;

	public bool _SaveGame = true;								        // Can this build save the game?
	public bool _LoadFirstSlotOnStart = true;							// On startup, should we load the first save file seen?

	/// <summary>
	/// Keyed by _SlotID. LoadAllSlotInfo rebuilds it from disk, and SaveGame and DeleteSlot update
	/// it in place. Dictionary enumeration order decides which slot counts as "first" when a slot
	/// is loaded on start.
	/// </summary>
	[SerializeField]
	public Dictionary<string, CSlotInfo> _SlotList = new Dictionary<string, CSlotInfo>();
	/// <summary>
	/// Holds the same IDs as _SlotList in the order they were added; DeleteAllSlotData walks this
	/// list because DeleteSlot removes the ID from both.
	/// </summary>
	protected List<String> _LoadedSlotIDs = new List<String>();

	/// <summary>
	/// When true, listing, writing and deleting files are skipped with an error instead of touching
	/// the save folder.
	/// </summary>
	protected bool _IsGDK_PC = false;

	protected static pcSaveGameManager sInstance = null;

	#endregion

	#region Properties

	public String SaveFileContainerPath									// Base Folder for all savefile for the app
	{
		get
		{
			return Application.persistentDataPath;
		}
	}
	public String SaveFileFolderName									// All save files should be inside this folder
	{
		get
		{
			return "saves";
		}
	}

	/// <summary>
	/// Example: a persistent data path P gives P/saves; every .sav file is read from and written to
	/// this one folder, with no subfolders.
	/// </summary>
	public String SaveFilePath											// Folder for the saves for this application
	{
		get
		{
			return Path.Combine( SaveFileContainerPath, SaveFileFolderName );
		}
	}

	public bool IsReadingFromDrive { get; private set; }

	#endregion

	#region Main Functions
	/// <summary>
	/// Only the first manager survives. A later one removes just this component, not its
	/// GameObject, and does so immediately, so its Start never runs and the slot scan happens once.
	/// </summary>
	void Awake()
	{
		if( sInstance != null )
		{
			Debug.LogError( "Duplicate pcSaveGameManager created, destroing self!" );
			DestroyImmediate( this );
			return;
		}

		sInstance = this;

		Debug.Log( "pcSaveGameManager awakes." );
	}

	void Start()
	{
		// Scans the disk once at startup and then hands control to OnAllSlotInfoLoaded, which may
		// load a slot straight away.
		LoadAllSlotInfo( false, OnAllSlotInfoLoaded );
	}

	private void OnDestroy()
	{
		if( sInstance == this )
		{
			sInstance = null;
		}
	}

	/// <summary>
	/// Loads only the first slot the dictionary enumerates, because the loop breaks after one; that
	/// is not necessarily the newest slot, which GetNewestSlot finds by comparison.
	/// </summary>
	protected void OnAllSlotInfoLoaded()
	{
		if( _LoadFirstSlotOnStart )
		{
			if( _SlotList == null || _SlotList.Count == 0 )
				return;
			
			foreach( String slotKey in _SlotList.Keys )
			{
				LoadGameFromSlot( _SlotList[ slotKey ] );
				break;
			}
		}
	}

	public delegate void SlotInofLoadedDelegate();

	/// <summary>
	/// Rebuilds the slot lists from the .sav files in SaveFilePath, then calls inCallback
	/// synchronously. If slots already exist and no force flag is given, it returns without calling
	/// the callback. On the _IsGDK_PC path it also returns before the callback, leaving both lists
	/// empty.
	/// </summary>
	public void LoadAllSlotInfo( bool inForceRefresh = false, SlotInofLoadedDelegate inCallback = null )
	{
		if( !inForceRefresh && _SlotList != null && _SlotList.Count > 0 )
		{
			Debug.Log( "pcSaveGameManager Skipping Loading Slot Info - already loaded." );
			return;
		}

		// Both lists are replaced before scanning, so a file that was removed from disk also
		// disappears from the lists on a forced refresh.
		_SlotList = new Dictionary<string , CSlotInfo>();
		_LoadedSlotIDs = new List<string>();

		if( _IsGDK_PC )
		{
			Debug.LogError( "We are on PC with GDK but GDK SaveGameManager not implemented!" );
			return;
		}

		// Creating the folder first lets GetFiles succeed on a first run when no saves exist yet.
		EnsureSaveFilePathExists();

		Log( "Loading Slot Info From Path: " + SaveFilePath );
		DirectoryInfo dif = new DirectoryInfo( SaveFilePath );
		FileInfo[] files = dif.GetFiles();

		foreach( FileInfo file in files )
		{
			if( String.IsNullOrEmpty( file.Name ) || file.Name == "." || file.Name == ".." )
				continue;

			// The suffix test is case-sensitive, so only names ending exactly in ".sav" are read.
			if( !file.Name.EndsWith( ".sav" ) )
				continue;

			string data = IO.ReadFromFile( file.FullName );

			AddSlotInfoFromString( data, file.Name );

		}
	
		if( inCallback != null )
		{
			inCallback();
		}

	}

	/// <summary>
	/// Parses one save file. Everything after the first DATA_START line becomes the payload, and
	/// each "name: value" header line before it sets the public CSlotInfo field of that exact name.
	/// Unknown names are ignored, and a value that fails to parse is logged while the rest of the
	/// header still applies. The slot is registered only if it has a non-empty _SlotID not already
	/// in _SlotList.
	/// </summary>
	private void AddSlotInfoFromString( string inString, string inFileName )
	{
		CSlotInfo slotInfo = new CSlotInfo();

		//find data to de-serialize
		int dataStart = inString.IndexOf( "DATA_START\n" );

		// A missing marker gives -1. A marker at index 0 means there is no header at all, and it
		// is rejected too, since such a slot could have no _SlotID to be keyed by.
		if( dataStart <= 0 )
		{
			LogError( "SaveGame: Reading Save [" + inFileName + "] does not have DATA_START indicator!" );
			return;
		}

		slotInfo._SerializedData = inString.Substring( dataStart + "DATA_START\n".Length );

		//load header values via reflection
		string[] lines = inString.Split( '\n' );
		foreach( string line in lines )
		{
			// Header parsing stops at the marker line, compared without case, so payload lines
			// containing colons are never read as fields.
			if( line.ToLower().StartsWith( "data_start" ) )
				break;

			if( !line.Contains( ":" ) )
			{
				LogError( "SaveGame: Reading Save [" + inFileName + "] but it's header contains a line without the : delimiter: " + line );
			}
			else
			{
				// Splits at the first colon only, so a value keeps its own colons: "_Timestamp:
				// 12:30:05" gives the name "_Timestamp" and the value "12:30:05".
				int colIndex = line.IndexOf( ':' );
				string fieldName = line.Substring( 0, colIndex ).Trim();
				string valueStr = line.Substring( colIndex + 1 ).Trim();

				try
				{
					// GetField with just a name finds only public fields, the same set
					// SaveSlotToFile writes out.
					FieldInfo field = slotInfo.GetType().GetField( fieldName );

					if( field != null )
					{
						//why the type doens't have a built-in string conversion like tostring()? C# is derpy.
						if( field.FieldType == typeof( Int32 ) )
						{
							// Parse throws on malformed text; the catch below logs it and the loop
							// moves on to the next line.
							Int32 val = Int32.Parse( valueStr );
							field.SetValue( slotInfo, val );
						}
						else if( field.FieldType == typeof( float ) )
						{
							float val = float.Parse( valueStr );
							field.SetValue( slotInfo, val );
						}
						else if( field.FieldType == typeof( String ) )
						{
							String val = valueStr;
							field.SetValue( slotInfo, val );
						}
						else if( field.FieldType == typeof( bool ) )
						{
							bool val = bool.Parse( valueStr );
							field.SetValue( slotInfo, val );
						}
						else
						{
							LogWarn( "SaveSlotMan: something is trying to set field: [" + fieldName + "] but it doesn't currently support this field type. :(" );
							field.SetValue( slotInfo, valueStr );
						}
					}
				}
				catch( System.Exception e )
				{
					LogError( "Unhandled Exception parsing header line " + fieldName + ": " + valueStr + "\n" + e.ToString() );
				}
			}
		}

		slotInfo._FileName = inFileName;

		// This check runs after the header loop, so a file whose _SlotID line is missing or blank
		// is dropped entirely.
		if( String.IsNullOrEmpty( slotInfo._SlotID ) )
		{
			LogError( "Trying load slot with NULL slot ID, skippping. ID: " + slotInfo._SlotID );
			return;
		}

		// The first file scanned for an ID wins; later files with the same _SlotID are logged and
		// ignored.
		if( !_SlotList.ContainsKey( slotInfo._SlotID ) )
		{
			LogExtra( "> Loaded Slot: " + slotInfo._SlotID + " with ID " + slotInfo._SlotID + ", Timestamp " + slotInfo._Timestamp );
			_SlotList.Add( slotInfo._SlotID , slotInfo );
			_LoadedSlotIDs.Add( slotInfo._SlotID );
		}
		else
		{
			LogError( "Trying to load a duplicate save file for " + slotInfo._SlotID + ", skipping!" );
		}
	}
	#endregion

	#region Saving

	/// <summary>
	/// Always writes to slot ID "main", so each save replaces the previous one both in memory and
	/// in slot_main.sav. The header takes its versions from cVersion, the application and the
	/// active scenario, and its times from the local and UTC clocks.
	/// </summary>
	public void SaveGame()
	{
		if( !_SaveGame )
		{
			Log( "Saving is not enabled in this build." );
			return;
		}

		if( pcPersistentData.Instance == null )
		{
			LogError( "Trying to save game BUT pcGameLiveData is NULL. Skipping." );
			return;

		}

		Log( "Saving Game..." );

		CSlotInfo newSlot = new CSlotInfo();

		//find the slot with the passed ID or create a new one
		newSlot._SlotID = "main";

		// Replacing the entry instead of adding it avoids a duplicate-key exception; in that case
		// _LoadedSlotIDs already holds the ID, so the ID is only added on the first save.
		if( _SlotList.ContainsKey( newSlot._SlotID ) )
		{
			//overwrite existing
			_SlotList[ newSlot._SlotID ] = newSlot;
		}
		else
		{
			_SlotList.Add( newSlot._SlotID, newSlot );
			_LoadedSlotIDs.Add( newSlot._SlotID );
		}

		newSlot._SaveGameVersion = cVersion;
		newSlot._EngineVersion = Application.version;
		newSlot._UnityVersion = Application.unityVersion;
		newSlot._ScenarioVersion = pcEngineObject.Instance.GetActiveScenario()._ScenarioVersion.ToString();
		newSlot._ScenarioID = pcEngineObject.Instance.GetActiveScenario()._ScenarioName;

		DateTime dt = DateTime.Now;
		newSlot._Timestamp = dt.ToString();

		// Seconds since the Unix epoch, truncated to Int32; GetSlotsSortedByDate and GetNewestSlot
		// order slots by this value, not by the text in _Timestamp.
		System.DateTime epochStart = new System.DateTime( 1970 , 1 , 1 );
		newSlot._TimestampUT = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;

		//serialize everything!
		newSlot._SerializedData = "";

		// The payload is pcPersistentData's section, then, only if the same GameObject has a
		// pcQuestPersistentData, two newlines and its section. A final line of text follows, which
		// loading never looks at because it searches by markers.
		pcPersistentData pd = pcPersistentData.Instance;
		newSlot._SerializedData += GenerateSerializedSectionForComponent( pd );

		pcQuestPersistentData qd = pcPersistentData.Instance.GetComponent<pcQuestPersistentData>();
		if( qd )
		{
			newSlot._SerializedData += "\n\n";
			newSlot._SerializedData += GenerateSerializedSectionForComponent( qd );
		}

		newSlot._SerializedData += "\n\n\nThat's all! Thanks for reading :)";

		SaveSlotToFile( newSlot );

	}

	/// <summary>
	/// Wraps a component's JsonUtility JSON in markers built from its runtime type name, such as
	/// ###pcPersistentData_START###{...}###pcPersistentData_END###. Loading searches for these
	/// exact strings, so renaming a saved component class leaves its section in older saves
	/// unfound.
	/// </summary>
	private String GenerateSerializedSectionForComponent<T>( T inC ) where T : UnityEngine.Component
	{
		string data = "";
		SerializeComponent( inC, out data );

		string retData = SerializedDataStartMarker( inC ) + data + SerializedDataEndMarker( inC );

		return retData;
	}

	private String SerializedDataStartMarker<T>( T inC ) where T : UnityEngine.Component
	{
		return "###" + inC.GetType().Name + "_START###";
	}

	private String SerializedDataEndMarker<T>( T inC ) where T : UnityEngine.Component
	{
		return "###" + inC.GetType().Name + "_END###";
	}

	/// <summary>
	/// Builds the file text and writes it to slot_&lt;SlotID&gt;.sav. The header has one "name:
	/// value" line per public CSlotInfo field in reflection order, skipping _SerializedData, then
	/// DATA_START and the payload, the exact layout AddSlotInfoFromString reads back. Any
	/// exception, including a failed write, is logged and swallowed, so the caller gets no failure
	/// signal.
	/// </summary>
	protected void SaveSlotToFile( CSlotInfo inSlotInfo )
	{
		inSlotInfo._FileName = "slot_" + inSlotInfo._SlotID + ".sav";
		Log( "Saving to file: " + inSlotInfo._FileName );

		try
		{
			string res = "";

			//set up our header
			FieldInfo[] fields = inSlotInfo.GetType().GetFields();
			foreach( FieldInfo field in fields )
			{
				if( field.Name == "_SerializedData" )
					continue;

				// Every value is written with ToString, so a new CSlotInfo field of a type other
				// than Int32, float, String or bool needs its own branch in AddSlotInfoFromString
				// to load back typed.
				res = res + field.Name + ": " + field.GetValue( inSlotInfo ).ToString() + "\n";
			}

			res = res + "DATA_START\n";

			res = res + inSlotInfo._SerializedData;

			if( _IsGDK_PC )
			{
				LogError( "SaveSlotToFile for GDK PC - NOT IMPLEMENTED!" );
			}
			else
			{
				string savePath = Path.Combine( SaveFilePath, inSlotInfo._FileName );
				Log( "Saving game at slot[" + inSlotInfo._SlotID + "] to: " + savePath );
				IO.SaveToFile( savePath, res );
			}


			Log( "> Done!" );

		}
		catch( System.Exception e )
		{
			LogError( "> Unhandled Exception: " + e.ToString() );
		}
	}

	#endregion

	#region Slot Utils

	/// <summary>
	/// Looks up the slot by ID and defers to the CSlotInfo overload; an unknown ID is logged and
	/// nothing is loaded.
	/// </summary>
	public void LoadGameFromSlot( String inID )
	{
		if( _SlotList == null || _SlotList.Count == 0 || !_SlotList.ContainsKey( inID ) )
		{
			LogError( "Trying to load SaveGame from ID " + inID + " but it doesn't exist. ABORT." );
			return;
		}

		CSlotInfo slot = _SlotList[ inID ];

		LoadGameFromSlot( slot );
	}

	/// <summary>
	/// Overwrites the live pcPersistentData, and its pcQuestPersistentData if one is attached, from
	/// the slot's payload held in memory; the .sav file is not read again. An exception is logged
	/// and the completion message still prints, so a failure part way can leave pcPersistentData
	/// loaded but the quest data not.
	/// </summary>
	public void LoadGameFromSlot( CSlotInfo inSlotInfo )
	{
		if( inSlotInfo == null )
		{
			LogError( "Trying to load game from NULL slot." );
			return;
		}

		if( pcPersistentData.Instance == null )
		{
			LogError( "Trying to load game BUT no pcPersistentData present. Ack!" );
			return;
		}

		Log( "Loading Game from Slot: " + inSlotInfo._SlotID );

		try
		{
			LogExtra( ">> Trying to Load from Serialized Data" );

			//load PD from serialized data, which will also load proper scenario info
			pcPersistentData pd = pcPersistentData.Instance;
			UnserializeComponentFromAllSerializedData( pd, inSlotInfo._SerializedData );

			pcQuestPersistentData qd = pcPersistentData.Instance.GetComponent<pcQuestPersistentData>();
			if( qd )
			{
				UnserializeComponentFromAllSerializedData( qd, inSlotInfo._SerializedData );
			}

		}
		catch( System.Exception e )
		{
			LogError( "Exception thrown: " + e.ToString() );
		}

		Log( "Loading Game Done!" );
	}

	/// <summary>
	/// Takes the text strictly between this component's first start marker and first end marker and
	/// applies it with JsonUtility.FromJsonOverwrite, so fields absent from the saved JSON keep
	/// their current values.
	/// </summary>
	private void UnserializeComponentFromAllSerializedData<T>( T inC, string inData ) where T : UnityEngine.Component
	{
		int startIndex = -1;
		int endIndex = -1;

		string oName = inC.GetType().Name;
		LogExtra( ">> Deserializing " + oName );

		string startMarker = SerializedDataStartMarker( inC );
		string endMarker = SerializedDataEndMarker( inC );

		startIndex = inData.IndexOf( startMarker ) + startMarker.Length;
		endIndex = inData.IndexOf( endMarker );

		if( startIndex != -1 && endIndex != -1 )
		{
			string sdata = inData.Substring( startIndex , endIndex - startIndex );
			LogExtra( ">> Found Section Info: " + sdata );

			UnSerializeComponent( inC, sdata );
		}
		else
		{
			LogError( "LOADING Couldn't find section: " + oName );
		}
	}

	/// <summary>
	/// Deletes the file, then the in-memory entry. A failed delete is only logged and the slot
	/// still leaves both lists, so a surviving file would reappear on the next forced
	/// LoadAllSlotInfo.
	/// </summary>
	public void DeleteSlot( String inSlotID )
	{
		if( !_SlotList.ContainsKey( inSlotID ) )
		{
			LogError( "Trying to delete slot that doesn't exist: " + inSlotID );
			return;
		}

		Log( "Deleting Save Slot: " + inSlotID );

		//look up the slot info
		CSlotInfo slot = _SlotList[ inSlotID ];

		//delete the file
		if( _IsGDK_PC )
		{
			LogError( "DeleteSlot on GDK_PC - NOT IMPLEENTED!" );
		}
		else
		{
			string deleteFile = Path.Combine( SaveFilePath, slot._FileName );
			Log( "> Deleting file: " + deleteFile );
			try 
			{
				IO.DeleteFile( deleteFile );
			}
			catch( System.Exception e )
			{
				LogError( "> Unhandled exception: " + e.ToString() );
			}
		}

		//remove from our list
		_SlotList.Remove( inSlotID );
		_LoadedSlotIDs.Remove( inSlotID );
	}

	public void DeleteAllSlotData()
	{
		// Relies on DeleteSlot removing the ID at index 0 from _LoadedSlotIDs on each pass; a
		// foreach over the list would fail because the list changes during the loop.
		while( _LoadedSlotIDs.Count > 0 )
		{
			DeleteSlot( _LoadedSlotIDs[ 0 ] );
		}
	}
	#endregion

	#region List Management
	protected void EnsureSaveFilePathExists()
	{
		if( !Directory.Exists( SaveFilePath ) )
		{
			Debug.Log( "SaveGameMan: Creating Save Directory..." );
			Directory.CreateDirectory( SaveFilePath );
		}
	}

	public bool HasAnySlots()
	{
		return _SlotList != null && _SlotList.Count > 0;
	}

	/// <summary>
	/// Copies all slots into a new list ordered newest first. The comparer reverses its operands,
	/// so _TimestampUT values 100, 300, 200 come out as 300, 200, 100.
	/// </summary>
	public List<CSlotInfo> GetSlotsSortedByDate()
	{
		List<CSlotInfo> sortedSlots = new List<CSlotInfo>();

		foreach( String key in _SlotList.Keys )
		{
			sortedSlots.Add( _SlotList[ key ] );
		}

		sortedSlots.Sort(
			delegate ( CSlotInfo c1, CSlotInfo c2 )
			{
				return c2._TimestampUT.CompareTo( c1._TimestampUT );
			} );

		return sortedSlots;
	}

	/// <summary>
	/// Scans linearly for the largest _TimestampUT. On a tie the slot enumerated first is kept, and
	/// an empty list gives null.
	/// </summary>
	public CSlotInfo GetNewestSlot()
	{
		CSlotInfo retSlot = null;

		foreach( String key in _SlotList.Keys )
		{
			CSlotInfo slot = _SlotList[ key ];
			if( retSlot == null || slot._TimestampUT > retSlot._TimestampUT )
			{
				retSlot = slot;
			}
		}

		return retSlot;
	}

	#endregion

	#region Logging

	protected void Log( String inText )
	{
		Debug.Log( "SaveGameMan says: " + inText );
	}
	protected void LogError( String inText )
	{
		Debug.LogError( "SaveGameMan says: " + inText );
	}
	protected void LogWarn( String inText )
	{
		Debug.LogWarning( "SaveGameMan says: " + inText );
	}
	/// <summary>
	/// Reads the config flag on every call, so extra logging can be switched at runtime without
	/// touching _LogExtra.
	/// </summary>
	protected void LogExtra( String inText )
	{
		bool spewExtraInfo = pcConfig.Instance.GetBool( "SAVEGAME.LogExtraInfo", false );
		if( spewExtraInfo || _LogExtra )
			Debug.Log( "SaveGameMan says: " + inText );
	}
	#endregion

	#region Public Functions
	public static pcSaveGameManager Instance
	{
		get { return sInstance; }
	}

	[ContextMenu( "Save Game" )]
	public void ContextSaveGame()
	{
		SaveGame();
	}


	/// <summary>
	/// Makes the same choice as OnAllSlotInfoLoaded, loading whatever slot the dictionary yields
	/// first, but ignores _LoadFirstSlotOnStart.
	/// </summary>
	[ContextMenu( "Load Game from First Slot" )]
	public void ContextLoadGame()
	{
		if( _SlotList == null || _SlotList.Count == 0 )
			return;

		foreach( String slotKey in _SlotList.Keys )
		{
			LoadGameFromSlot( _SlotList[ slotKey ] );
			break;
		}
	}

	#endregion

	#region Utility

	/// <summary>
	/// JsonUtility writes the fields it can serialize, public or marked [SerializeField].
	/// FromJsonOverwrite below updates an existing object rather than creating one, which lets
	/// components be restored in place.
	/// </summary>
	protected void SerializeComponent( UnityEngine.Object inObj, out String oData )
	{
		oData = JsonUtility.ToJson( inObj );
	}

	protected void UnSerializeComponent( UnityEngine.Object inObj, String inData )
	{
		JsonUtility.FromJsonOverwrite( inData, inObj );
	}

	/// <summary>
	/// Header record for one save. Every public field here becomes a header line in the file, so
	/// adding, renaming or retyping a field changes the save format.
	/// </summary>
	[Serializable]
	public class CSlotInfo
	{
		public Int32 _SaveGameVersion;
		public String _SlotID;
		public String _FileName;
		public String _EngineVersion;
		public String _UnityVersion;
		public String _Timestamp;
		public Int32 _TimestampUT;
		public float _TotalPlayTime;
		public String _SerializedData;
		public String _ScenarioID = "";
		public String _ScenarioVersion = "";
	}

	/// <summary>
	/// Plain holder for a texture's size and its Base64 pixel bytes, converted to JSON by
	/// JsonUtility.
	/// </summary>
	public class CTextureData
	{
		public Int32 _Width;
		public Int32 _Height;
		public String _Data;
	}

	//----------------------------------------------------------------------------

	public string SerializeTexture( Texture2D inTexture )
	{
		// An empty string stands for no texture; UnserializeTexture turns empty or whitespace
		// input back into null.
		if( inTexture == null || inTexture.width <= 0 || inTexture.height <= 0 )
		{
			return "";
		} 

		CTextureData data = new CTextureData();
		data._Width = inTexture.width;
		data._Height = inTexture.height;

		byte[] savedata = inTexture.GetRawTextureData();
		// Example: a 2x2 RGBA32 texture without mipmaps gives 16 raw bytes, which Base64 encodes
		// as 24 characters.
		data._Data = System.Convert.ToBase64String( savedata );

		string jsonData = JsonUtility.ToJson( data );

		return jsonData;
	}

	public Texture2D UnserializeTexture( string inData, int inVersion )
	{
		Texture2D newTex = null;

		if( string.IsNullOrEmpty( inData ) || string.IsNullOrEmpty( inData.Trim() ) )
			return null;

		CTextureData textureData = new CTextureData();
		JsonUtility.FromJsonOverwrite( inData, textureData );

		// A texture is built only when both sizes are positive and pixel data is present;
		// otherwise null is returned.
		if( textureData != null && textureData._Width > 0 && textureData._Height > 0 && textureData._Data.Length > 0 )
		{
			newTex = new Texture2D( textureData._Width ,  textureData._Height , TextureFormat.RGBA32 , false );
			newTex.LoadRawTextureData( System.Convert.FromBase64String( textureData._Data ) );
			newTex.Apply();
		}

		return newTex;
	}

	#endregion

}
