/*
 * Component whose inspector fields pair an achievement definition with an action type and a stat
 * value.
 */
using UnityEngine;

public class CPlayStationAchievement : MonoBehaviour
{
	public enum EActionType
	{
		Unlock,
		Clear,
		ClearAll,
		SetStatValue
	}
	public pcAchivementDefinitionObject _Achievement;
	public int _StatValue;
	public EActionType _Action;

	// Use this for initialization
	void Start () {
	
	}
}
