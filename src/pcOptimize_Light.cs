/*
 * At Start, and only when the config flag is on, applies one change to each Light on active
 * objects under this one: disable it, turn its shadows off, or turn soft shadows hard while
 * leaving other lights as they are. Later setting changes are not applied.
 */
using UnityEngine;

public class pcOptimize_Light : MonoBehaviour
{
	[System.Serializable]
	public enum EOptimizationType
	{
		DisableLight,
		SetShadowOff,
		SetShadowHard,
	}

	public EOptimizationType				_OptimizationType				= EOptimizationType.SetShadowOff;


	public const string						cConfigKey						= "opt.lights";
	public const bool cConfigDefault = false;

	private void Start()
	{
		if (!pcConfig.Instance.GetBool(cConfigKey, cConfigDefault))
		{
			return;
		}

		Light[] lLightList = GetComponentsInChildren<Light>();
		for(int i = 0; i < lLightList.Length; i++)
		{
			Light lLight = lLightList[i];

			if (_OptimizationType == EOptimizationType.DisableLight)
			{
				lLight.enabled												= false;
			}
			else if (_OptimizationType == EOptimizationType.SetShadowHard)
			{
				if (lLight.shadows == LightShadows.Soft)
				{
					lLightList[i].shadows									= LightShadows.Hard;
				}
			}
			else if (_OptimizationType == EOptimizationType.SetShadowOff)
			{
				lLightList[i].shadows										= LightShadows.None;
			}
		}
	}
}
