/*
 * Makes an object dirty until it is hit by enough sprayer blobs. Awake turns the component off
 * when no sprayer system is available (and on Switch when so flagged); otherwise it appends an
 * instanced copy of the system's dirt material to every child renderer. Each blob hit counts up,
 * restarts a shake, and fades the dirt from full alpha toward half. At _BlobsNeededToClean hits
 * the object is marked cleaned, the dirt material is removed, and ICleaned is raised for
 * pcSprayerSystem to count. When the system reports fully cleaned, objects still dirty fade their
 * dirt out and turn off. pcUpdate also runs the shake and scrolls the dirt texture, skipping both
 * far from the player when that optimisation is configured.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class pcSprayable : pcMonoBehaviour, pcSprayerSystem.IFullyCleaned
{
	public bool IsCleaned { get; protected set; }
	public float Dirtiness { get; private set; } = 1;

	public int _BlobsNeededToClean = 30;


	//-
	protected int _BlobHitCount;
	/// <summary>
	/// The alpha most recently applied; the fade-out starts from it, and
	/// OnSprayerSystemFullyCleaned requires it to be above 0.
	/// </summary>
	float _LastMaterialAlpha = 1;


	#region Optimization
	/// <summary>
	/// Squared in Awake (14 becomes 196) so it can be compared against sqrMagnitude without a
	/// square root.
	/// </summary>
	bool _ShouldOptimizeByDistanceFromPlayer; float _ShouldOptimizeByDistanceFromPlayerDist = 14; // 14m dist
	[Header( "Optimization" )]
	public bool _DisableOnNintendoSwitch;
	public bool _DisableShakeOnNintendoSwitch;
	#endregion


	#region DirtMaterial

	[Header( "Dirt Material" )]
	public bool _AddDirtMaterial = true;
	public int _DirtMaterialUVScale = 1;

	/// <summary>
	/// Negative values mean the sprayer system's animation speed and magnitude are used instead.
	/// </summary>
	public float _CustomDirtAnimateSpeed = -1; // for extra dirty ones
	public float _CustomDirtAnimateMagnitude = -1; // for extra dirty ones


	List<Material> _DirtMaterials = new List<Material>();

	const string _DirtMaterialColorPropName = "_BaseColor";
	const string _DirtMaterialAlphaPropName = "_Alpha";
	const string _DirtMaterialOffsetPropName = "_TextureOffset";

	Color _DirtMaterialBaseColor = Color.white;
	float _DirtMaterialBaseAlpha = 1;
	float _DirtAnimateBaseOffset;

	/// <summary>
	/// Until it is cleaned, the dirt never fades below half of its alpha.
	/// </summary>
	const float _DirtBottomAlpha = 0.5f;

	Renderer[] _myRenderers = null;
	#endregion


	#region Clean Shake
	[Header( "Claneing Shake" )]
	public bool _DoShakeOnHit = true;
	public float _ShakeAmount = 0.06f;
	public float _ShakeDuration = 0.5f;
	public float _ShakeInterval = 0.05f;

	/// <summary>
	/// eu is the remaining shake time; ev counts down to the next jitter.
	/// </summary>
	protected float eu, ev; // duration and interval
	Vector3 _BasePos;
	#endregion


	#region Safe Cache
	GameObject _PlayerGO;
	#endregion


	#region Juice

	[Header( "Cleaned Juice" )]
	public bool _PlayCleanedSparkleVFX = true;
	public bool _PlayCleanedSparkleSFX = true;


	/// <summary>
	/// Above 0 while the dirt fades out after the system is fully cleaned; set to 1 to start and
	/// back to -1 when done.
	/// </summary>
	float _ShrinkDownAndDie = -1;
	#endregion


	#region Debug
	[Header( "Debug Log" )]
	public bool _DebugLog;
	#endregion


	void Awake()
	{
		// A disabled sprayable also drops out of pcSprayerSystem's count, which skips anything not
		// active and enabled.
		if( pcSprayerSystem.Instance == null || !pcSprayerSystem.Instance.AvailabelThisLevel )
		{
			enabled = false;
			return;
		}
		if( pcEngineObject.GetPlatform() == pcEngineObject.EPlatform.NintendoSwitch )
		{
			if( _DisableOnNintendoSwitch )
			{
				enabled = false;
				return;
			}
			if( _DisableShakeOnNintendoSwitch )
			{
				_DoShakeOnHit = false;
			}
		}


		_PlayerGO = GameObject.FindGameObjectWithTag( "Player" );

		// The shake always snaps back to this Awake position, so an object moved later returns
		// here after a hit.
		_BasePos = transform.position;

		// A random phase between 0 and 2 keeps neighbouring objects' dirt from scrolling in sync.
		_DirtAnimateBaseOffset = Random.Range( 0.0f, 2.0f );

		if( _AddDirtMaterial && pcSprayerSystem.Instance && pcSprayerSystem.Instance._DirtMaterial )
		{
			_DirtMaterialBaseColor = pcSprayerSystem.Instance._DirtMaterial.GetColor( _DirtMaterialColorPropName );
			_DirtMaterialBaseAlpha = pcSprayerSystem.Instance._DirtMaterial.GetFloat( _DirtMaterialAlphaPropName );

			_myRenderers = GetComponentsInChildren<Renderer>();


			for( int i = 0; i < _myRenderers.Length; ++i )
			{
				Renderer rend = _myRenderers[i];

				// Copies the existing materials and adds one more slot; the dirt copy goes last,
				// which is the slot RemoveDirtMaterialFromRenderers later drops.
				Material[] allMaterials = new Material[rend.materials.Length + 1];
				for( int j = 0; j < rend.materials.Length; ++j )
				{
					allMaterials[j] = rend.materials[j];
				}

				Material newMat = new Material( pcSprayerSystem.Instance._DirtMaterial );
				allMaterials[allMaterials.Length - 1] = newMat;
				rend.materials = allMaterials;

				_DirtMaterials.Add( newMat );
			}
		}

		// The config default is the field's current value, false.
		_ShouldOptimizeByDistanceFromPlayer = pcConfig.Instance.GetBool( "Optimize.Sprayables", _ShouldOptimizeByDistanceFromPlayer );
		if( SceneManager.GetActiveScene().name.ToLower() == "pcstatue" )
		{
			_ShouldOptimizeByDistanceFromPlayerDist = 8;
		}

		_ShouldOptimizeByDistanceFromPlayerDist *= _ShouldOptimizeByDistanceFromPlayerDist;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	// Interface
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	#region Interface

	public override void OnEnable()
	{
		base.OnEnable();
		pcEventSystem.Register<pcSprayerSystem.IFullyCleaned>( this );
	}
	public override void OnDisable()
	{
		base.OnDisable();
		pcEventSystem.Unregister<pcSprayerSystem.IFullyCleaned>( this );
	}

	#region Event Interface
	public virtual void OnHitByCleaningBlob( pcPlayer_Tool_Sprayer_Blob inBlob )
	{
		if( IsCleaned )
		{
			return;
		}
		if( _ShrinkDownAndDie > 0 )
		{
			return;
		}

		// Each hit restarts the full shake duration.
		_BlobHitCount++;
		eu = _ShakeDuration;


		if( _BlobHitCount >= _BlobsNeededToClean )
		{
			IsCleaned = true;
			RemoveDirtMaterialFromRenderers();

			pcEventSystem.Execute<pcSprayable.ICleaned>( ( i, d ) => i.OnSprayableCleaned( this ) );
		}


		if( _DirtMaterials.Count > 0 )
		{
			// With 30 blobs needed, 15 hits give dirty 0.5 and alpha Lerp(0.5, 1, 0.5) = 0.75. On
			// the cleaning hit, the dirt list has already been emptied, so this block runs only
			// for hits below the threshold.
			float dirty = 1.0f - Mathf.Clamp01( (float) _BlobHitCount / _BlobsNeededToClean );

			float alpha = IsCleaned ? 0 : Mathf.Lerp( _DirtBottomAlpha, 1, dirty );

			if( _DebugLog )
			{
				Debug.Log( "D: + " + dirty + " Alpha: " + alpha );
			}


			SetMaterialAlpha( alpha );
		}
	}


	/// <summary>
	/// With the custom shader, the alpha property gets inAlpha times the template's alpha (0.75 *
	/// 0.8 = 0.6); otherwise the template colour's alpha is scaled instead.
	/// </summary>
	void SetMaterialAlpha( float inAlpha )
	{
		_LastMaterialAlpha = inAlpha;

		if( _DirtMaterials.Count > 0 )
		{
			Color col = _DirtMaterialBaseColor;
			col.a *= inAlpha;

			for( int i = 0; i < _DirtMaterials.Count; ++i )
			{
				Material mat = _DirtMaterials[i];
				if( pcSprayerSystem.Instance._DirtMaterialIsCustomShader )
				{
					mat.SetFloat( _DirtMaterialAlphaPropName, inAlpha * _DirtMaterialBaseAlpha );
				}
				else
				{
					mat.SetColor( _DirtMaterialColorPropName, col );
				}
			}
		}
	}


	public override void pcUpdate()
	{
		if( _DirtMaterials.Count > 0 )
		{
			// The fade drops alpha by 1 per second, so from 0.75 it takes 0.75 s; then the dirt is
			// removed and the component turns off. It runs before the distance check, so far
			// objects still finish fading.
			if( _ShrinkDownAndDie > 0 )
			{
				_LastMaterialAlpha -= Time.deltaTime;

				SetMaterialAlpha( Mathf.Clamp01( _LastMaterialAlpha ) );

				if( _LastMaterialAlpha <= 0 )
				{
					_ShrinkDownAndDie = -1;

					RemoveDirtMaterialFromRenderers();

					enabled = false;
					return;
				}
			}
		}


		if( _ShouldOptimizeByDistanceFromPlayer && _PlayerGO )
		{
			// Beyond the distance, both the shake and the dirt scrolling are skipped for this
			// frame.
			if( ( _PlayerGO.transform.position - transform.position ).sqrMagnitude > _ShouldOptimizeByDistanceFromPlayerDist )
			{
				return;
			}
		}



		// Clean Shake:
		{
			if( _DoShakeOnHit )
			{
				if( eu > 0 )
				{
					eu -= Time.deltaTime;
					// When the shake time runs out, the position is restored. ev can be 0 or below
					// at the start, so the first jitter lands on the first frame.
					if( eu < 0 )
					{
						transform.position = _BasePos;
					}
					else
					{
						ev -= Time.deltaTime;
						if( ev <= 0 )
						{
							ev = _ShakeInterval;
							float x = Random.Range( -_ShakeAmount, _ShakeAmount );
							float z = Random.Range( -_ShakeAmount, _ShakeAmount );

							transform.position = _BasePos + new Vector3( x, 0, z );
						}
					}
				}
			}
		}



		// Dirt Material & Custom Shader:
		{
			if( _DirtMaterials.Count > 0 && pcSprayerSystem.Instance._DirtAnimate && pcSprayerSystem.Instance._DirtMaterialIsCustomShader )
			{
				float speed = _CustomDirtAnimateSpeed >= 0 ? _CustomDirtAnimateSpeed : pcSprayerSystem.Instance._DirtAnimSpeed;
				float magnitude = _CustomDirtAnimateMagnitude >= 0 ? _CustomDirtAnimateMagnitude : pcSprayerSystem.Instance._DirtAnimMagnitude;
				for( int i = 0; i < _DirtMaterials.Count; ++i )
				{
					// The offset moves in a circle with radius equal to the magnitude and a period
					// of 2 / speed seconds; a speed of 0.2 gives 10 seconds.
					_DirtMaterials[i].SetVector( _DirtMaterialOffsetPropName, new Vector2
					(
						Mathf.Sin( ( Time.time + _DirtAnimateBaseOffset ) * speed * Mathf.PI ) * magnitude,
						Mathf.Cos( ( Time.time + _DirtAnimateBaseOffset ) * speed * Mathf.PI ) * magnitude
					)
					);
				}
			}
		}
	}

	public void InstantCleanQuietly()
	{
		// Raises no ICleaned event, so pcSprayerSystem neither recounts nor plays sparkles for it.
		IsCleaned = true;

		RemoveDirtMaterialFromRenderers();
	}

	#endregion

	#endregion






	//--------------------------------------------------------------
	//--------------------------------------------------------------
	// Event
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	#region Event

	public interface ICleaned : IEventSystemHandler  { void OnSprayableCleaned( pcSprayable inSprayable ); }

	public void OnSprayerSystemFullyCleaned()
	{
		// Only active, still-dirty, visible objects that are not already fading start the fade.
		if( isActiveAndEnabled && !IsCleaned && _ShrinkDownAndDie < 0 && _LastMaterialAlpha > 0)
		{
			_ShrinkDownAndDie = 1;
		}
	}
	#endregion




	/// <summary>
	/// Drops the last material slot from each renderer, on the assumption that the dirt copy added
	/// in Awake is still last.
	/// </summary>
	void RemoveDirtMaterialFromRenderers()
	{
		if( _DirtMaterials.Count > 0 )
		{
			for( int i = 0; i < _myRenderers.Length; ++i )
			{
				Renderer rend = _myRenderers[i];

				Material[] allMaterials = new Material[rend.materials.Length - 1];

				for( int j = 0; j < allMaterials.Length; ++j )
				{
					allMaterials[j] = rend.materials[j];
				}

				rend.materials = allMaterials;
			}

			_DirtMaterials.Clear();
		}
	}
}
