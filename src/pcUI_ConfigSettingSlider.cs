/*
 * Binds a Slider to a float config setting: Awake sets its range and listener, each enable loads
 * the stored value, and each change writes it back, saving when _SaveConfigOnChage is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class pcUI_ConfigSettingSlider : MonoBehaviour
{
	[Header("Config Values")]
	public string											_ConfigKey;
	public bool												_SaveConfigOnChage					= true;

	[Header("Slider Values")]
	public float											_DefaultValue						= 0.5f;
	private UnityEngine.UI.Slider							_Slider;
	public float											_MinValue;
	public float											_MaxValue							= 1.0f;

	private void Awake()
	{
		_Slider = GetComponent<UnityEngine.UI.Slider>();
		_Slider.minValue = _MinValue;
		_Slider.maxValue = _MaxValue;
		_Slider.onValueChanged.AddListener(OnSliderValueChanged);
	}

	private void OnEnable()
	{
		// Assigning a different value raises onValueChanged, which writes the same value straight
		// back.
		_Slider.value = pcConfig.Instance.GetFloat(_ConfigKey, _DefaultValue);
	}

	private void OnSliderValueChanged(float inValue)
	{
		pcConfig.Instance.SetFloat(_ConfigKey, _Slider.value);
		if (_SaveConfigOnChage)
			pcConfig.Instance.Save();
	}
}
