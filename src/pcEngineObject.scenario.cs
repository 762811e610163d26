using System;
using UnityEngine;
using K;

/// <summary>
/// The scenario version is saved in each slot header as _ScenarioVersion.
/// </summary>
public class pcScenarioInfo : MonoBehaviour 
{
	//CAUTION CAUTION CAUTION
	//
	//IF you change, remove or add SAVED values to this class, or
	//any other class it uses (our our base versions of)
	//bump the scenario version and handle load backwards compatibility please we beg you!
	//
	//CAUTION CAUTION CAUTION

	#region Members
	public String _ScenarioName = "";
	/// <summary>
	/// Version and name go into slot headers at save time.
	/// </summary>
	public int _ScenarioVersion = 1;						// Auto-Increment EACH Save Build!

	[Header( "Save State" )]
	public bool _TrackLevelProgress = true;

	[Header( "Scenes" )]
	public String _MainMenuScene = "pcMainMenu";
	public String _GameStartScene = "pcGameStart";
	public String _GameEndScene = "pcGameEnd";
    public String _OverworldScene = "pcOverworld";
	public String _CreditsScene = "pcCredits";
	#endregion
}
