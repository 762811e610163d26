/*
 * ForcePanic turns on _CanPanic on the pcHooman of the same object and starts a panic. After
 * _PanicTime seconds, OnLevelUpdate turns _CanPanic off again.
 */
using UnityEngine;

public class pcHoomanHelper_ForcePanic : pcLevelMonoBehavior
{
	public float _PanicTime = 4f;

	private pcHooman _myHooman;

	private float _CooldownClock;

	private bool _PanicSent;

	void Awake()
	{
		_myHooman = GetComponent<pcHooman>();
	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();

		_CooldownClock -= Time.deltaTime;

		if ( _CooldownClock < 0f && _PanicSent )
		{
			_PanicSent = false;

			_myHooman._CanPanic = false;
		}
	}

	public void ForcePanic()
	{
		_PanicSent = true;

		_CooldownClock = _PanicTime;

		_myHooman._CanPanic = true;

		_myHooman.StartPanic(false);
	}
}
