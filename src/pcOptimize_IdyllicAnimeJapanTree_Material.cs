/*
 * Swaps one material slot on the MeshRenderer between its original material and _NewMaterial,
 * following the config flag at Start and on each matching setting change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// Runs its Start early so the material is swapped before other scripts' Start.
/// </summary>
[DefaultExecutionOrder(-10)]
public class pcOptimize_IdyllicAnimeJapanTree_Material : MonoBehaviour, IConfigSettingChanged
{
	public const string						cConfigKey	= "opt.idyllicanimejapantreematerial";
	public const bool cConfigDefault = false;


	private Material						_OrgMaterial;
	public Material							_NewMaterial;
	public int								_MaterialIndex;

	private bool							_HasInitialized;
	private MeshRenderer					_myRenderer;

	void Start()
	{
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
		bool lOpt														= pcConfig.Instance.GetBool(cConfigKey, cConfigDefault);

		// The flag is read first, but an inactive or disabled component changes nothing and keeps
		// its current materials.
		if (!this.isActiveAndEnabled)
		{
			return;
		}

		// The original material is captured only the first time the flag is on; until then the
		// renderer is left untouched.
		if(lOpt && !_HasInitialized)
		{
			_HasInitialized												= true;

			_myRenderer													= GetComponent<MeshRenderer>();
			if(_myRenderer == null)
			{
				this.enabled											= false;
				return;
			}

			_OrgMaterial												= _myRenderer.sharedMaterials[_MaterialIndex];
		}

		if (_HasInitialized)
		{
			// sharedMaterials hands back an array, so the slot is changed there and the whole
			// array assigned back.
			Material[] lMaterialsOrg									= _myRenderer.sharedMaterials;
			lMaterialsOrg[_MaterialIndex]								= (lOpt ? _NewMaterial : _OrgMaterial);
			_myRenderer.sharedMaterials									= lMaterialsOrg;
		}
	}
}
