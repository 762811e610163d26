using UnityEngine;

/// <summary>
/// Attach to the Level Prefab to properly delay player control *and* actually show intro cutscene on scene load.
/// </summary>
[DefaultExecutionOrder(100)] // After any sort of input controller
public class pcLevelLogic_IntroCutsceneController : MonoBehaviour
{
	// *********************************************************************************
	// Public Inspector Variables

	public float _PlayDelay = 1.5f;


	// *********************************************************************************
	// Unity Overrides

	private void Start()
	{
		// Requires pcLevelSettings in the scene; unlike pcLevelLogic_CU this does not null-check
		// the instance.
		pcLevelDefinition _levelDef = pcLevelSettings.Instance._LevelDefinition;
		// With the stop-when-beaten option on, the cutscene plays only until the level has been
		// beaten once.
		if (_levelDef && _levelDef._ShowIntroCutscene && !string.IsNullOrEmpty(_levelDef._IntroCutsceneID) && 
			(!_levelDef._StopIntroCutsceneWhenBeaten || !pcLevelLogic_CU.InstanceCU.WasLevelEverBeaten))
		{
			// Create and configure cutscene
			pcCutscene _cutscene = new GameObject("Intro Cutscene [" + pcLevelLogic_CU.InstanceCU.WasLevelEverBeaten + "]").AddComponent<pcCutscene>();
			_cutscene._CutsceneLinesID = _levelDef._IntroCutsceneID;
			// Falls back to the level's main character when no intro character is set.
			_cutscene._Character = _levelDef._IntroCutsceneCharacter ? _levelDef._IntroCutsceneCharacter : _levelDef._Character;
			_cutscene._ShouldFreezePlayer = true;
			_cutscene._ShowControlsCanvas = true;

			_Cutscene = _cutscene;
		}
		else
		{
			// Disabling here stops Update from running with a null cutscene.
			this.enabled = false;
		}
	}
	private void Update()
	{
		// Counts down in scaled time, so the cutscene waits longer if the game is paused.
		this._PlayDelay -= Time.deltaTime;
		if (this._PlayDelay <= 0.0f)
		{
			// Disabled first so the cutscene is started exactly once.
			this.enabled = false;
			this._Cutscene.CutsceneStart();
		}
	}


	// *********************************************************************************
	// Private Members

	private pcCutscene _Cutscene;
}
