/*
 * Binds a Toggle to a config setting stored as a bool or as the integer 1 or 0, writing each
 * change back and saving when _SaveConfigOnChage is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class pcUI_ConfigSettingToggle : MonoBehaviour
{
	[Header("Config Values")]
	public string									_ConfigKey;
	public bool										_DefaultValue;
	public bool										_SaveConfigOnChage				= true;
	public bool										_SaveAsInteger;

	private Toggle									_myToggle;

	private void Start()
	{
		_myToggle				= GetComponent<Toggle>();
		if (_SaveAsInteger)
		{
			int lInt		= pcConfig.Instance.GetInt(_ConfigKey, _DefaultValue ? 1 : 0);
			_myToggle.isOn	= lInt != 0 ? true : false;
		}
		else
		{
			_myToggle.isOn			= pcConfig.Instance.GetBool(_ConfigKey, _DefaultValue);
		}

		// The listener is added after isOn is set, so loading the stored value does not write it
		// back.
		_myToggle.onValueChanged.AddListener(OnValueChanged);
	}

	private void OnValueChanged(bool inTrue)
	{
		if (_SaveAsInteger)
		{
			pcConfig.Instance.SetInt(_ConfigKey, _myToggle.isOn ? 1 : 0);
		}
		else
		{
			pcConfig.Instance.SetBool(_ConfigKey, _myToggle.isOn);
		}

		if (_SaveConfigOnChage)
			pcConfig.Instance.Save();
	}
}
