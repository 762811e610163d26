/*
 * Counts down a time or frame delay in Update, then activates every assigned non-null GameObject
 * and disables this component so the countdown stops.
 */
using UnityEngine;

public class CActivateGameObjectsOnAwake : MonoBehaviour {

	[System.Serializable]
	public enum EDelayType 
	{
		Time,
		Frames,
	}
	public GameObject[] _GameObjects;
	public EDelayType _Type;
	public float _TimeDelay;
	public int _FrameDelay;
	void Update () 
	{
		if(_Type == EDelayType.Time)
		{
			_TimeDelay -= Time.deltaTime;
			if(_TimeDelay<=0)
				DoTheThang();
		}
		else if(_Type == EDelayType.Frames)
		{
			_FrameDelay--;
			if(_FrameDelay<=0)
				DoTheThang();
		}
	}
	protected void DoTheThang()
	{
		for(int i=0;i<_GameObjects.Length;i++)
		{
			if(_GameObjects[i])
			{
				_GameObjects[i].SetActive(true);
			}
		}
		// Disabling the component stops Update, so the objects are not activated again on later
		// frames.
		this.enabled = false;
	}


}
