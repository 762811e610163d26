/*
 * Shows an integer as a row of child Image bars. Each frame the first _Value bars get
 * _FilledSprite and the rest get the sprite the first bar had at Start. Values go through
 * SetValueInt, clamped to _Min.._Max, whether from the step methods, a 0..1 float or a clicked
 * bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class pcUI_BarSlider : MonoBehaviour
{
	public Sprite					_FilledSprite;
	protected Sprite				_UnfilledSprite;

	public int						_Max						= 10;
	public int						_Value						= 5;
	public int						_Min;

	[Header("Clickity")]
	public bool						_AllowMouseClicks			= true;

	protected List<Image>			_Bars						= new List<Image>();

	public void SetValueInt(int inValue)
	{
		if (inValue > _Max)
			inValue = _Max;
		else if (inValue < _Min)
			inValue = _Min;

		_Value = inValue;
	}

	public void IncrementValue()
	{
		SetValueInt(_Value + 1);
	}
	public void DecrementValue()
	{
		SetValueInt(_Value - 1);
	}

	public void SetValueFloat(float inFloat)
	{
		// Floors before adding _Min: with range 0 to 10, 0.57 gives 5.
		SetValueInt(Mathf.FloorToInt(inFloat * (_Max - _Min)) + _Min);
	}

	public void OnBarClicked(pcUI_BarSlider_ChildBar inBar)
	{
		for (int i = 0; i < _Bars.Count; i++)
		{
			if (_Bars[i].gameObject == inBar.gameObject)
			{
				// Clicking bar i sets i + 1, counting bars from one.
				SetValueInt(i + 1);
				break;
			}
		}
	}
	
	private void Start()
	{
		foreach (Transform bar in this.transform)
		{
			Image img = bar.gameObject.GetComponent<Image>();
			if (img)
			{
				_Bars.Add(img);
				if (_UnfilledSprite == null)
				{
					_UnfilledSprite = img.sprite;
				}

				if (_AllowMouseClicks)
				{
					img.gameObject.AddComponent<pcUI_BarSlider_ChildBar>();
				}
			}
		}
	}
	private void Update()
	{
		for (int i = 0; i < _Bars.Count; i++)
		{
			_Bars[i].sprite = ((i + 1 <= _Value) ? _FilledSprite : _UnfilledSprite);
		}
	}
}
