/*
 * Represents one level on the overworld map: it derives its unlocked and beaten state from
 * persistent level data, tracks whether the player or the mouse pointer has selected it, and
 * drives highlight effects on its materials, light and highlight object. Selection changes, from
 * trigger contacts or from a mouse raycast, are reported to pcOverWorld_Logic.Instance, which
 * decides what the selection does. State is read in Awake. Materials are collected on the first
 * pcUpdate call, and the highlight is recomputed on every later call from that cached list.
 */
using UnityEngine;
using System.Collections.Generic;
using PC;

public class pcOverWorld_LevelMarker : pcMonoBehaviour
{
	public pcLevelDefinition _LevelDefinition;
	
	public bool _IsUnlocked = false;
	public bool _IsBeaten = false;
	
	public bool _UnlockOnNewGamePlus = false;
	
	[Header("Custom Scene to Load when activated")]
	public string _CustomSceneName;

    public bool _CustomSceneSkipLoader = false;
	
	/// <summary>
	/// When true, Awake reads unlock and beaten state from pcPersistentData and DeleteLevelData is
	/// allowed. When false, the inspector values stand and _LevelData stays null.
	/// </summary>
	public bool _GetStateFromLiveData = true;
	
	// If we get a NULL ref trying to delete level data
	// MAKE SURE that _GetStateFromLiveData is on
	
	[Header("Display Settings")]
	
	public bool _SwapShader = true;
	protected bool _IsChangingLevel = false;
	
	public Shader _OverWorldMarkerShader = null;
	
	public Transform _SwapShaderMeshRoot = null;
	
	public Texture _OverworldMarkerEmissionTexture = null;

	public Material _OptimizedBlackAndWhiteMaterial = null;
	
	[Header("Mouse Select")]
	public bool _SelectOnPlayerEnter = true;
	public bool _SelectWithMouse = true;
	public LayerMask _MouseRaycastLayerMask;
	
	/// <summary>
	/// Selection ramp from 0 to 1, moved by _HilightChangeSpeed per second and only advanced while
	/// the marker is unlocked.
	/// </summary>
	protected float _CurHilight = 0f;
	[Header("Hilight When Player is Over")]
	public float _HilightChangeSpeed = 1f;

	[Header("Highlight")]
	public bool _HighlightChangeEmission = true;
	public float _Hilight_EmissionBase = 0f;
	public float _Hilight_EmissionAmount = 0.3f;
	public Color _Highlight_EmissionColor = Color.white;
	/// <summary>
	/// Per-renderer material instances collected once in pcUpdate. Emission highlight writes only
	/// to these, so it has nothing to write when the optimized black-and-white path is taken.
	/// </summary>
	protected List<Material> _Materials = new List<Material>();
	
	public bool _HighlightChangeLight = true;
	public Light _Highlight_Light = null;
	protected Color _Highlight_LightBaseColor = Color.white;
	protected float _Highlight_LightBaseIntensity = 1f;
	
	public bool _HighlightEnableGO = true;
	public GameObject _HighlightGO = null;
	
	[Header("DEPRECATED - Intermission Cutscene")]
	public bool _PlayIntermissionCutscene = false;
	public string _IntermissionCutsceneID;
	
	
	/// <summary>
	/// Count of Player-tagged colliders inside this trigger; while it is above zero, the mouse
	/// raycast cannot clear the selection.
	/// </summary>
	protected int _PlayerCount = 0;
	
	/// <summary>
	/// Last applied highlight value; it starts at -1 so the first computed value, even 0, is
	/// applied.
	/// </summary>
	protected float _LastHighlight = -1f;
	
	private bool _HasSetupShaders = false;
	
	/// <summary>
	/// Falls back to the GameObject name when no level definition is assigned, so persistent data
	/// still has a key.
	/// </summary>
	public string LevelID
	{
		get
		{
			if(!_LevelDefinition)
			{
				return this.gameObject.name;
			}
			
			return _LevelDefinition._LevelID;
		}
	}

	public bool IsSelected {get; private set;}
	
	protected PC.CLevelData _LevelData = null;

	public PC.CLevelData LevelData
	{
		get
		{
			return _LevelData;
		}
	}

	protected bool _IsNewGamePlus = false;

	public bool IsNewGamePlus
	{
		get
		{
			return _IsNewGamePlus;
		}
	}

	public bool CanDeleteLevelData
	{
		get
		{
			return _GetStateFromLiveData;
		}
	}

