/*
 * Forwards a click to the nearest pcUI_BarSlider on this object or above it; the down and up
 * methods do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcUI_BarSlider_ChildBar : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		pcUI_BarSlider lPC = gameObject.GetComponentInParent<pcUI_BarSlider>();
		if (lPC)
		{
			lPC.OnBarClicked(this);
		}
	}
	public void OnPointerDown(PointerEventData eventData)
	{
	}
	public void OnPointerUp(PointerEventData eventData)
	{

	}
}
