/*
 * On start, loads _IntroScene while the tutorial isn't completed and that name is set, otherwise
 * the active scenario's overworld scene; an empty _IntroScene skips the tutorial.
 */
using UnityEngine;

public class pcGameStart_Logic : MonoBehaviour
{
    public string _IntroScene = "pcTutorial_01";

	// Use this for initialization
	void Start ()
    {
        string NextScene;

        if (pcPersistentData.Instance._HasCompletedTutorial == false &&
            string.IsNullOrEmpty(_IntroScene) == false)
        {
            NextScene = _IntroScene;
        }
        else
        {
            NextScene = pcEngineObject.Instance.GetActiveScenario()._OverworldScene;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(NextScene);
    }
}
