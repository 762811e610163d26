/*
 * Steps a config setting through a fixed list of labelled integer values, driven by a UI button or
 * by Rewired buttons while this object is selected. Start reads the stored setting as int, float
 * or bool, turns it into an int and finds the matching entry. ChangeSetting moves the index with
 * wraparound, writes the value back in the same type and refreshes the label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Rewired;

public class pcUI_ConfigSettingButtonToggle : MonoBehaviour
{
	[System.Serializable]
	public enum EType
	{
		Int,
		Float,
		Bool,
	}

	[System.Serializable]
	public class CValue
	{
		/// <summary>
		/// Held as an int for every type; Bool settings treat 0 as false and anything else as true,
		/// and Float settings can only take whole numbers.
		/// </summary>
		public int									_Value;
		public string								_Label								= "Normal";
	}

	[Header("Config Values")]
	public string									_ConfigKey;
	public int										_DefaultValue;
	public EType									_Type;

	[Header("All Possible Values")]
	public List<CValue>								_Values								= new List<CValue>();
	private	int										_CurIndex;

	[Header("Controls")]
	public bool										_AllowNextButton					= true;
	public string									_SettingNextButtonName				= "Confirm";
	public bool										_AllowPreviousButton				= true;
	public string									_SettingPreviousButtonName			= "Cancel";

	[Header("Self references")]
    public TextMeshProUGUI							_ValueLabel;

	private void Start()
	{
		bool												lFoundMatch					= false;
		int													lCurrentConfigValue			= 0;

		if (_Type == EType.Int)
		{
			lCurrentConfigValue		= pcConfig.Instance.GetInt(_ConfigKey, _DefaultValue);
		}
		else if (_Type == EType.Float)
		{
			float lFloatValue		= pcConfig.Instance.GetFloat(_ConfigKey, _DefaultValue);
			lCurrentConfigValue		= Mathf.RoundToInt(lFloatValue);	// This may require a better treatment--we're assuming all possible input values are integers
		}
		else if (_Type == EType.Bool)
		{
			bool lBoolValue			= pcConfig.Instance.GetBool(_ConfigKey, _DefaultValue != 0);
			lCurrentConfigValue		= lBoolValue ? 1 : 0;
		}

		// The first entry with an equal value wins, so with duplicate values Start always lands on
		// the first of them.
		for (int i = 0; i < _Values.Count; i++)
		{
			if (_Values[i]._Value == lCurrentConfigValue)
			{
				_CurIndex = i;
				lFoundMatch = true;
				break;
			}
		}

		if (!lFoundMatch)
		{
			Debug.LogError("pcUI_ConfigSettingButtonToggle: Value for config key [" + _ConfigKey + "] does not exist in defined _Values list!");
			// Falling back to index 0 needs at least one entry, since the label reads it right
			// after.
			_CurIndex = 0;
		}

		UpdateLabel();
	}

	public void Update()
	{
		if (EventSystem.current
			&& (EventSystem.current.currentSelectedGameObject == this.gameObject)
			&& this.isActiveAndEnabled)
		{
			bool												lHandledInput				= false;
			bool												lGoForward					= false;

			if (_AllowNextButton && !string.IsNullOrEmpty(_SettingNextButtonName) 
				&& pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_SettingNextButtonName))
			{
				lHandledInput = true;
				lGoForward = true;
			}

			// Previous is tested after next, so if both buttons are released in the same frame the
			// setting steps backwards.
			if (_AllowPreviousButton && !string.IsNullOrEmpty(_SettingPreviousButtonName) 
				&& pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_SettingPreviousButtonName))
			{

				lHandledInput = true;
				lGoForward = false;
			}

			if (lHandledInput)
			{
				ChangeSetting(lGoForward);
			}
		}
	}

	// Called by UI button
	public void ChangeSetting(bool inForward)
	{
		_CurIndex += (inForward ? 1 : -1);
		// Wraps at both ends: with three entries, forward from 2 goes to 0 and back from 0 goes to
		// 2.
		if (_CurIndex >= _Values.Count)
		{
			_CurIndex = 0;
		}
		else if (_CurIndex < 0)
		{
			_CurIndex = _Values.Count - 1;
		}

		if (_Type == EType.Int)
		{
			pcConfig.Instance.SetInt(_ConfigKey, (int)_Values[_CurIndex]._Value);
		}
		else if (_Type == EType.Float)
		{
			pcConfig.Instance.SetFloat(_ConfigKey, (float)_Values[_CurIndex]._Value);
		}
		else if (_Type == EType.Bool)
		{
			pcConfig.Instance.SetBool(_ConfigKey, _Values[_CurIndex]._Value != 0);
		}

		Debug.Log("ConfigButton: " + _ConfigKey + " set to " + _Values[_CurIndex]._Value);

		UpdateLabel();
	}

	private void UpdateLabel()
	{
		_ValueLabel.text = pcTextPreparer.sInstance.Prepare(_Values[_CurIndex]._Label, "SettingsMenuLabel");
	}

	// Called by Event System
	public void MsgRefreshConfigButtion()
	{
		UpdateLabel();
	}
}
