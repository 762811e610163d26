/*
 * Tracks the scene's sprayables and decides when the sprayer's cleaning is complete. Start creates
 * a pool of sparkle VFX, applies any level override of the threshold, takes a snapshot of every
 * pcSprayable, and registers for ICleaned. Each cleaned sprayable triggers a recount, a sparkle at
 * its collider centre, and a sound. Once the cleaned fraction divided by the threshold reaches 1,
 * IsCleanedFully latches and IFullyCleaned is raised, which makes the remaining sprayables fade
 * their dirt out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using PC;
using PC.CleaningUp;

public class pcSprayerSystem : pcCleaningSystemBase, pcSprayable.ICleaned
{
	public float CleanedAmount  { get; private set; }
	public bool IsCleanedFully { get; private set; }

	[Range( 0, 1 )]
	public float _FullyCleanedTreshold = 0.99f;



	#region Dirt Anim
	public Material _DirtMaterial;
	public bool _DirtMaterialIsCustomShader = true;

	[Header( "Dirt Animation" )]
	public bool _DirtAnimate = true;
	public float _DirtAnimSpeed = 0.2f;
	public float _DirtAnimMagnitude = 0.2f;
	#endregion


	#region Juice
	[Header( "Cleaned Juice" )]
	public GameObject _CleanedSparkleVFX;
	CGameObjectStaticPool _CleanedSparklePool;

	public CAudioClipList _CleanedSparkleSFX;
	#endregion



	//-
	pcSprayable[] _Sprayables;
	/// <summary>
	/// Found lazily by scene search and cleared in OnDestroy, so the next access searches again.
	/// </summary>
	static pcSprayerSystem sInstance; public static pcSprayerSystem Instance
	{
		get
		{
			if( sInstance == null )
			{
				sInstance = FindObjectOfType<pcSprayerSystem>();
			}

			return sInstance;
		}
	}


	//--------------------------------------------------------------
	//--------------------------------------------------------------
	// Public Interface
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	#region Public Interface

	public bool AvailabelThisLevel
	{
		get
		{
			// True when the editor unlock flag is set, when no persistent data exists, or when the
			// sprayer has been unlocked.
			return pcDebugSettings_CU.EditorUnlockAllTools || ( !pcPersistentData.Instance || pcPersistentData.Instance._Tools._SprayerUnlocked );
		}
	}

	#endregion


	#region Events

	void Start()
	{
		// A pool of 10 sparkles; when all are in use, already spawned ones are reused.
		_CleanedSparklePool = CGameObjectStaticPool.AddPoolToGameObject( gameObject, _CleanedSparkleVFX, 10, true, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned );
		if( _CleanedSparkleVFX.transform.parent == transform )
		{
			_CleanedSparkleVFX.gameObject.SetActive( false );
		}

		if( pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._SprayerCleanedTresholdOverride )
		{
			_FullyCleanedTreshold = pcLevelSettings.Instance._LevelDefinition._SprayerCleanedTreshold;
		}


		// A snapshot taken at Start; sprayables created later are not counted.
		_Sprayables = FindObjectsOfType<pcSprayable>();

		pcEventSystem.Register<pcSprayable.ICleaned>( this );

	}

	public interface IFullyCleaned : IEventSystemHandler
	{
		void OnSprayerSystemFullyCleaned();
	}

	public void OnSprayableCleaned( pcSprayable inSprayable )
	{
		ComputeCleanedAmount();


		if( inSprayable._PlayCleanedSparkleVFX && _CleanedSparklePool )
		{
			GameObject go = _CleanedSparklePool.SpawnInactive();


			Collider col = inSprayable.GetComponentInChildren<Collider>();
			if( col )
			{
				go.transform.position = col.bounds.center;
			}
			else
			{
				go.transform.position = inSprayable.transform.position;
			}
			go.SetActive( true );
		}

		if( inSprayable._PlayCleanedSparkleSFX )
		{
			_CleanedSparkleSFX.Play();
		}
	}

	void ComputeCleanedAmount()
	{
		// Latched: once fully cleaned, no recount and no further broadcast happen.
		if( IsCleanedFully )
			return;


		int all = 0;
		int dry = 0;

		for( int i = 0; i < _Sprayables.Length; ++i )
		{
			pcSprayable s = _Sprayables[i];
			if( s == null || !s.isActiveAndEnabled )
			{
				continue;
			}

			all++;
			if( s.IsCleaned )
			{
				dry++;
			}
		}

		// Of 50 sprayables with threshold 0.9, 45 cleaned gives 0.9 / 0.9 = 1. With 0.99, 49
		// cleaned gives 0.98 / 0.99 = 0.99, so all 50 are needed.
		CleanedAmount = Mathf.Clamp01( ( (float) dry / (float) all ) / _FullyCleanedTreshold );

		IsCleanedFully = IsCleanedFully || CleanedAmount >= 1;



		if( IsCleanedFully )
		{
			PlayFullyCleanedSFXIfCan();

			Debug.Log( "pcSprayerSystem: All Sprayables are fully cleaned :)" );

			pcEventSystem.Execute<IFullyCleaned>( null, ( i, d ) =>i.OnSprayerSystemFullyCleaned() );
			
		}
	}
	#endregion

	public void InstantClean()
	{
		// Searches the scene afresh rather than using the Start snapshot. Quiet cleaning sends no
		// ICleaned, so no sparkles or sounds play, and the broadcast below finds every sprayable
		// already cleaned.
		pcSprayable[] allBlobs = FindObjectsOfType<pcSprayable>();
		foreach( pcSprayable b in allBlobs )
		{
			b.InstantCleanQuietly();
		}

		CleanedAmount = 1;
		IsCleanedFully = true;

		
		pcEventSystem.Execute<IFullyCleaned>( null, ( i, d ) =>i.OnSprayerSystemFullyCleaned() );
	}

	void OnDestroy()
	{
		pcEventSystem.Unregister<pcSprayable.ICleaned>( this );
		if( sInstance == this )
			sInstance = null;
	}
}
