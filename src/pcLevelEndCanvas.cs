/*
 * Builds and shows the end-of-level summary: star icons, a cash breakdown and play time, all read
 * from pcLevelLogic_CU when the delayed show fires. Awake hides the canvas and caches the star
 * slots, and Start localizes the text templates. Show waits _ShowDelay before Show_Real reveals
 * the panel, fills it, selects the first button and sends MsgLevelEndCanvasShowing to this
 * GameObject's components. The Retry and End buttons hide the canvas and hand the scene transition
 * to the level logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text;
using TMPro;

public class pcLevelEndCanvas : MonoBehaviour
{
    [Header("Summary Screen")]
    public UnityEngine.UI.Graphic _pnlSummaryScreen;
	public GameObject _SummaryScreenFirstButton;
	public TextMeshProUGUI _txtPlayTime;
	public TextMeshProUGUI _txtCashReward;
	public Transform	  _StarsContainer;
	
    public PC.CAudioClipList _ShowSFX;

    public float _ShowDelay = 1;
    Transform[]  _StarIcons;
	
    // Loc Texts
    [Header("Loc Texts")]
    public string _LocGroup = "LevelEndCanvas";
	/// <summary>
	/// These templates hold a literal {0} that is filled with string Replace rather than
	/// string.Format, so any other braces in translated text stay as they are.
	/// </summary>
	public string _PlayTimeText = "Play time: {0}";
	public string _CashRewardText = "Cash Reward: ${0}";
    public string _TotalText = "TOTAL: ${0}";
	
	public string _NoPenaltyText = "No penalties - nice!";
	public string _SinglePenaltyText = "- ${0}";
	public string _SingleBonusText = "+ ${0}";
	
    /// <summary>
    /// Used as the value of TextMeshPro rich-text color tags, so a color name or a hex value fits.
    /// </summary>
    public string _PelantyColor = "red";
    public string _BonusColor = "green";

    [Header("Juice")]
    public bool _PlayShowSFX= true;

    Canvas _myCanvas;

    bool _IsShowing = false;

    pcLevelLogic_CU _LevelLogic;

	void Awake()
	{
        // The search includes inactive children, so the canvas is found even if it is already
        // disabled in the scene.
        _myCanvas = GetComponentInChildren<Canvas>(true);
        _myCanvas.gameObject.SetActive(false);
        _pnlSummaryScreen.gameObject.SetActive(false);

        _LevelLogic = FindObjectOfType<pcLevelLogic_CU>();

        // Cache Stars
        _StarIcons = new Transform[_StarsContainer.childCount];

        for (int i = 0; i < _StarsContainer.childCount; i++)
        {
            _StarIcons[i] = _StarsContainer.GetChild(i);
        }

    }

    private void Start()
    {
        // Loc
        _PlayTimeText = pcTextPreparer.sInstance.Prepare(_PlayTimeText, _LocGroup);
		_CashRewardText = pcTextPreparer.sInstance.Prepare(_CashRewardText, _LocGroup);
		_TotalText = pcTextPreparer.sInstance.Prepare(_TotalText, _LocGroup);
		
		_NoPenaltyText = pcTextPreparer.sInstance.Prepare(_NoPenaltyText, _LocGroup);
		_SinglePenaltyText = pcTextPreparer.sInstance.Prepare(_SinglePenaltyText, _LocGroup);
		_SingleBonusText = pcTextPreparer.sInstance.Prepare(_SingleBonusText, _LocGroup);
    }

    public void Show()
    {
        // Show_Real is called by name once the delay has passed.
        Invoke("Show_Real", _ShowDelay);
    }

	void Show_Real()
	{
        // Show
        _myCanvas.gameObject.SetActive(true);
		_pnlSummaryScreen.gameObject.SetActive(true);

		// Update Summary screen
		UpdateSummaryText();

        // Select Button
        EventSystem.current.SetSelectedGameObject(_SummaryScreenFirstButton);
		_IsShowing = true;

        // FX
        if (_PlayShowSFX)
        {   
            _ShowSFX.Play();
        }

        // Reaches any component on this GameObject with a MsgLevelEndCanvasShowing method, such as
        // the character quote. No receiver is required.
        SendMessage("MsgLevelEndCanvasShowing", SendMessageOptions.DontRequireReceiver);
    }
	
	void UpdateSummaryText()
	{
        //INFO: updates the Text
        // Stars
        for (int i = 0; i < _StarIcons.Length; i++)
        {
            _StarIcons[i].gameObject.SetActive(true);

            // Show available bucket for stars
            if (i >= _LevelLogic.EndMaxStarsCount)
            {
                _StarIcons[i].gameObject.SetActive(false);
                continue;
            }

            _StarIcons[i].gameObject.SetActive(true);

            if (i >= _LevelLogic.EndStarCount)
                    _StarIcons[i].GetChild(0).GetComponent<UnityEngine.UI.Image>().gameObject.SetActive(false);
        }

        // Cash
        var scn =  pcEngineObject.Instance.GetActiveScenario()as pcScenarioInfo_CU;
		var levelStats = pcLevelStats.Instance;
		
		var cashSb = new StringBuilder();
		cashSb.AppendLine(_CashRewardText.Replace("{0}",_LevelLogic.EndMaxCashReward.ToString()));
		
		// add bonuses first (on top)
		if (_LevelLogic.EndBonuses > 0)
		{
			// Writes one line per bonus, each showing the same amount. For example, 2 bonuses with
			// _CashPerBonus 50 print "+ $50" twice in the bonus color.
			for (int i = 0; i < _LevelLogic.EndBonuses; i++)
			{
				cashSb.AppendLine("<color="+ _BonusColor +">" + _SingleBonusText.Replace("{0}", scn._CashPerBonus+"") + "</color>");
			}
		}
		
		// add penalties after
		if (_LevelLogic.EndPenalties > 0)
		{
			for (int i = 0; i < _LevelLogic.EndPenalties; i++)
			{
				cashSb.AppendLine("<color="+ _PelantyColor +">" +_SinglePenaltyText.Replace("{0}",scn._CashCostPerPenalty+"")  +"</color>");
			}
		} 
		else
		{
			// With no penalties, an italic notice takes the place of the penalty lines.
			cashSb.AppendLine("<i>");
			cashSb.AppendLine(""+_NoPenaltyText);
			cashSb.AppendLine("</i>");
		}
		
		// The total appears only when a bonus or penalty changed the base reward. It shows
		// EndCashReward from the level logic, not a sum computed here.
		if (_LevelLogic.EndBonuses > 0 || _LevelLogic.EndPenalties > 0)
		{
			cashSb.AppendLine(_TotalText.Replace("{0}",_LevelLogic.EndCashReward.ToString()));
		}
		
		_txtCashReward.text = cashSb.ToString();
		
		// Play Time
        _txtPlayTime.text = _PlayTimeText.Replace("{0}", TimeToDisplayString(levelStats.LevelPlayDuration));
	}
	
	/// <summary>
	/// Subtracts 60 repeatedly to get whole minutes, then floors the rest to seconds. For example,
	/// 125.7 gives 2 minutes with 5.7 left and prints "2:05s", while 42.3 prints "42s".
	/// </summary>
	public static string TimeToDisplayString(float inTime)
	{
        // time to minutes;
	    float leftovers = inTime;
		int seconds =0;
		int minutes = 0;
		while(leftovers >= 60)
		{
            leftovers -= 60;
			minutes++;
		}
		
		seconds = Mathf.FloorToInt(leftovers);
		
		sStringBuilder.Clear();
		
        if (minutes > 0)
		{
			sStringBuilder.Append(minutes);
			sStringBuilder.Append(":");
			sStringBuilder.Append(seconds < 10 ? "0" : "");
			sStringBuilder.Append(seconds);
			sStringBuilder.Append("s");	
		}
		else
		{
			// With zero seconds, this extra "0" followed by the 0 itself prints "00s".
			if (seconds < 1)
				sStringBuilder.Append("0");

			sStringBuilder.Append(seconds);
			sStringBuilder.Append("s");	
		}
		return sStringBuilder.ToString();
	}
	
	/// <summary>
	/// A single buffer shared by all instances. Each call clears it first and copies its contents
	/// out with ToString.
	/// </summary>
	protected static StringBuilder sStringBuilder =  new StringBuilder();


    // Buttons -------------------------------

    public void OnRetryClick()
    {
        // Clearing the selection first keeps focus from staying on a button of the canvas that is
        // being hidden.
        EventSystem.current.SetSelectedGameObject(null);

        _myCanvas.gameObject.SetActive(false);

        _LevelLogic.TransitionToRetryLevel();
    }

    public void OnEndClick()
    {
        EventSystem.current.SetSelectedGameObject(null);
        _myCanvas.gameObject.SetActive(false);

        _LevelLogic.TransitionToNextScene();
    }
}
