using UnityEngine;

/// <summary>
/// Add this component to your level prefabs to gain easy access to level stats: pcLevelStats.Instance....
/// 
/// This is a quick and simple place where you can put data that is not gameplay metrics, but rather just overall stats about the level. So far we have "LevePlayDuration" in there, but you can add more as needed.
/// </summary>
public class pcLevelStats : MonoBehaviour
{
	// **************************************************************************
	// Public Members

	public float LevelStartTime { get; private set; }

	/// <summary>
	/// Uses unscaled real time, so paused time and time-scale changes are counted too.
	/// </summary>
	public float LevelPlayDuration
    {
		get
        {
			return Time.realtimeSinceStartup - this.LevelStartTime;
		}
	}


	// **************************************************************************
	// Unity Overrides

	private void Awake()
	{
		// Set in Awake, so the timer starts when this component loads with the level rather than
		// when play begins.
		this.LevelStartTime = Time.realtimeSinceStartup;
	}


	// **************************************************************************
	// Private/Protected Singleton

	protected static pcLevelStats sInstance = null;

	public static pcLevelStats Instance
	{
		get
		{
			// Lookup happens only while the cache is empty; OnDestroy clears it so the next level
			// finds its own instance.
			if (sInstance == null)
			{
				sInstance = GameObject.FindObjectOfType<pcLevelStats>();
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
}
