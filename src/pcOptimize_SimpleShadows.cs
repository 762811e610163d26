/*
 * Replaces the shadows of an object's renderers with those of a simplified proxy when the config
 * flag is on, and restores them when it is off. Start hides the proxy, applies the flag, then
 * registers so each matching setting change reruns UpdateSettings. Sorting renderers and facing
 * the light happen once, the first time the flag is on while the component is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcOptimize_SimpleShadows : MonoBehaviour, IConfigSettingChanged
{
	public GameObject						_SimplifiedShadow;
	public bool								_FaceTowardsMainLight;


	public const string						cConfigKey						= "opt.simpleshadows";
	public const bool cConfigDefault = false;

	private bool							_HasInitialized;
	private List<Renderer>					_myRenderers					= new List<Renderer>();

	private void Start()
	{
		if (_SimplifiedShadow)
		{
			_SimplifiedShadow.gameObject.SetActive(false);
		}

		UpdateSettings();

		pcEventSystem.Register<IConfigSettingChanged>(this);
	}

	private void OnDestroy()
	{
		pcEventSystem.Unregister<IConfigSettingChanged>(this);
	}

	public void OnConfigSettingChanged(string inSetting)
	{
		if (inSetting.ToLower() == cConfigKey)
			UpdateSettings();
	}

	private void UpdateSettings()
	{
		bool lOpt = pcConfig.Instance.GetBool(cConfigKey, cConfigDefault);

		if (!this.isActiveAndEnabled)
		{
			return;
		}

		if (lOpt && !_HasInitialized)
		{
			_HasInitialized							= true;

			Renderer[] lRendererList				= GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < lRendererList.Length; i++)
			{
				Renderer lRenderer					= lRendererList[i];
				// Renderers on the proxy or its direct children only cast shadows; every other
				// renderer joins the list whose shadows are toggled.
				if(lRenderer.gameObject == _SimplifiedShadow
					|| (lRenderer.transform.parent && lRenderer.transform.parent.gameObject == _SimplifiedShadow))
				{
					lRenderer.shadowCastingMode		= UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
				}
				else
				{
					_myRenderers.Add(lRenderer);
				}
			}

			if(_FaceTowardsMainLight
				&& _SimplifiedShadow)
			{
				Light lMainLight					= null;
				Light[] lLightList					= FindObjectsOfType<Light>();
				for(int i = 0; i < lLightList.Length; i++)
				{
					// The last shadowing directional light found wins, and its direction is
					// flattened onto the horizontal plane: forward (0.5, -0.7, 0.5) becomes about
					// (0.71, 0, 0.71).
					if(lLightList[i].shadows != LightShadows.None
						&& lLightList[i].type == LightType.Directional)
					{
						lMainLight					= lLightList[i];
					}
				}

				if(lMainLight)
				{
					Vector3 lVec = lMainLight.transform.forward;
					lVec.y = 0.0f;
					lVec.Normalize();
					_SimplifiedShadow.transform.forward = lVec;
				}
			}
		}

		for(int i = 0; i < _myRenderers.Count; i++)
		{
			// Switching off sets each collected renderer to On, not to the mode it had before.
			_myRenderers[i].shadowCastingMode	= (lOpt ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On);
		}
		if (_SimplifiedShadow)
		{
			_SimplifiedShadow.SetActive(lOpt);
		}
	}
}
