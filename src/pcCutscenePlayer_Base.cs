using UnityEngine;
using Cinemachine;
using PC;


/// <summary>
/// 
/// Class for the base of all cutscene players, no matter how complicated
/// 
/// </summary>
public class pcCutscenePlayer_Base : MonoBehaviour
{

	//The cutscene currently being played
	public pcCutscene		myCutscene			{ get; private set; }


	void Awake()
	{
		myCutscene = GetComponent<pcCutscene>();
	}


	public virtual void PlayerStart(pcCutscene inCutscene)
	{
		// Stored even when null, after which the error below is logged.
		myCutscene = inCutscene;

		if (myCutscene == null)
			Debug.LogError("pcCutscenePlayer [" + K.Unity.GetHierarchicalName(gameObject) + "]  PlayerStart is missing a pcCutscene script!" );
	}

	public virtual void PlayerEnd()
	{
	}


	protected string ProceedButton
	{
		// Both button names come from the manager, so the manager must exist when a player reads
		// them.
		get { return pcCutsceneManager.Instance._ProceedButton; }
	}
	protected string SkipButton
	{
		get { return pcCutsceneManager.Instance._SkipButton; }
	}

}
