using PC.CleaningUp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class pcLevelPauseMenu_CU : pcLevelPauseMenu
{
	public CanvasGroup _MainCanvasGroup = null;

	[Header("Confirm Prompt")]
	public GameObject _ConfirmPromptGO = null;
	[System.Serializable]
	public enum EConfirmPromptType
	{
		None,
		Restart,
		Quit,
	}
	private CanvasGroup _ConfirmPromptCanvasGroup;
	public GameObject _ConfirmPrompt_NoButton = null;
	private GameObject _ConfirmPrompt_OriginalSelectedButton = null;
	private EConfirmPromptType _ConfirmPromptType = EConfirmPromptType.None;

	private bool _WantsToClose = false;

	protected override void Awake()
	{
		base.Awake();

		// The confirm prompt needs a CanvasGroup component or the next lines throw.
		this._ConfirmPromptCanvasGroup = _ConfirmPromptGO.GetComponent<CanvasGroup>();

		this._MainCanvasGroup.interactable = true;
		this._ConfirmPromptGO.SetActive(false);
		this._ConfirmPromptCanvasGroup.interactable = false;
	}

	public override void Hide()
	{
		if (pcLevelPauseMenu.IsShowing)
		{
			// The prompt is closed first so the main buttons become interactable again and focus
			// returns before the menu hides.
			this.HideConfirmPrompt();
		}

		base.Hide();
	}

	public void ShowConfirmPrompt()
	{
		// Disable Buttons
		this._MainCanvasGroup.interactable = false;

		// Show prompt
		this._ConfirmPromptGO.SetActive(true);
		this._ConfirmPromptCanvasGroup.interactable = true;

		// Recenter focus on 'NO' button
		this._ConfirmPrompt_OriginalSelectedButton = EventSystem.current.currentSelectedGameObject;
		EventSystem.current.SetSelectedGameObject(this._ConfirmPrompt_NoButton);
	}

	public void HideConfirmPrompt()
	{
		// hide prompt
		this._ConfirmPromptCanvasGroup.interactable = false;
		this._ConfirmPromptGO.SetActive(false);

		// re-enable main buttons
		this._MainCanvasGroup.interactable = true;

		// Re-select original focus button
		EventSystem.current.SetSelectedGameObject(this._ConfirmPrompt_OriginalSelectedButton);
		this._ConfirmPrompt_OriginalSelectedButton = null;
	}

	private void LateUpdate()
    {
		// Deferred close
		if (this._WantsToClose)
        {
			this._WantsToClose = false;

			this.Hide();
        }
	}

	public void OnContinueClick()
	{
		this._WantsToClose = true; // Deferred call, because this ~ ^ might be called inside the close button's OnClick callback, and the Hide() function removes listeners, which cause a crash.
	}

	public void OnQuitClick()
	{		
		this._ConfirmPromptType = EConfirmPromptType.Quit;
		this.ShowConfirmPrompt();
	}
	public void OnRestartClick()
	{
		this._ConfirmPromptType = EConfirmPromptType.Restart;
		this.ShowConfirmPrompt();
	}

	public void OnConfirmPromptYes()
    {
		if (this._ConfirmPromptType == EConfirmPromptType.Quit)
		{
			// The prompt and menu are hidden before ending so menu listeners do not outlive the
			// scene change.
			this.HideConfirmPrompt();
			this.Hide();

			pcLevelLogic_CU.InstanceCU.TriggerLevelEnd(true);
		}
		else if (this._ConfirmPromptType == EConfirmPromptType.Restart)
		{
			// reload current level
			string _levelName = SceneManager.GetActiveScene().name;

			// Important to hide just before scene is changed to avoid lingering touch-selection active bug... its hacky, but it works!
			this.Hide();

			pcEngineObject.FadeOutAndChangeScene(_levelName);
		}
		else
		{
			this.HideConfirmPrompt();
		}
	}
	public void OnConfirmPromptNo()
    {		
		this.HideConfirmPrompt();
	}
}
