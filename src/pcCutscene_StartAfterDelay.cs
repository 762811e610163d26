using UnityEngine;


/// <summary>
/// 
/// If placed in teh egineScene, wait a few seconds before starting the cutscene
/// 
/// </summary>
public class pcCutscene_StartAfterDelay : MonoBehaviour {

	public float		_Delay = 2f;


	void Update() 
	{
		// Counts down once; disabling the component afterwards keeps the cutscene from being
		// restarted every frame.
		_Delay -= Time.deltaTime;
		if (_Delay <= 0)
		{
			enabled = false;

			// Needs a pcCutscene on the same GameObject.
			GetComponent<pcCutscene>().CutsceneStart();
		}
	}
}
