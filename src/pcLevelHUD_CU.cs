/*
 * Drives the in-level HUD each frame. It shows or hides its canvas for the HUD setting, photo mode
 * and cutscenes, prints the play timer, and mirrors the active tool's name, sprite, colors and
 * cleaned percentage. It also animates short-lived penalty and bonus boxes. Start caches the tool
 * manager, canvas, box positions and settings, and registers for level-end, penalty, bonus and
 * config-change events, which OnDestroy unregisters. The event callbacks only set flags or restart
 * timers; Update reads that state, does all the per-frame drawing, and stops entirely once the
 * level has ended.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Text;

public class pcLevelHUD_CU : MonoBehaviour, ILevelEndingEvent, pcLevelPenaltySystem.IPenaltyIncurred, pcLevelBonusSystem.IBonusIncurred, IConfigSettingChanged
{
    public bool _HideOnLevelEnd = true;
    public bool _HideDuringCutscene = true;

    [Header("Timer")]
    public TextMeshProUGUI _txtTime;

    [Header("Controls info")]
    public GameObject _ControlsInfo;
    public const string sControlsConfigKey = "HUD.ShowControls";

    [Header("Tool Info")]
    public TextMeshProUGUI _txtToolName;
    public Image _imgToolSprtie;
    public Image _imgToolSprtieBackground;
    /// <summary>
    /// Brightens the tool color for the sprite background: at the default 1.5, a tool color of
    /// (0.4, 0.6, 0.2) becomes (0.6, 0.9, 0.3), with alpha forced to 1.
    /// </summary>
    public float _imgToolSprtieBackgroundColorMul = 1.5f;

    [Header("Tool Bar")]
    public GameObject _ToolInfoContainer;
    public Slider _ToolProgressBar;
    public Image _ToolProgressBarFill;
    public Image _ToolProgressBarBackground;
    /// <summary>
    /// Floor of the progress bar, so an uncleaned system still shows a sliver of fill; the bar
    /// value is lerped from this floor up to 1.
    /// </summary>
    public float _ToolProgressBar_MinAmount = 0.1f;
    public bool _ToolProgressBar_ColorizeBackground = true;
    public TextMeshProUGUI _ToolProgressText;
    public GameObject _ToolFullyCleanedIcon;

    [Header("Extra Tasks")]
    public GameObject _ExtraTasksContainer;
    public TextMeshProUGUI _txtExtraTasks;
    public bool _ExtraTasksBiggerIfPaused = true;
    public float _ExtraTasksBiggerMul = 1.5f;
    /// <summary>
    /// Scale captured in Start; Update multiplies this stored value each frame, so the paused
    /// enlargement never compounds.
    /// </summary>
    Vector3 _ExtraTasksBaseScale = Vector3.one;

    [Header("Penalty Effect")]
    public bool _PlayPenaltyEffect = true;
    public RectTransform _PenaltyBox;
    public float _PenaltyBoxShowDuration = 2f;
    public float _PenaltyBoxMoveSpeed = 30f;
    protected CanvasGroup _PenaltyBoxCanvasGroup;
    protected Vector3 _PenaltyBoxBasePos;
    /// <summary>
    /// Seconds since the penalty box was triggered; a negative value means no penalty animation has
    /// been started yet.
    /// </summary>
    protected float _PenaltyShowTimer = -1f;

    [Header("Bonus Effect")]
    public bool _PlayBonusEffect = true;
    public RectTransform _BonusBox;
    public float _BonusBoxShowDuration = 2f;
    public float _BonusBoxMoveSpeed = 30f;
    protected CanvasGroup _BonusBoxCanvasGroup;
    protected Vector3 _BonusBoxBasePos;
    protected float _BonusShowTimer = -1f;

    /// <summary>
    /// Read once from the GAME.ShowHUD setting in Start; OnConfigSettingChanged does not re-read
    /// it, so while it is false Update keeps the canvas disabled.
    /// </summary>
    bool _ConfigShow = true;

    pcPlayer_ToolManager _PlayerToolManager;
    /// <summary>
    /// Set by OnLevelEnding; once it is true, Update returns immediately and the HUD keeps its last
    /// state.
    /// </summary>
    bool _HasLevelEnded = false;
    Canvas _myCanvas = null;

    //---------------------------------------------------------------

    void Start()
    {
        _myCanvas = GetComponentInChildren<Canvas>();

        pcEventSystem.Register<ILevelEndingEvent>(this);
        pcEventSystem.Register<pcLevelPenaltySystem.IPenaltyIncurred>(this);
        pcEventSystem.Register<pcLevelBonusSystem.IBonusIncurred>(this);
        pcEventSystem.Register<IConfigSettingChanged>(this);

        _PlayerToolManager = FindObjectOfType<pcPlayer_ToolManager>();

        if (_ToolFullyCleanedIcon)
        { _ToolFullyCleanedIcon.gameObject.SetActive(false); }

        // Both boxes need a CanvasGroup for fading. They are left active but fully transparent,
        // and their anchored positions are saved so each trigger restarts the slide from the same
        // spot.
        _PenaltyBoxCanvasGroup = _PenaltyBox.GetComponent<CanvasGroup>();
        _PenaltyBoxBasePos = _PenaltyBox.anchoredPosition;
        _PenaltyBoxCanvasGroup.alpha = 0f;
        _PenaltyBox.gameObject.SetActive(true);

        _BonusBoxCanvasGroup = _BonusBox.GetComponent<CanvasGroup>();
        _BonusBoxBasePos = _BonusBox.anchoredPosition;
        _BonusBoxCanvasGroup.alpha = 0f;
        _BonusBox.gameObject.SetActive(true);

        _ConfigShow = pcConfig.Instance.GetBool("GAME.ShowHUD", _ConfigShow);

        if (_ExtraTasksContainer)
        {
            _ExtraTasksBaseScale = _ExtraTasksContainer.transform.localScale;
        }
        // Extra tasks are shown only when level settings exist, the definition flags extra tasks
        // and a text ID is set; the text is the first line found for that ID.
        var levelDefinition = pcLevelSettings.Instance ? pcLevelSettings.Instance._LevelDefinition : null;
        if (levelDefinition && levelDefinition._HasExtraTasks && !string.IsNullOrEmpty(levelDefinition._ExtraTasksTextID))
        {
            _ExtraTasksContainer.SetActive(true);
            _txtExtraTasks.text = pcCutsceneLinesLibrary.Instance.GetFirstLine(levelDefinition._ExtraTasksTextID);
        }
        else
        {
            _ExtraTasksContainer.SetActive(false);
        }

        RefreshControlsBox();
    }

    void OnDestroy()
    {
        pcEventSystem.Unregister<IConfigSettingChanged>(this);
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
        pcEventSystem.Unregister<pcLevelPenaltySystem.IPenaltyIncurred>(this);
        pcEventSystem.Unregister<pcLevelBonusSystem.IBonusIncurred>(this);
    }

    //---------------------------------------------------------------

    pcPlayer_Tool_Base _LastEquippedTool = null;
    /// <summary>
    /// Level end and photo mode return before anything else, so they also freeze canvas visibility
    /// in whatever state it was in.
    /// </summary>
    void Update()
    {
        if (_HasLevelEnded) { return; }

        if (pcPhotoMode.IsPhotomodeActive) { return; }

        if (!_ConfigShow)
        {
            _myCanvas.enabled = false;
            return;
        }

        if (_HideDuringCutscene)
        {
            // Recomputed every frame, so the canvas comes back as soon as the cutscene stops.
            _myCanvas.enabled = !pcCutscene.IsCutscenePlaying;
        }

        if (_txtTime)
        {
            // The timer setting is polled every frame, so toggling it takes effect without an
            // event.
            if (pcConfig.Instance.GetBool("HUD.ShowLevelTimer", false))
            {
                _txtTime.gameObject.SetActive(true);
                _txtTime.text = TimeToDisplayString(pcLevelStats.Instance.LevelPlayDuration);
            }
            else
            {
                _txtTime.gameObject.SetActive(false);
            }
        }

        var tActiveTool = _PlayerToolManager.ActiveTool;
        if (tActiveTool)
        {
            var bIsFullyCleaned = tActiveTool.GetIsSystemFullyCleaned();
            // Mathf.Lerp clamps its factor to 0..1. With the default minimum of 0.1, a cleaned
            // amount of 0.5 gives a bar value of 0.55, and 0 still gives 0.1.
            _ToolProgressBar.value = Mathf.Lerp(_ToolProgressBar_MinAmount, 1f, tActiveTool.GetSystemCleanedAmount());
            // The label uses the raw amount floored, not the bar value: 0.999 shows 99% unless the
            // tool reports the system fully cleaned, which forces 100%.
            int iPercentCleaned = bIsFullyCleaned ? 100 : Mathf.Clamp(Mathf.FloorToInt(tActiveTool.GetSystemCleanedAmount() * 100f), 0, 100);
            _ToolProgressText.text = string.Format("{0}%", iPercentCleaned.ToString());

            if (_ToolFullyCleanedIcon)
            {
                _ToolFullyCleanedIcon.gameObject.SetActive(bIsFullyCleaned);
            }
        }
        // Tool visuals are rebuilt only when the active tool changes. The first frame compares
        // against null, so a tool already equipped at start is set up then.
        if (_LastEquippedTool != tActiveTool)
        {
            _LastEquippedTool = tActiveTool;
            if (tActiveTool)
            {
                _ToolInfoContainer.gameObject.SetActive(true);
                _txtToolName.text = tActiveTool ? tActiveTool.name : "";
                _imgToolSprtie.sprite = tActiveTool ? tActiveTool._DisplaySprite : null;
                _imgToolSprtieBackground.color = new Color(tActiveTool._ProgressBarColor.r * _imgToolSprtieBackgroundColorMul, tActiveTool._ProgressBarColor.g * _imgToolSprtieBackgroundColorMul, tActiveTool._ProgressBarColor.b * _imgToolSprtieBackgroundColorMul, 1f);
                _ToolProgressBarFill.color = tActiveTool._ProgressBarColor;
                // The bar background uses half the tool color, so (0.4, 0.6, 0.2) becomes (0.2,
                // 0.3, 0.1).
                if (_ToolProgressBar_ColorizeBackground) { _ToolProgressBarBackground.color = new Color(tActiveTool._ProgressBarColor.r * 0.5f, tActiveTool._ProgressBarColor.g * 0.5f, tActiveTool._ProgressBarColor.b * 0.5f, 1f); }
            }
            else
            {
                _ToolInfoContainer.gameObject.SetActive(false);
                _txtToolName.text = "";
                _imgToolSprtie.sprite = null;
            }
        }

        // The box slides down at the move speed per second while its alpha fades. With the
        // defaults of a 2 s duration and a 0.5 s fade, it fades in over the first 0.5 s and stays
        // opaque until 1.5 s. At 1.75 s its alpha is (2 - 1.75) / 0.5 = 0.5.
        if (_PenaltyShowTimer >= 0f)
        {
            var tNewPos = _PenaltyBox.anchoredPosition;
            tNewPos.y -= _PenaltyBoxMoveSpeed * Time.deltaTime;
            _PenaltyBox.anchoredPosition = tNewPos;

            float fFadeDuration = .5f;
            if (_PenaltyShowTimer < fFadeDuration)
            {
                _PenaltyBoxCanvasGroup.alpha = Mathf.Clamp01(_PenaltyShowTimer / fFadeDuration);
            }
            else if (_PenaltyShowTimer > _PenaltyBoxShowDuration - fFadeDuration)
            {
                _PenaltyBoxCanvasGroup.alpha = Mathf.Clamp01((_PenaltyBoxShowDuration - _PenaltyShowTimer) / fFadeDuration);
            }
            else
            {
                _PenaltyBoxCanvasGroup.alpha = 1f;
            }

            _PenaltyShowTimer += Time.deltaTime;
            // Once past the show duration, the box is made transparent and deactivated;
            // ShowPenalty reactivates it.
            if (_PenaltyShowTimer > _PenaltyBoxShowDuration)
            {
                _PenaltyBoxCanvasGroup.alpha = 0f;
                _PenaltyBox.gameObject.SetActive(false);
            }
        }

        // Uses the same slide and fade as the penalty box, with the bonus box's own duration and
        // speed.
        if (_BonusShowTimer >= 0f)
        {
            var tNewPos = _BonusBox.anchoredPosition;
            tNewPos.y -= _BonusBoxMoveSpeed * Time.deltaTime;
            _BonusBox.anchoredPosition = tNewPos;

            float fFadeDuration = .5f;
            if (_BonusShowTimer < fFadeDuration)
            {
                _BonusBoxCanvasGroup.alpha = Mathf.Clamp01(_BonusShowTimer / fFadeDuration);
            }
            else if (_BonusShowTimer > _BonusBoxShowDuration - fFadeDuration)
            {
                _BonusBoxCanvasGroup.alpha = Mathf.Clamp01((_BonusBoxShowDuration - _BonusShowTimer) / fFadeDuration);
            }
            else
            {
                _BonusBoxCanvasGroup.alpha = 1f;
            }

            _BonusShowTimer += Time.deltaTime;
            if (_BonusShowTimer > _BonusBoxShowDuration)
            {
                _BonusBoxCanvasGroup.alpha = 0f;
                _BonusBox.gameObject.SetActive(false);
            }
        }

        // A time scale of exactly zero counts as paused and scales the container by the multiplier
        // (1.5 by default); any positive time scale restores the base scale.
        if (_ExtraTasksBiggerIfPaused && _ExtraTasksContainer)
        {
            //It is a bit hackish, but we're unable to modify the scale of the UI objects in the update functions of those sections (ie. when [Open] is called)
            _ExtraTasksContainer.transform.localScale = _ExtraTasksBaseScale * (Time.timeScale > 0f ? 1f : _ExtraTasksBiggerMul);
        }
    }

    //---------------------------------------------------------------

    public void OnLevelEnding()
    {
        // The flag is set before any hiding, so Update stops even when _HideOnLevelEnd leaves the
        // HUD visible.
        _HasLevelEnded = true;

        if (_HideOnLevelEnd)
        {
            gameObject.SetActive(false);
        }
    }

    //---------------------------------------------------------------

    public void OnPenaltyIncurred()
    {
        ShowPenalty();
    }
    /// <summary>
    /// Every call restarts the animation from the saved position at zero alpha, so a penalty
    /// arriving mid-animation replaces the one on screen rather than queuing.
    /// </summary>
    public void ShowPenalty()
    {
        if (!_PlayPenaltyEffect) { return; }

        _PenaltyShowTimer = 0f;
        _PenaltyBox.anchoredPosition = _PenaltyBoxBasePos;
        _PenaltyBoxCanvasGroup.alpha = 0f;
        _PenaltyBox.gameObject.SetActive(true);
    }

    //---------------------------------------------------------------

    public void OnBonusIncurred()
    {
        // Restarts the bonus animation the same way ShowPenalty does, unless the effect is turned
        // off.
        if (!_PlayBonusEffect) { return; }

        _BonusShowTimer = 0f;
        _BonusBox.anchoredPosition = _BonusBoxBasePos;
        _BonusBoxCanvasGroup.alpha = 0f;
        _BonusBox.gameObject.SetActive(true);
    }

    //---------------------------------------------------------------

    protected static StringBuilder sStringBuilder = new StringBuilder();
    /// <summary>
    /// Every call reuses the shared static builder, so no builder is allocated per call; ToString
    /// hands back a separate string.
    /// </summary>
    public static string TimeToDisplayString(float inTime)
    {
        float fRemainTime = inTime;

        int iSeconds = 0;
        int iMinutes = 0;

        // Whole minutes are removed by repeated subtraction, which leaves the seconds part below
        // 60.
        while (fRemainTime >= 60f)
        {
            fRemainTime -= 60f;
            ++iMinutes;
        }

        iSeconds = Mathf.FloorToInt(fRemainTime);

        sStringBuilder.Clear();

        // For example, 125.7 gives 2 minutes and 5 seconds, printed as 2:05s; 42.3 prints 42s; a
        // time under one second gets an extra leading 0 and prints 00s.
        if (iMinutes > 0)
        {
            sStringBuilder.Append(iMinutes);
            sStringBuilder.Append(":");

            sStringBuilder.Append(iSeconds >= 10 ? "" : "0");
            sStringBuilder.Append(iSeconds);
            sStringBuilder.Append("s");
        }
        else
        {
            if (iSeconds < 1)
            {
                sStringBuilder.Append("0");
            }

            sStringBuilder.Append(iSeconds);
            sStringBuilder.Append("s");
        }

        return sStringBuilder.ToString();
    }

    //---------------------------------------------------------------

    public void OnConfigSettingChanged(string inSetting)
    {
        // The key is compared case-insensitively, and only the controls setting triggers a refresh
        // here.
        if (inSetting.ToLower() == sControlsConfigKey.ToLower())
        {
            RefreshControlsBox();
        }
    }

    //---------------------------------------------------------------
    private void RefreshControlsBox()
    {
        if (_ControlsInfo)
        {
            // The controls box is shown by default when the setting gives no value.
            _ControlsInfo.SetActive(pcConfig.Instance.GetBool(sControlsConfigKey, true));
        }
    }

    //---------------------------------------------------------------

}
