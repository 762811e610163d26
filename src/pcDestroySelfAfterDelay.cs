/*
 * Counts time on each level update and, when the delay runs out, notifies callback targets and
 * then returns the object to its pool, disables it or destroys it. With shrinking on, the scale
 * falls linearly to zero over the last ShrinkDuration seconds. ShrinkAndDisable attaches a
 * configured instance at runtime, a pool registers itself through MsgObjectPoolInitialized, and
 * pooled objects are reset so they can count down again when reused.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class pcDestroySelfAfterDelay : pcLevelMonoBehavior
{
	public float _Delay = 10f;
	public float _ShrinkDuration = 1.0f;

	[System.Serializable]
	public class CEvent : UnityEvent<GameObject>
	{
	}

	[Header("Callbacks")]
	public CEvent _OnDestroyCallback = new CEvent();

	public bool _DisableInsteadOfDestroy = false;

	[Header("Shrink Scale to 0 before destroying?")]
	public bool _ShrinkScaleToZero;

	protected float _DelayTimer;
	protected Vector3 _ShrinkBaseScale = Vector3.zero;
	private PC.CGameObjectStaticPool _myPool;

	public void SetTimeLeft(float inTime)
	{
		// Sets elapsed time so that inTime seconds remain; with a delay of 10, passing 3 makes the
		// timer 7.
		_DelayTimer = _Delay - inTime;
	}

	public static void ShrinkAndDisable(GameObject inGO, float inDelay = 1f)
	{
		pcDestroySelfAfterDelay destroyer = inGO.AddComponent<pcDestroySelfAfterDelay>();
		destroyer._Delay = inDelay;
		destroyer._ShrinkDuration = inDelay;
		destroyer._ShrinkScaleToZero = true;
		destroyer._DisableInsteadOfDestroy = true;
	}

	public void MsgObjectPoolInitialized(PC.CGameObjectStaticPool inPool)
	{
		_myPool = inPool;
	}

	public bool IsPooled
	{
		get { return _myPool != null; }
	}

	public override void OnLevelStart()
	{
		base.OnLevelStart();
	}

	public override void OnLevelUpdate()
	{
		base.OnLevelUpdate();

		_DelayTimer += Time.deltaTime;

		float remainingTime = _Delay - _DelayTimer;
		if (_ShrinkScaleToZero && remainingTime <= _ShrinkDuration)
		{
			// Zero means the scale has not been captured yet, so the starting scale is read once
			// on the first shrinking frame.
			if (_ShrinkBaseScale == Vector3.zero)
			{
				_ShrinkBaseScale = this.transform.localScale;
			}

			{
				// With a shrink duration of 1 and 0.25 seconds left this gives a quarter of the
				// base scale; negative time left clamps to zero.
				this.transform.localScale = _ShrinkBaseScale * Mathf.Clamp01(remainingTime / _ShrinkDuration);
			}
		}
		
		if (remainingTime <= 0f)
		{
			// Only persistent listeners are reached, each by sending its method name to its target
			// with this object; the cast needs every target to be a MonoBehaviour.
			for (var i = 0; i < this._OnDestroyCallback.GetPersistentEventCount(); i++)
			{
				((MonoBehaviour)_OnDestroyCallback.GetPersistentTarget(i)).SendMessage(_OnDestroyCallback.GetPersistentMethodName(i), gameObject);
			}

			if (_myPool)
			{
				if (_ShrinkBaseScale != Vector3.zero)
					transform.localScale = _ShrinkBaseScale;	// Restore original scale just in case
				_DelayTimer = 0;
				_ShrinkBaseScale = Vector3.zero;

				// The inherited level flags are cleared along with the timer and captured scale
				// before the object goes back to the pool.
				_HasLevelLogicEnded = false;
				_HasLevelLogicStarted = false;
				_myPool.ReturnToPoolAndDeactivate(gameObject);
			}
			else
			{
				if (this._DisableInsteadOfDestroy)
					this.gameObject.SetActive(false);
				else
					GameObject.Destroy(gameObject);
			}
		}
	}
}
