/*
 * Scales an object up each time it is enabled, after _StartDelay, overshooting to _PopInMaxScale
 * before settling at its original scale. It runs on unscaled time, so it also plays while the game
 * is paused, and any pcUIButtonFX stays disabled until it ends.
 */
using UnityEngine;

public class pcUI_Anim_PopIn : pcMonoBehaviour
{
	public float		_StartDelay;

	public float		_Duration			= 0.5f;
	
	public float		_PopInMaxScale		= 1.25f;
	public PC.CAudioClipList	_SFX;

	#region PROPERTIES
	public Vector3 BaseScale
	{
		get
		{
			return _BaseScale;
		}
	}
	#endregion //PROPERTIES

	private Vector3		_BaseScale			= Vector3.one;
	public bool			IsDone { get; private set; }

	private float		_StartDelayTimer;
	private float		_Timer;
	private bool		_PlayedSFX;
	private bool		_CachedBaseScale;
	private pcUIButtonFX _ButtonFX;

	public override void OnEnable()
	{
		base.OnEnable();

		// The base scale is captured only on the first enable, so later enables restart from the
		// shrunken scale without losing the real one.
		if (!_CachedBaseScale)
		{
			_BaseScale = this.transform.localScale;
			_CachedBaseScale = true;

			_ButtonFX = this.GetComponent<pcUIButtonFX>();
		}

		this.IsDone				= false;

		_StartDelayTimer		= 0.0f;
		_Timer					= 0.0f;
		_PlayedSFX				= false;

		this.transform.localScale	= Vector3.one * 0.01f;

		if (_ButtonFX)
			_ButtonFX.enabled = false;
	}

	public override void pcUpdate()
	{
		if (this.IsDone)
			return;

		if (_StartDelayTimer < _StartDelay)
		{
			_StartDelayTimer += Time.unscaledDeltaTime;
			return;
		}

		float lStep				= 0.75f;

		_Timer += Time.unscaledDeltaTime;
		if (_Timer >= _Duration)
		{
			this.transform.localScale	= _BaseScale;
			this.IsDone				= true;

			if (_ButtonFX)
				_ButtonFX.enabled = true;
		}
		else
		{
			// For the first 75% of the duration the scale rises from 0.01 to the maximum, then
			// settles to 1, both times the base scale: with max 1.25, lT 0.375 gives 0.63 and lT
			// 0.875 gives 1.125.
			float lT			= _Timer / _Duration;
			if (lT < (lStep))
			{
				this.transform.localScale	= _BaseScale * Mathf.Lerp(0.01f, _PopInMaxScale, lT / (lStep));
			}
			else
			{
				this.transform.localScale	= _BaseScale * Mathf.Lerp(_PopInMaxScale, 1.0f, (lT - (lStep)) / (1.0f - (lStep)));
			}

			if ((lT >= 0.5f) && (!_PlayedSFX))
			{
				_PlayedSFX = true;
				_SFX.Play();
			}
		}
	}
}
