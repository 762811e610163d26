/*
 * Counts _Delay down by frame time, then loads _NextScene once and disables itself so the load is
 * not repeated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class pcBoot_Logic : MonoBehaviour
{
    public string _NextScene = "pcSplashScreens";

    public float _Delay = 0.1f;
	
	// Update is called once per frame
	void Update()
    {
        if (_Delay > 0)
        {
            _Delay -= Time.deltaTime;
            return;
        }

        SceneManager.LoadScene(_NextScene);

        this.enabled = false;
    }
}
