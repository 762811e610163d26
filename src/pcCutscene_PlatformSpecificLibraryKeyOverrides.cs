/*
 * Holds a replacement lines key for each console build, which pcCutscene.Start reads through
 * GetOverrideKey, swapping its lines ID only when the returned key is non-empty.
 */
using UnityEngine;


/// <summary>
/// 
/// Specify a unique Library-Key for different platform builds
/// 
/// </summary>
public class pcCutscene_PlatformSpecificLibraryKeyOverrides : MonoBehaviour {

	public string		_NintendoSwitchKey = "";
	public string		_XboxOneKey = "";
	public string		_XboxSeriesKey = "";
	public string		_Playstation4Key = "";
	public string		_Playstation5Key = "";


	public string GetOverrideKey()
	{
		switch (pcEngineObject.GetPlatform())
		{
			case pcEngineObject.EPlatform.NintendoSwitch:
				return _NintendoSwitchKey;
			
			case pcEngineObject.EPlatform.XboxOne:
				return _XboxOneKey;
			
			case pcEngineObject.EPlatform.XboxSeries:
				return _XboxSeriesKey;
			
			case pcEngineObject.EPlatform.PS4:
				return _Playstation4Key;
			
			case pcEngineObject.EPlatform.PS5:
				return _Playstation5Key;

		}

		// Any other platform gets null, which that caller treats like an empty key, keeping the
		// original ID.
		return null;
	}

}
