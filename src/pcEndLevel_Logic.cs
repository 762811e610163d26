/*
 * Plays the level ending. After delays it shows a spotlight and starts a cutscene. When the
 * cutscene reports its end, it plays a sound, marks the game and the level beaten, saves, and then
 * leaves for the main menu or the next scene.
 */
using PC;
using UnityEngine;

public class pcEndLevel_Logic : MonoBehaviour
{
    public GameObject _SpotlightContainer;
    public CAudioClipList _ShowSpotlightSFX;
    public bool _ShowSpotlight = true;
    public float _ShowSpotlightDelay = 1f;

    public pcCutscene _Cutscene;

    public bool _PlayCutscene = true;
    public float _PlayCutsceneDelay = 2f;

    public CAudioClipList _OnEndSFX;
    public bool _OnEndPlaySFX = true;

    public float _OnEndFadeoutDelay = 4f;

    public bool _OnEndReturnToMainMenu = true;

    void Start()
    {
        if( _SpotlightContainer && _ShowSpotlight )
        {
            _SpotlightContainer.SetActive( false );
            // Invoke looks methods up by name, so renaming ShowSpotlight, PlayCutscene or EndLevel
            // silently stops them from running.
            Invoke( "ShowSpotlight", _ShowSpotlightDelay );
        }

        if( _PlayCutscene && _Cutscene)
        {
            _Cutscene._OnEndEvent.AddListener( ( inC ) => { OnCutsceneEnd( inC ); } );
            // The cutscene also waits for the spotlight, so with the default values it starts at 2
            // + 1 = 3 s.
            Invoke( "PlayCutscene", _PlayCutsceneDelay + ( _ShowSpotlight ? _ShowSpotlightDelay : 0f ));
        }
    }

    void ShowSpotlight()
    {
        _SpotlightContainer.gameObject.SetActive( true );

        _ShowSpotlightSFX.Play();
    }

    void PlayCutscene()
    {
        _Cutscene.CutsceneStart();
    }

    public void OnCutsceneEnd( pcCutscene inC )
    {
        if( _OnEndPlaySFX ) { _OnEndSFX.Play(); }

        Invoke( "EndLevel", _OnEndFadeoutDelay );
    }

    void EndLevel()
    {
        Debug.Log( "Marking as Game Beaten!" );
        pcPersistentData.Instance._HasBeatenGame = true;

        pcLevelLogic_CU.InstanceCU.MarkLevelBeaten();

        // Saving comes after both beaten flags are set so the save includes them, and before the
        // scene changes.
        pcSaveGameManager.Instance.SaveGame();

        if (_OnEndReturnToMainMenu)
        {
            pcEngineObject.FadeOutAndChangeScene( pcEngineObject.Instance.GetActiveScenario()._MainMenuScene, false );
        }
        else
        {
            pcLevelLogic_CU.InstanceCU.TransitionToNextScene();
        }
    }
}
