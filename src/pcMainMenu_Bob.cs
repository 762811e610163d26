using UnityEngine;

/// <summary>
/// Yay bobble head stuff.... Crappy little object continual motion movement without tweens - just simple... procedural motion.
/// </summary>
public class pcMainMenu_Bob : MonoBehaviour
{
	public Vector3 _Axis = Vector3.up;
	public float _Speed = 0.2f;
	public float _Magnitude = 0.1f;
	public bool _UseLocalPosition = false;

	protected Vector3 _BasePos;

	private void Start()
	{
		_BasePos = this._UseLocalPosition ? this.transform.localPosition : this.transform.position;
	}
	private void Update()
	{
		// Update position
		if (_UseLocalPosition)
		{
			// The offset runs from 0 to the magnitude along minus the axis and never goes above
			// the base. Example: speed 0.2 gives a 10 second cycle.
			this.transform.localPosition = _BasePos - _Axis * (1.0f + Mathf.Sin(Time.time * Mathf.PI * _Speed)) / 2.0f * _Magnitude;
		}
		else
		{
			this.transform.position = _BasePos - _Axis * (1.0f + Mathf.Sin(Time.time * Mathf.PI * _Speed)) / 2.0f * _Magnitude;
		}
	}
}
