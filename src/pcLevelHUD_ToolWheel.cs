/*
 * Pops up a wheel of tool slots for a short time whenever the player's active tool changes,
 * highlighting the selected tool and showing a lock icon for locked ones. Start pairs each child
 * of the wheel object with the tool manager's tool list by index. Update then watches the active
 * tool, restyles every slot on a change and counts the display timer down. Config-change and
 * level-end events switch the wheel off.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using K;

/// <summary>
/// Runs its Update after scripts with a lower execution order, including those at the default
/// order.
/// </summary>
[DefaultExecutionOrder(100)]
public class pcLevelHUD_ToolWheel : MonoBehaviour, IConfigSettingChanged, ILevelEndingEvent
{
    public GameObject _ToolWheel;
    public Sprite _LockedIcon;
    public float _DisplayDuration = 1f;

    [Header("Selected and Not Selected display properties")]
    public float _SelectedScale = 1.5f;
    public float _SelectedIconOpacity = 1f;
    public float _NotSelectedScale = 1f;
    public float _NotSelectedIconOpacity = 1f;
    public Color _NotSelectedBgColor = Color.gray;

    /// <summary>
    /// Seconds left before the wheel hides; zero or below means no countdown is running.
    /// </summary>
    float _ShowTimer = -1f;
    bool _IsConfigEnabled = true;
    public const string sControlsConfigKey = "HUD.ShowToolWheel";

    Canvas _myCanvas = null;
    pcPlayer_ToolManager _PlayerToolManager;
    pcPlayer_Tool_Base _LastEquippedTool = null;

    [System.Serializable]
    public class CToolInfo
    {
        public pcPlayer_Tool_Base _Tool;
        public RectTransform _RectTransform;
        public Image _ToolIcon;
        public Image _Background;
    }

    /// <summary>
    /// Holds one entry per wheel child that has a matching tool, in tool-list order.
    /// </summary>
    List<CToolInfo> _Tools = new List<CToolInfo>();

    //---------------------------------------------------------------

    void Awake()
    {
        _myCanvas = GetComponentInChildren<Canvas>();
        // The wheel stays hidden until the first tool change.
        _ToolWheel.SetActive(false);
    }

    void Start()
    {
        _PlayerToolManager = FindObjectOfType<pcPlayer_ToolManager>();
        // Starting from the current tool stops the wheel popping up on the first frame, which
        // would happen if the cached tool began as null.
        _LastEquippedTool = _PlayerToolManager.ActiveTool;  // no modification at the first update.

        var tAllAvailableTools = _PlayerToolManager.AllToolList;

        // A count mismatch is only logged: children beyond the tool count are hidden, and tools
        // beyond the child count get no slot.
        if (tAllAvailableTools.Count != _ToolWheel.transform.childCount)
        {
            Debug.LogError("Tool Wheel number of sprites [" + _ToolWheel.transform.childCount + "] doesn't match available tools count [" + tAllAvailableTools.Count + "]");
        }

        for (int i = 0; i < _ToolWheel.transform.childCount; i++)
        {
            var tTr = _ToolWheel.transform.GetChild(i).GetComponent<RectTransform>();
            if (i < tAllAvailableTools.Count)
            {
                var tToolInfo = new CToolInfo();
                tToolInfo._RectTransform = tTr;
                tToolInfo._Tool = tAllAvailableTools[i];
                tToolInfo._ToolIcon = tTr.gameObject.GetChildComponentRecursive<Image>("imgIcon");
                tToolInfo._Background = tTr.GetComponent<Image>();

                _Tools.Add(tToolInfo);
            }
            else
            {
                tTr.gameObject.SetActive(false);
            }
        }

        _IsConfigEnabled = pcConfig.Instance.GetBool(sControlsConfigKey, _IsConfigEnabled);

        pcEventSystem.Register<IConfigSettingChanged>(this);
        pcEventSystem.Register<ILevelEndingEvent>(this);
    }

    //---------------------------------------------------------------

    void OnDestroy()
    {
        pcEventSystem.Unregister<IConfigSettingChanged>(this);
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
    }

    //---------------------------------------------------------------

    void Update()
    {
        // While the canvas is disabled, the cached tool is not updated, so a tool change made
        // meanwhile shows the wheel once the canvas is enabled again. The config-off path below
        // behaves the same way.
        if (!_myCanvas.enabled) { return; }

        if (!_IsConfigEnabled)
        {
            if (_ToolWheel.activeSelf)
            {
                _ToolWheel.SetActive(false);
                _ShowTimer = -1f;
            }
            return;
        }

        pcPlayer_Tool_Base tActiveTool = _PlayerToolManager.ActiveTool;

        if (tActiveTool != _LastEquippedTool)
        {
            _LastEquippedTool = tActiveTool;

            for (int i = 0; i < _Tools.Count; i++)
            {
                var tTool = _Tools[i];

                bool bIsSelected = (tActiveTool == tTool._Tool);

                // Locked tools show the shared lock sprite instead of their own.
                tTool._ToolIcon.sprite = tTool._Tool.IsUnlocked() ? tTool._Tool._DisplaySprite : _LockedIcon;

                if (bIsSelected)
                {
                    // Moving the selected slot last among its siblings draws it on top of the
                    // others.
                    tTool._RectTransform.SetAsLastSibling();

                    tTool._RectTransform.localScale = Vector3.one * _SelectedScale;
                    tTool._Background.color = tTool._Tool._ProgressBarColor;
                    // Only alpha changes; the icon's existing RGB is kept.
                    tTool._ToolIcon.color = new Color(tTool._ToolIcon.color.r, tTool._ToolIcon.color.g, tTool._ToolIcon.color.b, _SelectedIconOpacity);
                }
                else
                {
                    tTool._RectTransform.localScale = Vector3.one * _NotSelectedScale;
                    tTool._Background.color = _NotSelectedBgColor;
                    tTool._ToolIcon.color = new Color(tTool._ToolIcon.color.r, tTool._ToolIcon.color.g, tTool._ToolIcon.color.b, _NotSelectedIconOpacity);
                }
            }

            // Each change restarts the countdown. With the default 1 s, the wheel hides on the
            // first frame where the accumulated frame time reaches 1 s.
            _ShowTimer = _DisplayDuration;
            _ToolWheel.gameObject.SetActive(true);
        }

        if (_ShowTimer > 0f)
        {
            _ShowTimer -= Time.deltaTime;

            if (_ShowTimer <= 0f)
            {
                _ToolWheel.gameObject.SetActive(false);
            }
        }
    }

    //---------------------------------------------------------------

    public void OnLevelEnding()
    {
        // Disabling the component stops Update, so the wheel stays hidden for the rest of the
        // level.
        if (!isActiveAndEnabled)
        { return; }

        _ToolWheel.SetActive(false);
        enabled = false;
    }

    //---------------------------------------------------------------

    public void OnConfigSettingChanged(string inSetting)
    {
        // Changes arriving while this component is inactive or disabled are ignored, so the cached
        // flag keeps its old value.
        if (!isActiveAndEnabled)
        { return; }

        if (inSetting.ToLower() == sControlsConfigKey.ToLower())
        {
            _IsConfigEnabled = pcConfig.Instance.GetBool(sControlsConfigKey, _IsConfigEnabled);
        }
    }

    //---------------------------------------------------------------
}
