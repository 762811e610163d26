/*
 * Slides a level info panel in from the side when a marker is shown and back out when it is
 * hidden, filling in the name, description and beaten icon. Start records the panel's resting
 * position, pushes it _HiddenOffset to the right, and prepares three icon panels whose first child
 * serves as a hidden template. Update moves the panel each frame toward the resting or the hidden
 * position depending on IsShowing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class pcOverWorld_LevelInfoCanvas : MonoBehaviour
{
    public float _HiddenOffset = 800.0f;
    public float _TransitionDuration = 0.5f;

    private CanvasGroup _myCanvasGroup;
    public UnityEngine.UI.Graphic _InfoPanel;
    private Vector2 _InfoPanelBasePos;

    [System.Serializable]
    public class CIconPanel
    {
        public UnityEngine.UI.Graphic _Panel;
        public Sprite _IconGood;
        public Sprite _IconBad;

        [HideInInspector]
        public UnityEngine.UI.Image _IconTemplate;
    }
    

    [Header("Self References")]
    public TextMeshProUGUI _txtName;
    public TextMeshProUGUI _txtDesc;
    public GameObject _BeatenIcon;
    public GameObject _StatsContainer;
    public GameObject _RaceContainer;
    public TextMeshProUGUI _txtCrowputation;

    public CIconPanel _pnlQuestIconsPanel;
    public CIconPanel _pnlRaceIconsPanel;
    public CIconPanel _pnlDecorIconsPanel;

    public GameObject _DeleteLevelDataPrompt;

    public GameObject _ControlsPanel;

    public bool IsShowing { get; private set; }

    pcPersistentData _PersistenData;
    pcQuestPersistentData _QuestData;

    void Start()
    {
        _InfoPanelBasePos = _InfoPanel.rectTransform.anchoredPosition;
        _InfoPanel.rectTransform.anchoredPosition = new Vector2(_InfoPanelBasePos.x + _HiddenOffset, _InfoPanelBasePos.y);

        _myCanvasGroup = GetComponentInChildren<CanvasGroup>();
        _myCanvasGroup.alpha = 1.0f;

        // Setup Icons
        _pnlQuestIconsPanel._IconTemplate = _pnlQuestIconsPanel._Panel.transform.GetChild(0).GetComponent<Image>();
        // Child 0 of each icon panel is taken as the template and hidden, so the real icons start
        // at child index 1.
        _pnlQuestIconsPanel._IconTemplate.gameObject.SetActive(false);

        _pnlRaceIconsPanel._IconTemplate = _pnlRaceIconsPanel._Panel.transform.GetChild(0).GetComponent<Image>();
        _pnlRaceIconsPanel._IconTemplate.gameObject.SetActive(false);

        _pnlDecorIconsPanel._IconTemplate = _pnlDecorIconsPanel._Panel.transform.GetChild(0).GetComponent<Image>();
        _pnlDecorIconsPanel._IconTemplate.gameObject.SetActive(false);

        _BeatenIcon.gameObject.SetActive(false);

        _PersistenData = pcPersistentData.Instance;

        _QuestData = _PersistenData.GetComponent<pcQuestPersistentData>();
    }

    void Update ()
    {
        Vector2 NewInfoPanelPos = _InfoPanel.rectTransform.anchoredPosition;
        // Speed is _HiddenOffset / _TransitionDuration per second: with 800 and 0.5 that is 1600
        // units/s, so a full slide takes half a second; the clamp keeps the panel between resting
        // and fully hidden.
        NewInfoPanelPos.x += (IsShowing ? -1 : 1) * _HiddenOffset * Time.deltaTime / _TransitionDuration;
        NewInfoPanelPos.x = Mathf.Clamp(NewInfoPanelPos.x, _InfoPanelBasePos.x, _InfoPanelBasePos.x + _HiddenOffset);
        _InfoPanel.rectTransform.anchoredPosition = NewInfoPanelPos;
    }
    [ContextMenu("Show in Editor")]
    public void ShowInfoPanel(pcOverWorld_LevelMarker inMarker)
    {
        pcLevelDefinition inLevelDefinition = inMarker._LevelDefinition;
        _txtName.text = inLevelDefinition.GetNameLocalized();
        _txtDesc.text = inLevelDefinition.GetDescriptionLocalized();
        _BeatenIcon.SetActive(inMarker._IsBeaten);
        // Only the flag is set here; Update performs the slide-in over the following frames.
        IsShowing = true;
    }

    void RefreshPanel(CIconPanel inPanel, int inUnlockedCount, int inTotalCount)
    {
        Transform PanelTrans = inPanel._Panel.transform;

        // Loops over icon slots 1 to inTotalCount, plus any extra existing children so they can be
        // hidden. With total 3, unlocked 1 and two children (the template and one icon), slot 1
        // reuses that icon as good, and slots 2 and 3 are cloned from the template and set bad.
        for (int Lp = 1; Lp < Mathf.Max(inTotalCount + 1, PanelTrans.childCount); ++Lp)
        {
            if (Lp - 1 >= inTotalCount)
            {
                PanelTrans.transform.GetChild(Lp).gameObject.SetActive(false);
                continue;
            }
            if (Lp >= PanelTrans.childCount)
            {
                // Appending a clone makes it child Lp, because slots are filled in order and Lp
                // equals childCount at that point.
                GameObject NewIcon = Instantiate(inPanel._IconTemplate.gameObject, PanelTrans);
                NewIcon.SetActive(true);
            }

            GameObject IconGO = PanelTrans.transform.GetChild(Lp).gameObject;
            IconGO.SetActive(true);
            Sprite IconSprite = Lp - 1 < inUnlockedCount ? inPanel._IconGood : inPanel._IconBad;
            IconGO.GetComponent<Image>().sprite = IconSprite;
        }
    }

    [ContextMenu("Hide in Editor")]
    public void HideInfoPanel()
    {
        IsShowing = false;
       
    }
}
