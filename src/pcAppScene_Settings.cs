/*
 * Quit button handler. It starts a fade to the active scenario's main menu scene and turns off
 * interaction on the parent CanvasGroup so no further clicks get through. It then fades out the
 * music player if there is one and plays the quit sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class pcAppScene_Settings : pcAppScene_PanelLogicBase
{
    public PC.CAudioClipList _SfxQuit;

    public void OnQuitClick()
    {
        pcEngineObject.FadeOutAndChangeScene(pcEngineObject.Instance.GetActiveScenario()._MainMenuScene, false);

        CanvasGroup cg = gameObject.GetComponentInParent<CanvasGroup>();
        if (cg)
        {
            cg.interactable = false;
        }

        pcMusicPlayer musicPlayer = FindAnyObjectByType<pcMusicPlayer>();
        if (musicPlayer)
        {
            musicPlayer.FadeOut();
        }
        
        _SfxQuit.Play();
    }
}
