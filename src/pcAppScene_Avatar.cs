/*
 * Works out how many decor items the player has unlocked from saved progress and drives the avatar
 * decor panel with that count. Awake gives the count to every child decor selector, shows the
 * panel's notification icon when the count has grown since it was last recorded, and then
 * deactivates the panel. Each time the panel is enabled, it redraws the decor, clears the icon and
 * refreshes the selectors. Refresh and OnSelectorChange keep a purchase reminder visible while any
 * selector shows an unpurchased item. The rotate buttons turn a target about the vertical axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pcAppScene_Avatar : pcAppScene_PanelLogicBase
{
	[Header("Decor Stuff")]
	public pcPlayer_DecorConfigurator _DecorConfigurator;

	private pcDecorManager _DecorManager;

	public Transform _RotateTarget;

	public GameObject _PurchaseReminderNotice;

	[Header("Progression!")]
	public int _InitialAvailableDecors = 3;

	public int _NewDecorsUnlockedPerLevel = 1;

	public int _NewDecorsUnlockedPerGameBeaten = 1;

	[Header("Juice")]
	public PC.CAudioClipList _PurchaseSFX;

	public PC.CAudioClipList _CantPurchaseSFX;

	public PC.CAudioClipList _RotateLeftSFX;

	public PC.CAudioClipList _RotateRightSFX;

	public float _RotateIncrement = 45f;

	public GameObject _PetPreview;

	public Toggle _PetPreviewToggle;

	private pcAppScene_Avatar_DecorSelector[] _Selectors;

	protected override void Awake()
	{
		base.Awake();
		_DecorManager = Object.FindAnyObjectByType<pcDecorManager>();
		_Selectors = gameObject.GetComponentsInChildren<pcAppScene_Avatar_DecorSelector>();
		int levelBeatenCount_ExcludeTutorial = pcPersistentData.Instance.GetLevelBeatenCount_ExcludeTutorial();
		int totalEarnedStars = pcPersistentData.Instance.GetTotalEarnedStars(false);
		bool hasBeatenGame = pcPersistentData.Instance._HasBeatenGame;
		// With the default fields, 4 non-tutorial levels beaten and the game beaten, the count is
		// 3 + 4 * 1 + 1 = 8.
		int decorCount = _InitialAvailableDecors + levelBeatenCount_ExcludeTutorial * _NewDecorsUnlockedPerLevel + (hasBeatenGame ? _NewDecorsUnlockedPerGameBeaten : 0);
		if (!pcEngineObject.IsDemoBuild && (pcConfig.Instance.GetBool("GAME.UnlockAllDecors", false) || pcDebugSettings_CU.EditorViewAllDecors))
		{
			// This huge count lets selectors show every decor when the config flag or the editor
			// debug setting asks for it. Demo builds never take this path.
			decorCount = 999999;
		}
		Debug.Log($"pcAppScene_Avatar: Awaking with decor count [{decorCount}], levels beaten [{levelBeatenCount_ExcludeTutorial}], stars [{totalEarnedStars}] and game beaten [{hasBeatenGame}]. Decor ");
		for (int i = 0; i < _Selectors.Length; i++)
		{
			_Selectors[i].SetDecorCountToShow(decorCount);
		}
		// The icon shows only when the count exceeds the last recorded value. Under the editor
		// new-game-plus setting, the value is not recorded unless view-all is also set, so the
		// icon reappears on every Awake.
		if (decorCount > pcPersistentData.Instance._App._LastAvailableDecors)
		{
			_myPanel._ButtonNotificationIcon.gameObject.SetActive(value: true);
			if (!pcDebugSettings_CU.EditorNewGamePlus || pcDebugSettings_CU.EditorViewAllDecors)
			{
				pcPersistentData.Instance._App._LastAvailableDecors = decorCount;
			}
		}
		// The panel stays hidden after its setup. Reactivating it later runs OnEnable.
		gameObject.SetActive(value: false);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (_DecorConfigurator)
		{
			_DecorConfigurator.RefreshDecor(true, true);
		}
		// Opening the panel clears the notification raised in Awake.
		_myPanel._ButtonNotificationIcon.gameObject.SetActive(value: false);
		for (int i = 0; i < _Selectors.Length; i++)
		{
			_Selectors[i].OnPanelEnabled();
		}
		Refresh();
	}

	protected override void Update()
	{
		base.Update();
		if (_PetPreviewToggle && _PetPreview)
		{
			// The preview follows the toggle only while the toggle is active in the hierarchy. A
			// hidden toggle that is still on hides the preview.
			_PetPreview.gameObject.SetActive(_PetPreviewToggle.isActiveAndEnabled && _PetPreviewToggle.isOn);
		}
	}

	public void OnRotateButtonLeft()
	{
		_RotateTarget.Rotate(Vector3.up, _RotateIncrement);
		_RotateLeftSFX.Play();
	}

	public void OnRotateButtonRight()
	{
		// Right rotation is the same increment negated, so left then right returns to the start
		// angle.
		_RotateTarget.Rotate(Vector3.up, 0f - _RotateIncrement);
		_RotateRightSFX.Play();
	}

	public void Refresh()
	{
		for (int i = 0; i < _Selectors.Length; i++)
		{
			_Selectors[i].Refresh(false);
		}
		RefreshPurchaseNotice();
		// A control is auto-selected only when nothing has focus, so an existing selection is
		// kept.
		if (EventSystem.current && EventSystem.current.currentSelectedGameObject == null)
		{
			SelectMyActivationButton();
		}
	}

	public void OnSelectorChange()
	{
		RefreshPurchaseNotice();
	}

	/// <summary>
	/// The reminder is shown as soon as one selector reports its current item as unpurchased.
	/// </summary>
	private void RefreshPurchaseNotice()
	{
		bool active = false;
		for (int i = 0; i < _Selectors.Length; i++)
		{
			if (!_Selectors[i].CurrentIsPurchased)
			{
				active = true;
				break;
			}
		}
		_PurchaseReminderNotice.SetActive(active);
	}
}