	public void Awake()
	{
		// Read IsUnlocked + IsBeat state
		if(_GetStateFromLiveData)
		{
			// Live data may be null for a level with no record; the unlock checks below then leave
			// the inspector values.
			_LevelData = pcPersistentData.Instance.GetLevelData(LevelID);

			_IsNewGamePlus = pcPersistentData.Instance.IsNewGamePlus();

			// The New Game Plus unlock takes priority and skips reading saved beaten state, so
			// _IsBeaten keeps only its inspector value in that case.
			if(_UnlockOnNewGamePlus && _IsNewGamePlus)
			{
				_IsUnlocked = true;
			}
			else
			{
				if(_LevelData != null)
				{
					// OR-merge: a marker set beaten in the inspector stays beaten even if the
					// saved data says otherwise.
					_IsBeaten |= _LevelData._IsBeaten;

					// Playing a level once is enough to unlock it, e.g. _PlayedTimesCount 1 with
					// _IsBeaten false still gives _IsUnlocked true.
					if(_IsBeaten || _LevelData._PlayedTimesCount >= 1)
					{
						_IsUnlocked = true;
					}
				}
			}
		}
		
		if(_SwapShaderMeshRoot == null)
		{
			_SwapShaderMeshRoot = transform;
		}
		
		// Setup highlight
		if(_Highlight_Light)
		{
			_Highlight_Light.gameObject.SetActive(_HighlightChangeLight);
			
			if(_HighlightChangeLight)
			{
				_Highlight_LightBaseColor = _Highlight_Light.color;
				_Highlight_LightBaseIntensity = _Highlight_Light.intensity;
				// Starts dark; pcUpdate scales the stored base intensity by the highlight value,
				// so the light only shows while selected.
				_Highlight_Light.intensity = 0f;
			}
		}
		if(_HighlightGO)
		{
			_HighlightGO.SetActive(false);
		}

		// DEBUG
		if(pcEngineObject.ShouldAllowCheats() && pcConfig.Instance.GetBool("OVERWORLD.AllowPlayAll", false))
		{
			_IsUnlocked = true;
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
	}
	
	void Start()
	{
		if(_LevelDefinition == null)
		{
			Debug.LogError("Level Marker: " + gameObject.name + " has NULL LevelDefinition");
			return;
		}
		
		if(LevelID != _LevelDefinition._LevelID)
		{
			Debug.LogError("Level Marker: " + gameObject.name + " has LevelID [" + LevelID + "] that does not match LevelDefinition LevelID [" + _LevelDefinition._LevelID + "]");
		}
		
		_LevelDefinition.Verify();
	}

	public override void pcUpdate()
	{
		// DEBUG, unlock level
		if(pcEngineObject.ShouldAllowCheats() && Input.GetKeyUp(KeyCode.F9))
		{
			_IsUnlocked = true;
		}
		
		// Mouse select logic
		if(_SelectWithMouse)
		{
			// Mouse hover selects only when the ray hits this object's own collider or a collider
			// on a direct child.
			bool showSelect = false;
			
			RaycastHit hit;
			if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10000f, _MouseRaycastLayerMask, QueryTriggerInteraction.Collide))
			{
				if(hit.collider.gameObject == gameObject || (hit.collider.transform.parent && hit.collider.transform.parent == transform))
				{
					showSelect = true;
				}
			}
			
			// Selecting is always allowed, but deselecting only when no player is inside the
			// trigger, so moving the mouse away does not drop a selection the player is standing
			// on.
			if(showSelect != IsSelected && (showSelect || _PlayerCount <= 0))
			{
				IsSelected = showSelect;
				
				if(IsSelected)
				{
					pcOverWorld_Logic.Instance.OnLevelMarkerEntered(this);
				}
				else
				{
					pcOverWorld_Logic.Instance.OnLevelMarkerExited(this);
				}
			}
		}
		
