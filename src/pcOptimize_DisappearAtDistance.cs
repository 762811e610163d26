/*
 * Hides an object from the main camera beyond a set distance, checking at most every quarter
 * second from pcUpdate while the config flag cConfigKey is on. The flag is read at Start and
 * refreshed by setting-change events. Setup waits for the first update with the flag on: it caches
 * the camera and the renderers. With _NicePopIn it moves the mesh onto a generated child that
 * shrinks and grows; otherwise the cached renderers are switched on and off when visibility flips.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcOptimize_DisappearAtDistance : pcMonoBehaviour, IConfigSettingChanged
{
	public bool								_NicePopIn			= true;

	private Renderer[]						_myRenderers;

	public const string						cConfigKey			= "opt.objdistancedisappear";
	public const bool cConfigDefault = false;
	
	private bool							_IsOn;
	private bool							_HasInitialized;
	private Transform						_CamTransform;
	private Transform						_myTransform;
	/// <summary>
	/// Squared distance, compared with sqrMagnitude so no square root is needed; 50 hides the
	/// object beyond about 7.07 units.
	/// </summary>
	private float							_DisappearDistanceSq	= 50.0f;
	private const float						_RecheckInterval		= 0.25f;
	private float							_RecheckIntervalOffset;
	private float							_LaskCheckTime;
	/// <summary>
	/// Scale change per unscaled second for the pop effect; at 2, a full shrink or grow between 0
	/// and 1 takes half a second.
	/// </summary>
	private float							_DisappearSpeed			= 2.0f;
	private bool							_IsVisible				= true;
	
	public bool								_DebugLog;

	private void Start()
	{
		// The component registers for setting changes at Start and reads the current value.
		pcEventSystem.Register<IConfigSettingChanged>(this);
		_IsOn = pcConfig.Instance.GetBool(cConfigKey, cConfigDefault);
	}
	private void OnDestroy()
	{
		pcEventSystem.Unregister<IConfigSettingChanged>(this);
	}

	public void OnConfigSettingChanged(string inSetting)
	{
		// Setting changes are applied even while disabled, so _IsOn stays current.
		if (inSetting.ToLower() == cConfigKey)
		{
			_IsOn = pcConfig.Instance.GetBool(cConfigKey, cConfigDefault);
		}
	}

	public override void pcUpdate()
	{
		UpdateRenderers();
	}

	private void UpdateRenderers()
	{
		// With the flag off this returns before touching any renderer, so renderers keep whatever
		// state they last had.
		if (!_IsOn)
		{
			return;
		}

		if (!_HasInitialized)
		{
			_HasInitialized = true;

			Camera lCamera = Camera.main;
			_CamTransform = lCamera.transform;
			_myTransform = transform;

			if (!_NicePopIn)
			{
				// Inactive children are included, so every renderer under the object is toggled
				// together.
				_myRenderers = GetComponentsInChildren<Renderer>(true);
			}
			else
			{
				MeshRenderer lMeshRenderer							= GetComponent<MeshRenderer>();
				if(lMeshRenderer)
				{
					MeshFilter lMeshFilter							= lMeshRenderer.GetComponent<MeshFilter>();
					// The copy starts at local scale 1, so it shows at full size until the first
					// hide; the original renderer is disabled so only the scalable copy draws.
					GameObject lNewGameObject						= new GameObject("Optimization_DaD_SubRenderer");
					lNewGameObject.transform.SetParent(this.transform);
					lNewGameObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
					MeshFilter lNewMeshFilter						= lNewGameObject.AddComponent<MeshFilter>();
					MeshRenderer lNewMeshRenderer					= lNewGameObject.AddComponent<MeshRenderer>();

					lNewMeshFilter.sharedMesh						= lMeshFilter.sharedMesh;
					lNewMeshRenderer.sharedMaterials				= lMeshRenderer.sharedMaterials;
					lNewMeshRenderer.shadowCastingMode				= lMeshRenderer.shadowCastingMode;
					lNewMeshRenderer.renderingLayerMask				= lMeshRenderer.renderingLayerMask;

					lMeshRenderer.enabled = false;

					_myRenderers	= new MeshRenderer[] { lNewMeshRenderer };
				}
				else
				{
					Debug.LogError("pcOptimize_DisappearAtDistance hase NicePopIn on an object WITHOUT a MeshRenderer:  " + K.Unity.GetHierarchicalName(this.gameObject));
					this.enabled = false;
					return;
				}
			}
		}

		bool lOldIsVisible = _IsVisible;
		if (Time.time + _RecheckIntervalOffset - _LaskCheckTime > _RecheckInterval)
		{
			_LaskCheckTime = Time.time + _RecheckIntervalOffset;

			// Outside an 80 degree cone ahead of the camera this returns before the distance test
			// and the renderer update, so visibility and any running scale animation hold until a
			// later check sees the object in front.
			if (Vector3.Angle(_CamTransform.forward, _myTransform.position - _CamTransform.position) > 80)
				return;

			Vector3 lVector					= _myTransform.position - _CamTransform.position;
			float lDistSq					= lVector.sqrMagnitude;

			_IsVisible						= lDistSq <= _DisappearDistanceSq;
		}

		if (!_NicePopIn)
		{
			if (_IsVisible != lOldIsVisible)
			{
				for (int i = 0; i < _myRenderers.Length; i++)
				{
					_myRenderers[i].enabled = _IsVisible;
				}
			}
		}
		else
		{
			Renderer lRenderer							= _myRenderers[0];
			Transform lTransform						= lRenderer.transform;
			if (_IsVisible)
			{
				if (lTransform.localScale.x < 1.0f)
				{
					lRenderer.enabled					= _IsVisible;
					float lScale						= Mathf.Clamp01(lTransform.localScale.x + (Time.unscaledDeltaTime * _DisappearSpeed));
					lTransform.localScale				= new Vector3(lScale, lScale, lScale);
				}
			}
			else
			{
				if (lRenderer.enabled)
				{
					float lScale						= Mathf.Clamp01(lTransform.localScale.x - (Time.unscaledDeltaTime * _DisappearSpeed));
					lTransform.localScale				= new Vector3(lScale, lScale, lScale);

					if (lScale <= 0.0f)
					{
						lRenderer.enabled				= false;
					}
				}
			}
		}
	}
}
