/*
 * Runs a text screen that fills itself from a text asset in Awake and finds the player. While the
 * screen is enabled, the player loses control and a vertical input axis scrolls the text. After a
 * one-second delay, releasing any listed button deactivates the screen, and OnDisable then gives
 * control back to the player.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pcCredits_FontLicensesCanvas : MonoBehaviour
{
	public TextAsset _SourceAsset;

	public bool _SetFromSourceAsset = true;

	public TextMeshProUGUI _TextElement;

	public ScrollRect _ScrollRect;

	[Header("input")]
	public List<string> _CloseButtonNames = new List<string>();

	public string _VerticalScrollButton = "Move Vertical";

	public float _VerticalScrollSpeed = 0.1f;

	private float _CanCloseTimeout;

	private pcPlayer _Player;

	private void Awake()
	{
		if (_ScrollRect == null)
		{
			_ScrollRect = gameObject.GetComponentInChildren<ScrollRect>();
		}
		if (_SetFromSourceAsset && _SourceAsset && _TextElement)
		{
			string text = _SourceAsset.text;
			_TextElement.text = text;
		}
		_Player = Object.FindObjectOfType<pcPlayer>();
	}

	private void OnEnable()
	{
		// The view is reset to the top each time the screen is shown.
		_ScrollRect.verticalNormalizedPosition = 1f;
		if (EventSystem.current)
		{
			EventSystem.current.SetSelectedGameObject(_ScrollRect.gameObject);
		}
		_Player.ToggleControl(false);
		// Close buttons are ignored until this second has counted down in Update, but scrolling
		// works during the countdown.
		_CanCloseTimeout = 1f;
		Debug.Log("Font License Canvas: Enabled!");
	}

	private void OnDisable()
	{
		_Player.ToggleControl(true);
		Debug.Log("Font License Canvas: Disabled!");
	}

	private void Update()
	{
		float axis = pcEngineObject.DefaultRewiredPlayer.GetAxis(_VerticalScrollButton);
		if (axis != 0f)
		{
			Vector2 normalizedPosition = _ScrollRect.normalizedPosition;
			// Normalized y runs from 0 at the bottom to 1 at the top, so a positive axis scrolls
			// up. At speed 0.1, a full axis moves a tenth of the scrollable range per second.
			normalizedPosition.y += Time.deltaTime * _VerticalScrollSpeed * axis;
			_ScrollRect.normalizedPosition = normalizedPosition;
		}
		if (_CanCloseTimeout > 0f)
		{
			_CanCloseTimeout -= Time.deltaTime;
			return;
		}
		for (int i = 0; i < _CloseButtonNames.Count; i++)
		{
			string text = _CloseButtonNames[i];
			if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(text))
			{
				gameObject.SetActive(false);
				return;
			}
		}
	}
}
