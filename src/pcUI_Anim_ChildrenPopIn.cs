/*
 * In Awake adds a pcUI_Anim_PopIn to each direct child and copies timing, scale and sound into it
 * with staggered delays: with _StartDelay 0 and interval 0.25, the third child waits 0.5 seconds.
 */
using UnityEngine;

public class pcUI_Anim_ChildrenPopIn : MonoBehaviour
{
	#region FIELDS
	public float								_StartDelay;
	public float								_Duration								= 0.5f;

	public float								_PopInMaxScale							= 1.25f;
	public float								_IntervalBetweenChildren				= 0.25f;
	public PC.CAudioClipList					_SFX;
	#endregion //FIELDS

	#region PROPERTIES
	#endregion //PROPERTIES


	//	FUNCTIONS
	// =========================================================================================
	void Awake()
	{
		for (int i = 0; i < this.transform.childCount; i++)
		{
			pcUI_Anim_PopIn lPC = this.transform.GetChild(i).gameObject.AddComponent<pcUI_Anim_PopIn>();
			lPC._StartDelay = _StartDelay + (i * _IntervalBetweenChildren);
			lPC._Duration = _Duration;
			lPC._PopInMaxScale = _PopInMaxScale;
			lPC._SFX = _SFX;
		}
	}
	//------------------------------------------------------------------------------------------
}
