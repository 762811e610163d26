/*
 * Tracks broom cleaning progress from the public spawned and cleaned grime counts, polled each
 * frame in Update. When cleaned reaches spawned it latches IsCleanedFully, plays the finish sound
 * and broadcasts IFullyCleaned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcGrimeSystem : pcCleaningSystemBase
{
	protected static pcGrimeSystem sInstance;

	public int _GrimeSpawned;

	public int _GrimeCleaned;

	public bool IsCleanedFully { get; private set; }

	public float CleanedAmount { get; private set; }

	public int GrimesRemaining => Mathf.Clamp(_GrimeSpawned - _GrimeCleaned, 0, 999999);

	/// <summary>
	/// False whenever no grime has been spawned, regardless of unlocks.
	/// </summary>
	public bool AvailabelThisLevel
	{
		get
		{
			if (_GrimeSpawned > 0)
			{
				if (!pcDebugSettings_CU.EditorUnlockAllTools)
				{
					if (pcPersistentData.Instance)
					{
						return pcPersistentData.Instance._Tools._BroomUnlocked;
					}
					return true;
				}
				return true;
			}
			return false;
		}
	}

	public void Update()
	{
		if (!(IsCleanedFully || _GrimeSpawned <= 0))
		{
			// Example: 30 of 40 cleaned gives 0.75.
			CleanedAmount = Mathf.Clamp01((float)_GrimeCleaned / (float)_GrimeSpawned);
			if (_GrimeCleaned >= _GrimeSpawned)
			{
				IsCleanedFully = true;
				PlayFullyCleanedSFXIfCan();
				pcEventSystem.Execute((BaseEventData)null, delegate(IFullyCleaned i, BaseEventData d)
				{
					i.OnGrimeSystemFullyCleaned();
				});
			}
		}
	}

	/// <summary>
	/// Hides active grime and sets both values directly; the IFullyCleaned event is not sent here.
	/// </summary>
	public void InstantClean()
	{
		foreach (pcGrime item in UnityEngine.Object.FindObjectsOfType<pcGrime>())
		{
			item.gameObject.SetActive(value: false);
		}
		CleanedAmount = 1f;
		IsCleanedFully = true;
	}

	public static pcGrimeSystem Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = UnityEngine.Object.FindObjectOfType<pcGrimeSystem>();
			}
			return sInstance;
		}
	}

	public void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	public interface IFullyCleaned : IEventSystemHandler
	{
		void OnGrimeSystemFullyCleaned();
	}
}
