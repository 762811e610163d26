/*
 * Scales this object up while it is the event system's selected object and eases back otherwise,
 * using unscaled time so it still animates while the game is paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcUIButtonAnim_Grow : MonoBehaviour
{
	public float _GrownScale = 1.2f;
	public float _GrowTime = 0.25f;

	private bool _IsSelected;
	private Vector3 _BaseScale = Vector3.one;
	private float _ScaleMul = 1f;

	void Start()
	{
		_BaseScale = this.transform.localScale;
	}

	// Update is called once per frame
	void Update()
	{
		if (EventSystem.current)
		{
			_IsSelected = EventSystem.current.currentSelectedGameObject == this.gameObject;
		}

		_ScaleMul = Mathf.Lerp(_ScaleMul, _IsSelected ? _GrownScale : 1.0f, Time.unscaledDeltaTime / _GrowTime);

		this.transform.localScale = _BaseScale * _ScaleMul;
	}
}
