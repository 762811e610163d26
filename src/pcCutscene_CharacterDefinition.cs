using UnityEngine;


/// <summary>
/// 
/// Definition asset of a cutscene character: name, portrait and sounds
/// 
/// </summary>
[CreateAssetMenu(fileName = "pcCutscene_Char_", menuName = "PC/Cutscene Character Definition", order = 1)]
public class pcCutscene_CharacterDefinition : ScriptableObject {

	public string				_Name;
	public Sprite				_Portrait;

	[Header("Sound SFX")]
	public PC.CAudioClipList	_StartSFX;
	public PC.CAudioClipList	_SayLineSFX;


	//Look up the localized name of this character, keyed by the asset's name
	public string GetLocalizedName()
	{
		// The key is the asset's name plus "_Name", so renaming the asset changes which line is
		// looked up.
		return pcCutsceneLinesLibrary.Instance.GetFirstLine(name + "_Name");
	}

}