		// Cache renderers
		if(!_HasSetupShaders && _SwapShader)
		{	
			// Set first so the material setup below runs once, even when neither branch changes
			// anything.
			_HasSetupShaders = true;
			
			// Swap to OPTIMIZED material if not unlocked
			if(pcConfig.Instance.GetBool("Optimize.OverworldBlackAndWhiteMaterial", false) &&
			   !_IsUnlocked &&
			   _OptimizedBlackAndWhiteMaterial)
			{
				Debug.Log("Marker updating materials...");
				
				// Includes inactive children. Each renderer's shared materials are replaced with
				// the one optimized material in every slot, and nothing is added to _Materials.
				Renderer[] renderers = _SwapShaderMeshRoot.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer renderer in renderers)
				{
					if(renderer is ParticleSystemRenderer || renderer.name == "Text") continue;
					
					Material[] materials = new Material[renderer.sharedMaterials.Length];
					for(int i = 0; i < materials.Length; i++)
					{
						materials[i] = _OptimizedBlackAndWhiteMaterial;
					}
					
					renderer.sharedMaterials = materials;
				}
			}
			else
			{
				// Locked markers always get the marker shader; unlocked ones only when emission
				// highlighting is on, otherwise their original materials are left alone.
				if(!_IsUnlocked || _HighlightChangeEmission)
				{
					Renderer[] renderers = _SwapShaderMeshRoot.GetComponentsInChildren<Renderer>(true);
					foreach(Renderer renderer in renderers)
					{
						// Deal with Particle Systems
						if(renderer is ParticleSystemRenderer || renderer.name == "Text") continue;
						
						// Reading renderer.materials gives this renderer its own material
						// instances, so the shader and emission changes below affect only this
						// marker.
						for(int i = 0; i < renderer.materials.Length; i++)
						{
							_Materials.Add(renderer.materials[i]);
						}
					}
					
					for(int i = 0; i < _Materials.Count; i++)
					{
						Material material = _Materials[i];
								
						material.shader = _OverWorldMarkerShader;
						// The shader receives the lock state as an int, 1 for unlocked and 0 for
						// locked.
						material.SetInt("_IsUnlocked", _IsUnlocked ? 1 : 0);
						material.SetTexture("_EmissionMap", _OverworldMarkerEmissionTexture);
					}
				}
			}
		}

		// Update Hilight
		if(_IsUnlocked)
		{
			// With speed 1 the ramp takes one second to rise from 0 to 1 after selection and one
			// second to fall back.
			_CurHilight += Time.deltaTime * _HilightChangeSpeed * (IsSelected ? 1 : -1);
			_CurHilight = Mathf.Clamp(_CurHilight, 0f, 1f);
			
			// Pulses between 0 and _CurHilight: (1 + sin) / 2 spans 0..1 with a period of 2 /
			// _HilightChangeSpeed seconds of unscaled time, e.g. _CurHilight 1 at sin 0 gives 0.5.
			float hilight = _CurHilight * (1f + Mathf.Sin(Time.unscaledTime * Mathf.PI * _HilightChangeSpeed)) * 0.5f;
			// Skips material and light writes when the value has not moved, e.g. on every frame
			// while deselected and fully faded to 0.
			if(hilight != _LastHighlight)
			{
				_LastHighlight = hilight;
				
				if(_HighlightChangeEmission)
				{
					// With the defaults of base 0 and amount 0.3, a hilight of 0.5 gives 0.15
					// times the emission color.
					float finalEmissionAmount = _Hilight_EmissionBase + (hilight * _Hilight_EmissionAmount);
					
					foreach(Material material in _Materials)
					{
						material.SetColor("_EmissionColor", new Color( _Highlight_EmissionColor.r * finalEmissionAmount,
																	   _Highlight_EmissionColor.g * finalEmissionAmount,
																	   _Highlight_EmissionColor.b * finalEmissionAmount));
					}
				}
				
				if(_Highlight_Light && _HighlightChangeLight)
				{
					_Highlight_Light.intensity = _Highlight_LightBaseIntensity * hilight;
				}
			}
		}
		
		if(_HighlightEnableGO && _HighlightGO)
		{
			// Runs regardless of lock state, so a locked marker still toggles its highlight
			// object.
			_HighlightGO.SetActive(IsSelected);
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if(_SelectOnPlayerEnter && other.gameObject.CompareTag("Player"))
		{
			// Entering always selects and notifies the overworld logic, even if the mouse path had
			// already selected this marker.
			_PlayerCount++;
			IsSelected = true;
			
			pcOverWorld_Logic.Instance.OnLevelMarkerEntered(this);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if(_SelectOnPlayerEnter && other.gameObject.CompareTag("Player"))
		{
			// Leaving clears the selection even if another Player collider is still counted
			// inside.
			_PlayerCount--;
			IsSelected = false;
			
			pcOverWorld_Logic.Instance.OnLevelMarkerExited(this);
		}
	}

	// Live State
	public void DeleteLevelData()
	{
		if(!_GetStateFromLiveData)
		{
			Debug.LogError("Level Marker [" + gameObject.name + "] trying to delete level data but _GetStateFromLiveData is false");
			return;
		}
		
		// Only _LevelData is replaced; _IsUnlocked and _IsBeaten keep the values computed in
		// Awake.
		_LevelData = pcPersistentData.Instance.DeleteAndRecreateLevelData(LevelID);
	}
}
