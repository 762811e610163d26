using UnityEngine;


/// <summary>
/// 
/// When cutscene is ended, disable the given GameObjects
/// 
/// </summary>
public class pcCutscene_OnEndedDisableGOs : MonoBehaviour {

	public GameObject		[]_GameObjects;


	public void MsgCutsceneEnd() {
		// Null entries are skipped. This fires only on the end message, never at start.
		for (int i = 0; i < _GameObjects.Length; i++) {
			if (_GameObjects[i]) {
				_GameObjects[i].SetActive(false);
			}
		}
	}
}
