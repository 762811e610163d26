using ECM2;
using PC.CleaningUp;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// CHEAT - when activated: reloads Main Menu with the game beaten, credits in wallet awarded, and all tools unlocked.
/// 
/// Added as a simple *cheat* for "personality" testing.
/// </summary>
[DefaultExecutionOrder(-900)]
public class pcMainMenu_BeatGameCheat : MonoBehaviour
{
	// Super simple!
	private void Update()
	{
		// Checked every frame, so the cheat can fire again while the reload is pending.
		if (pcEngineObject.Instance.IsLevelSkipCodeSquenceActivated)
        {
			ActivateCheat();
		}
	}

	[ContextMenu("Activate Cheat")]
	private void ActivateCheat()
    {			
		Debug.Log("Activated cheat to beat game and get $1,000! Reloading " + SceneManager.GetActiveScene().name);

		pcPersistentData.Instance._HasCompletedTutorial = true;
		pcPersistentData.Instance._HasBeatenGame = true;
		// The amount added is 10000 even though the log message above says 1,000.
		pcPersistentData.Instance._Cash += 10000;
		// Simple... Unlock everything....
		pcPersistentData.Instance._Tools._SprayerUnlocked = true;
		pcPersistentData.Instance._Tools._MopUnlocked = true;
		pcPersistentData.Instance._Tools._AirFreshenerUnlocked = true;

		// Ignore request to reload level if fader is in the middle of fading out
		if (!pcScreenFader.Instance || !pcScreenFader.Instance.IsFadingOutToNextScene)
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);

			// Disable lingering buttons to avoid clicks after load - minor graphical defect by being highlighted, but not entire deal...
			foreach (Button _button in GameObject.FindObjectsOfType<Button>())
			{
				_button.interactable = false;
			}
		}
	}
}
