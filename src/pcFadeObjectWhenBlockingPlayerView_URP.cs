/*
 * Fades the renderers of an object that blocks the player's view, by moving alpha clip or base
 * colour alpha through per-material property blocks. On enable it fetches the camera singleton,
 * caches colliders and renderers once, and registers with that camera. SetIsObstructed sets the
 * direction the fade moves. pcUpdate ramps a shared 0..1 fade value and pushes it to every visible
 * renderer's materials. Camera settings are read both while caching and every frame, so _Cam must
 * be set while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------
[DisallowMultipleComponent]
public class pcFadeObjectWhenBlockingPlayerView_URP : pcMonoBehaviour, IFadeObjectWhenBlockingPlayerView
{
	//------------------------------------------------------------
	[System.Serializable]
	public class CMeshRendererInfo
	{
		/// <summary>
		/// The renderer whose per-material property blocks are written back each frame.
		/// </summary>
		public Renderer _Renderer = null;
		/// <summary>
		/// One entry per material slot; the array index is the slot index used for
		/// Get/SetPropertyBlock.
		/// </summary>
		public CMaterialInfo[] _Materials = null;
	}
	//------------------------------------------------------------
	[System.Serializable]
	public class CMaterialInfo
	{
		public Material _Material = null;
		public MaterialPropertyBlock _MatPropBlock = null;
		/// <summary>
		/// Alpha clip the material had before fading; the clip path lerps from this value, and it
		/// is 0 when the material has no _AlphaClipTreshold.
		/// </summary>
		public float _BaseAlphaClip = 0.0f;
		public Color _BaseColor = Color.white;
		/// <summary>
		/// Chooses the fade path: true fades _BaseColor alpha, false raises _AlphaClipTreshold.
		/// </summary>
		public bool _IsAlreadyAlpha = false;
		/// <summary>
		/// Cached once so pcUpdate doesn't query the material every frame.
		/// </summary>
		public bool _HasProperty_PlayerViewPosition = false;
	}
	//------------------------------------------------------------
	protected List<CMeshRendererInfo> _MeshInfo = new List<CMeshRendererInfo>();

	//------------------------------------------------------------
	[Tooltip( "Clip to 0 to make it fade completely" )] 
	public bool _CompletelyTransparent = false;

	//------------------------------------------------------------
	public bool _IncludeChildren = true;
	public bool _SwapShaderIfNotAlpha = true;

	[Tooltip( "Dither only a circle around player, instead of whole object" )] 
	public bool _OnlyAroundPlayer = true;
	
	public bool _IgnoreErrors = false;

	[Header( "Debug" )]
	public bool _DebugLog = false;

	UnityEngine.GameObject _PlayerGO = null;
	
	//------------------------------------------------------------
	private bool _IsObstructing = false;
	/// <summary>
	/// Starts at 1 while _FadeAmount starts at 0, so the first pcUpdate always counts as a change
	/// and writes the unfaded values once.
	/// </summary>
	private float _LastFadeAmount = 1.0f;
	private pcCamera_FadeObjectsWhenBlockingPlayerView _Cam = null;
	private Collider[] _myColliders = null;
	/// <summary>
	/// Parallel to _myColliders (same index); stays null when no colliders were found.
	/// </summary>
	private int[] _myColliderInstanceIDs = null;
	/// <summary>
	/// Set on the first call so caching happens once per component, even across later disable and
	/// enable cycles.
	/// </summary>
	private bool _HasCashedRenderers = false;
	/// <summary>
	/// 0 is fully visible and 1 is fully faded.
	/// </summary>
	private float _FadeAmount = 0.0f;

	
	public Collider[] MyColliders
	{
		get { return _myColliders; }
	}

	/// <summary>
	/// Returns by ref so callers can read or replace the cached array itself.
	/// </summary>
	public ref Collider[] GetCollders()
	{
		return ref _myColliders;
	}

	public ref int[] GetColliderInstanceIDs()
	{
		return ref _myColliderInstanceIDs;
	}


	//------------------------------------------------------------
	private void CashRenderers()
	{
		if ( _HasCashedRenderers )
		{
			return;
		}

		_HasCashedRenderers = true;

		// If fading is globally off or this component isn't active, it switches itself off and
		// collects nothing, leaving _MeshInfo empty so pcUpdate returns early.
		if ( !pcCamera_FadeObjectsWhenBlockingPlayerView.IsObjectFadingEnabled || !isActiveAndEnabled )
		{
			this.enabled = false;
			return;
		}

		//cash out collider instance ids
		_myColliders = _IncludeChildren ? GetComponentsInChildren<Collider>() : GetComponents<Collider>();

		if ( _myColliders.Length > 0 )
		{
			// Instance IDs are cached so they can be compared without touching the Collider
			// objects again.
			_myColliderInstanceIDs = new int[( _myColliders.Length )];

			for ( int i = 0; i < _myColliders.Length; ++i )
			{
				_myColliderInstanceIDs[i] = ( _myColliders[i].GetInstanceID() );
			}
		}
		// now get all renderers associated with object
		_MeshInfo.Clear();	
		
		SkinnedMeshRenderer[] smesh = _IncludeChildren ? this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>() : this.gameObject.GetComponents<SkinnedMeshRenderer>();
		MeshRenderer[] msh = _IncludeChildren ? this.gameObject.GetComponentsInChildren<MeshRenderer>() : this.gameObject.GetComponents<MeshRenderer>();
		
		// Mesh Renderers
		for ( int i = 0; i < msh.Length; ++i )
		{
			// ignore child game objects that have our component ( we use that for billboards )
			if ( msh[i].gameObject != this.gameObject && msh[i].gameObject.GetComponent<IFadeObjectWhenBlockingPlayerView>() != null )
			{
				continue;
			}
			// Shadow-only renderers draw no visible surface, so they are not faded.
			if (msh[i].shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly)
			{
				AddMeshRendererInfo( msh[i] );
			}
		}

		// Skinned Mesh Renderers
		for ( int i = 0; i < smesh.Length; ++i )
		{
			// ignore child game objects that have our component ( we use that for billboards )
			if ( smesh[i].gameObject != this.gameObject && smesh[i].gameObject.GetComponent<IFadeObjectWhenBlockingPlayerView>() != null )
			{
				continue;
			}
			if (smesh[i].shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly)
			{
				AddMeshRendererInfo( smesh[i] );
			}
		}

		_PlayerGO = GameObject.FindGameObjectWithTag( "Player" );
	}

	//------------------------------------------------------------
	private void AddMeshRendererInfo( Renderer inRenderer )
	{
		if ( inRenderer == null )
		{
			Debug.LogError( "pcFadeObjectWhenBlockingPlayerView trying to add MeshRenderInfo but both MeshRenderer and SkinnedMeshRenderer are NULL" );
			return;
		}

		CMeshRendererInfo lNew = new CMeshRendererInfo();
		lNew._Renderer = inRenderer;

		// Unity's Renderer.materials gives this renderer its own material instances, so the shader
		// swap and SetFloat calls below affect only this renderer.
		Material[] lMats = lNew._Renderer.materials;
		if ( lMats.Length == 0 )
		{
			// A renderer with no materials is not added to _MeshInfo.
			return;
		}

		lNew._Materials = new CMaterialInfo[( lMats.Length )];

		pcCamera_FadeObjectsWhenBlockingPlayerView lCam = pcCamera_FadeObjectsWhenBlockingPlayerView.Instance;
		for ( int m = 0; m < lMats.Length; ++m )
		{
			CMaterialInfo lMatInfo = new CMaterialInfo();
			lNew._Materials[m] = lMatInfo;

			lMatInfo._Material = lMats[m];

			// don't need to swap shader if it's already transparent and has alpha clip threshold
			lMatInfo._IsAlreadyAlpha = false;

			// SpeedTree shaders and URP transparent surfaces already blend alpha, so they take the
			// colour-alpha path and keep their shader.
			if ( lMatInfo._Material.shader.name.ToLower().Contains( "speedtree" ) )
			{
				lMatInfo._IsAlreadyAlpha = true;
			}
			else if ( lMatInfo._Material.IsKeywordEnabled( "_SURFACE_TYPE_TRANSPARENT" ) )
			{
				lMatInfo._IsAlreadyAlpha = true;
			}

			// if it's not alpha we swap the shader with pcCamera_FadeObjectsWhenBlockingPlayerView.SwapMaterialShader()
			if ( _SwapShaderIfNotAlpha && !lMatInfo._IsAlreadyAlpha && lCam )
			{
				lCam.SwapMaterialShader( lMatInfo._Material, false );
			}

			// create our material for us to adjust for this script
			lMatInfo._MatPropBlock = new MaterialPropertyBlock();

			// grab the matrial property block
			lNew._Renderer.GetPropertyBlock( lMatInfo._MatPropBlock, m );

			if ( !lMatInfo._Material.HasProperty( "_AlphaClipTreshold" ) )
			{
				// dont throw error if it's already transparent texture
				if ( !_IgnoreErrors && !lMatInfo._IsAlreadyAlpha )
				{
					Debug.LogError( "pcFadeObjectWhenBlockingPlayerView has no _AlphaClipTreshold for: " + lNew._Renderer.gameObject.GetHierarchicalName() );
				}

				lMatInfo._BaseAlphaClip = 0.0f;
			}
			else
			{
				lMatInfo._BaseAlphaClip = lMatInfo._Material.GetFloat( "_AlphaClipTreshold" );
			}

			lMatInfo._BaseColor = lMatInfo._Material.HasProperty( "_Color" ) ? lMatInfo._Material.color : Color.white;
			lMatInfo._HasProperty_PlayerViewPosition = lMatInfo._Material.HasProperty( "_PlayerViewPosition" );

			if ( lMatInfo._Material.HasProperty( "_DitherDepthTreshold" ) )
			{
				// Reads _Cam, which OnEnable assigns before calling CashRenderers; swapping those
				// two calls would break this step.
				lMatInfo._Material.SetFloat( "_DitherDepthTreshold", _Cam._DitherDepthTreshold );
			}

			if ( lMatInfo._Material.HasProperty( "_ViewSpaceDitherRange" ) )
			{
				if ( _OnlyAroundPlayer )
				{
					lMatInfo._Material.SetFloat( "_ViewSpaceDitherRange", _Cam._ViewSpaceDitherRange );
				}
				else
				{
					// A very large range so the dither isn't limited to a circle around the
					// player.
					lMatInfo._Material.SetFloat( "_ViewSpaceDitherRange", 100000.0f );
				}
			}
		}

		// Only renderers with at least one material reach this point.
		_MeshInfo.Add( lNew );
	}

	//------------------------------------------------------------
	public void SetIsObstructed( bool inIsIt )
	{
		_IsObstructing = inIsIt;
	}

	//------------------------------------------------------------
	public override void pcUpdate()
	{
		if ( _MeshInfo == null || _MeshInfo.Count <= 0 )
		{
			return;
		}

		// Advances by deltaTime / _FadeDuration per frame; with a duration of 0.5 and deltaTime of
		// 0.1 each step is 0.2, so a full fade from 0 to 1 takes five frames.
		_FadeAmount = Mathf.Clamp( _FadeAmount + ( _IsObstructing ? 1 : -1 ) * Time.deltaTime / _Cam._FadeDuration, 0.0f, 1.0f );
		bool lHasFadeAmountChanged = true;
		if ( _FadeAmount == _LastFadeAmount )
		{
			lHasFadeAmountChanged = false;
		}

		_LastFadeAmount = _FadeAmount;
		for ( int m = 0; m < _MeshInfo.Count; ++m )
		{
			CMeshRendererInfo lMesh = _MeshInfo[m];
			// Only renderers Unity currently reports as visible get updated.
			if ( lMesh._Renderer.isVisible )
			{
				for ( int p = 0; p < lMesh._Materials.Length; ++p )
				{
					CMaterialInfo lMat = lMesh._Materials[p];
					bool lHasChanged = false;

					if ( lHasFadeAmountChanged )
					{
						if ( !lMat._IsAlreadyAlpha )
						{
							float lToClip = _Cam._FadedAlphaCutoff;
							if ( _CompletelyTransparent )
							{
								lToClip = 1.0f;
							}

							// Example: base clip 0.2, faded cutoff 0.6, fade 0.5 gives 0.4; with
							// _CompletelyTransparent the target is 1, so everything is clipped at
							// full fade.
							float lClip = Mathf.Lerp( lMat._BaseAlphaClip, lToClip, _FadeAmount );
							lMat._MatPropBlock.SetFloat( "_AlphaClipTreshold", lClip );
							lHasChanged = true;
						}
						else
						{
							Color lNewColor = lMat._BaseColor;
							// Example: base alpha 1, _FadedColorAlpha 0.3, fade 0.5 gives 1 ×
							// lerp(1, 0.3, 0.5) = 0.65.
							lNewColor.a *= Mathf.Lerp( 1.0f, _Cam._FadedColorAlpha, _FadeAmount );
							lMat._MatPropBlock.SetColor( "_BaseColor", lNewColor );
							lHasChanged = true;
						}
					}
					if ( _FadeAmount >= 0.0f && _PlayerGO && _IsObstructing && lMat._HasProperty_PlayerViewPosition )
					{
						if(_DebugLog)
							Debug.Log("Set Player View Pos: "+Camera.main.WorldToViewportPoint(_PlayerGO.transform.position + (Vector3.up * 0.5f)  ).ToString());
						// The player's viewport position lets the shader dither a region around
						// the player; it is written every frame while obstructed, even when the
						// fade is unchanged.
						lMat._MatPropBlock.SetVector( "_PlayerViewPosition", Camera.main.WorldToViewportPoint( _PlayerGO.transform.position ) );
						lHasChanged = true;
					}
					if ( lHasChanged )
					{
						// The block is written back only when something in it changed this frame.
						lMesh._Renderer.SetPropertyBlock( lMat._MatPropBlock, p );
					}
				}
			}
		}
	}

	//------------------------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable();

		// Must come before CashRenderers, which reads camera settings through _Cam.
		_Cam = pcCamera_FadeObjectsWhenBlockingPlayerView.Instance;
		CashRenderers();
		pcCamera_FadeObjectsWhenBlockingPlayerView.RegisterObject( this );
	}

	//------------------------------------------------------------
	public override void OnDisable()
	{
		base.OnDisable();

		pcCamera_FadeObjectsWhenBlockingPlayerView.UnRegisterObject( this );
		// pcUpdate dereferences _Cam, so it relies on running only while this component is
		// enabled.
		_Cam = null;
	}
}
