using PC.CleaningUp;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Add ths penalty system to a level prefab to be able to incur penalties.
/// 
/// Penalties typically result in lost hidden stars and star-to-$$$ bonuses.
/// </summary>
public class pcLevelPenaltySystem : MonoBehaviour
{
	// *********************************************************************
	// Public Inspector Variables

	public int _PenaltyCount = 0;

	[Header("Automatic Penaltyies")]
	public bool _PenaltyOnShatterableBreaking = true;

	[Header("Juice")]
	public bool _PlayPenaltySFX = true;
	public float _PenaltySFXDelay = 1.0f;
	public PC.CAudioClipList _PenaltySFX;


	// *********************************************************************
	// Public Members

	[ContextMenu("Incur Penalty")]
	public void IncurPenalty()
    {
		if (!Application.isPlaying)
        {
			// Stops the context-menu entry from changing the count in edit mode.
			return; // Do nothing in Editor, in case of accidental penalty call....
        }
		// Check if penalties are enabled
		if (!pcConfig.Instance.GetBool("GAME.PenaltiesEnabled", true))
        {
			return;
        }

		this._PenaltyCount += 1;

		// Trigger Event... Technically, right now, we don't have a game-play need for such an event - no game systems care about penalties - but it's used a bit for juice (VFX, SFX, etc) - so it can't hurt to have...
		pcEventSystem.Execute<IPenaltyIncurred>((a, b) => { a.OnPenaltyIncurred(); });


		// Play delayed penalty sound
		if (this._PlayPenaltySFX)
        {
			// Invoke looks the method up by name, so renaming PlayPenaltySFX silently stops the
			// sound.
			Invoke("PlayPenaltySFX", this._PenaltySFXDelay);
		}
	}

	private void PlayPenaltySFX()
    {
		this._PenaltySFX.Play();
	}


	// *********************************************************************
	// Public Interfaces

	public interface IPenaltyIncurred : IEventSystemHandler
	{
		// this does NOT provide any contextual info or params - not currently needed - so.....
		void OnPenaltyIncurred();
	}


	// *********************************************************************
	// Private/Protected Singleton

	private static pcLevelPenaltySystem sInstance = null;

	public static pcLevelPenaltySystem Instance
	{
		get
		{
			if (sInstance == null)
			{
				// Cached after the first lookup; with no OnDestroy reset it relies on Unity
				// treating a destroyed instance as null to search again.
				sInstance = FindObjectOfType<pcLevelPenaltySystem>();
			}
			return sInstance;
		}
	}

	public bool AvailabelThisLevel
	{
		get
		{
			return true;
		}
	}
}
