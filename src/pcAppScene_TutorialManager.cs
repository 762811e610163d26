/*
 * Plays at most one tutorial cutscene per activation of this object, chosen from flags saved in
 * persistent data. After _StartDelay, Update runs a small state machine. State 0 checks which
 * tutorial is due, 1 plays it while fading the darkener in, 2 fades the darkener out, and 3 ends.
 * Each tutorial's flag is set before it plays, so it never repeats even if the cutscene is cut
 * short. While a tutorial runs, the main canvas is locked and the UI selection is saved so it can
 * be restored afterwards.
 */
using PC;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcAppScene_TutorialManager : MonoBehaviour
{
    public CanvasGroup _MainCanvas;
    public CanvasGroup _DarkenerCanvas;
    public GameObject _IntroTutorial;
    public GameObject _StarsExplanationTutorial;
    public GameObject _SpendReminderTutorial;

    public float _StartDelay = 2.0f;
    public int _StarsExplanationTutorialWhenLevelsBeaten = 3;
    public int _SpendReminderTutorial_MoneyMin = 200;
    public int _SpendReminderTutorial_LevelsBeatenMin = 3;
    public int _SpendReminderTutorial_LevelsBeatenMax = 10;


    private pcCutscene _CurrentCutscene;
    private int _PlayState;
    private GameObject _LastSelectedGO;

    void Start()
    {
        // The darkener and all three tutorials start hidden, and each one is enabled only when it
        // plays.
        _DarkenerCanvas.alpha = 0;
        _DarkenerCanvas.gameObject.SetActive(false);

        _IntroTutorial.gameObject.SetActive(false);
        _StarsExplanationTutorial.gameObject.SetActive(false);
        _SpendReminderTutorial.gameObject.SetActive(false);
    }

    void Update()
    {
        if(_StartDelay > 0)
        {
            _StartDelay -= Time.deltaTime;
            return;
        }

        int beatCount = pcPersistentData.Instance.GetLevelBeatenCount();

        // Tutorials are checked in order. If the stars explanation is still pending but too few
        // levels are beaten, the spend reminder is not checked either. For example, with the stars
        // tutorial done, 250 cash and 5 levels beaten, the reminder plays because 250 ≥ 200 and 3
        // ≤ 5 < 10.
        if(_PlayState == 0)
        {
            if(!pcPersistentData.Instance._PlayedAppIntroTutorial)
            {
                pcPersistentData.Instance._PlayedAppIntroTutorial = true;
                PlayTutorial(_IntroTutorial);
            }
            else if(!pcPersistentData.Instance._PlayedStarsExplanationTutorial)
            {
                if(beatCount >= _StarsExplanationTutorialWhenLevelsBeaten)
                {
                    pcPersistentData.Instance._PlayedStarsExplanationTutorial = true;
                    PlayTutorial(_StarsExplanationTutorial);
                }
            }
            else if(!pcPersistentData.Instance._PlayedCashSpendReminderTutorial && pcPersistentData.Instance._Cash >= _SpendReminderTutorial_MoneyMin && beatCount >= _SpendReminderTutorial_LevelsBeatenMin && beatCount < _SpendReminderTutorial_LevelsBeatenMax)
            {
                pcPersistentData.Instance._PlayedCashSpendReminderTutorial = true;
                PlayTutorial(_SpendReminderTutorial);
            }
        }
        else if(_PlayState == 1)
        {
            // Alpha rises by 1 per second, so the darkener is fully opaque after about one second.
            _DarkenerCanvas.alpha = Mathf.Clamp01(_DarkenerCanvas.alpha + Time.deltaTime);
            if(!_CurrentCutscene.IsPlaying)
            {
                _PlayState = 2;
            }
        }
        else if(_PlayState == 2)
        {
            // Fades out at the same rate. The tutorial ends only once the darkener is fully
            // transparent.
            _DarkenerCanvas.alpha = Mathf.Clamp01(_DarkenerCanvas.alpha - Time.deltaTime);
            if(_DarkenerCanvas.alpha <= 0)
            {
                EndTutorial();
            }
        }
    }

    private void PlayTutorial(GameObject inT)
    {
        inT.SetActive(true);
        pcCutscene c = inT.GetComponentInChildren<pcCutscene>();
        c.CutsceneStart();
        _CurrentCutscene = c;
        _DarkenerCanvas.gameObject.SetActive(true);
        _PlayState = 1;

        // The saved selection lets EndTutorial give keyboard or pad focus back to the same
        // element.
        _LastSelectedGO = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(null); // Deselect, we will need to reselect on end
        _MainCanvas.interactable = false;
    }

    private void EndTutorial()
    {
        // State 3 matches no branch. The object is also disabled, so no further tutorial plays
        // until it is enabled again.
        _PlayState = 3;
        _MainCanvas.interactable = true;
        EventSystem.current.SetSelectedGameObject(_LastSelectedGO); // Reselect whatever last selected

        gameObject.SetActive(false);
    }
}
