/*
 * Central fire registry, found lazily as a singleton. RegisterFire gives each burning pcFlammable
 * one fire effect: it relights an existing child effect, takes one from a capped pool, or
 * instantiates a new one. Update sets the volume of one looping, non-spatial fire sound from the
 * distance between the nearest active registered fire and the audio listener.
 */
using System.Collections.Generic;
using UnityEngine;
using PC;


//----------------------------------------------------------
public class pcFireSystem : MonoBehaviour
{
	//-----------------------------------
	[Header( "Fire Particles" )]
	public GameObject _FireParticlesPrefab = null;
	/// <summary>
	/// Created in Start; when all _MaxFireParticles are spawned, the pool reuses spawned ones.
	/// </summary>
	protected PC.CGameObjectStaticPool _FireParticlePool = null;
	[Header( "Fire Spread" )]
	public float _FireSpreadRange = 1.5f;
	public float _InflammationRate = 0.5f;
	public float _FireParticlesScale = 1.0f;
	public int _MaxFireParticles = 50;

	//-----------------------------------
	[Header( "fire burn" )]
	public bool _FireAffectsMaterial = true;
	public Color _BurntColor = new Color( 0.1f, 0.1f, 0.1f );
	public float _FireSFXRange = 10.0f;

	//-----------------------------------
	public float _FireDurationOverride = -1.0f;

	//-----------------------------------
	[Header( "Fire SFX" )]
	public AudioClip _FireSFX = null;
	public PC.CAudioClipList _FlammableInflameSFX = null;
	public PC.CAudioClipList _FlammableExtinguishSFX = null;
	protected pcAudioSourceController _myFireAudioSource = null;

	protected List<pcFlammable> _Fires = new List<pcFlammable>(); 
	protected AudioListener _AudioListener = null;

	//-----------------------------------
	public void Start()
	{
		// fire SFX
		_myFireAudioSource = pcSoundManager.CreateAudioSourceChild( gameObject, "FireSFX" );
		_myFireAudioSource.Clip = _FireSFX;
		_myFireAudioSource.myAudioSource.loop = true;
		_myFireAudioSource.myAudioSource.spatialBlend = 0.0f;
		// The loop keeps playing at zero volume, and Update only changes its volume.
		_myFireAudioSource.BaseVolume = 0.0f;
		_myFireAudioSource.Play();
		_AudioListener = FindObjectOfType<AudioListener>();
		
		// fire particle pool
		_FireParticlePool = CGameObjectStaticPool.AddPoolToGameObject( gameObject, _FireParticlesPrefab, _MaxFireParticles, false, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned );
	}

	//-----------------------------------
	public void Update()
	{
		// get shortest distance of closest fire and audio listener
		float lShortestDistSq = 9999.0f;
		for ( int i = 0 ; i < _Fires.Count ; ++i )
		{
			pcFlammable lFlammable = _Fires[i];
			if ( lFlammable && lFlammable.isActiveAndEnabled )
			{
				float lDistSq = ( lFlammable.transform.position - _AudioListener.transform.position ).sqrMagnitude;
				if ( lDistSq < lShortestDistSq )
				{
					lShortestDistSq = lDistSq;
				}
			}
		}

		lShortestDistSq = Mathf.Sqrt( lShortestDistSq );
		if ( lShortestDistSq < _FireSFXRange )
		{
			// Example: range 10, nearest fire 4 away gives a volume of 1 − 0.4 = 0.6.
			_myFireAudioSource.BaseVolume = Mathf.Clamp01( 1.0f - ( lShortestDistSq / _FireSFXRange ) );
		}
		else
		{
			if ( _myFireAudioSource.BaseVolume > 0.0f )
			{
				// Out of range, the volume falls by 1 per second instead of cutting off.
				_myFireAudioSource.BaseVolume -= Time.deltaTime;
			}
		}
	}

	//------------------------------------------------------------
	public void RegisterFire( pcFlammable inFlammable )
	{
		// Registering a flammable that is already in the list does nothing, so it never gets a
		// second effect.
		if ( !_Fires.Contains( inFlammable ) )
		{
			_Fires.Add( inFlammable );

			// A flammable switched off while burning still holds its effect, which is lit again
			// instead of a second one.
			pcFireParticleVFX lOldFire = inFlammable.GetComponentInChildren<pcFireParticleVFX>( true );
			if ( lOldFire && lOldFire.transform.parent == inFlammable.transform )
			{
				lOldFire.transform.SetParent( null );
				lOldFire.gameObject.SetActive( true );
				lOldFire.AttachTo( inFlammable );
			}
			else if ( !inFlammable._SpawnUnpooledFireParticle )
			{
				GetFireParticle().AttachTo( inFlammable );
			}
			else
			{
				// Unpooled effects come from the prefab directly, so they don't count toward the
				// pool cap.
				pcFireParticleVFX lNewFire = Instantiate( _FireParticlesPrefab ).GetComponent<pcFireParticleVFX>();
				lNewFire.gameObject.SetActive( true );
				lNewFire.AttachTo( inFlammable );
			}
		}
	}

	//------------------------------------------------------------
	public void UnregisterFire( pcFlammable inFlammable )
	{
		// Only removes the flammable from the distance check; its effect stops itself in
		// pcFireParticleVFX.pcUpdate.
		_Fires.Remove(inFlammable);
	}

	//-----------------------------------
	private pcFireParticleVFX GetFireParticle()
	{
		// Spawned inactive, then activated here before the caller attaches it.
		GameObject lNew = _FireParticlePool.SpawnInactive();
		lNew.SetActive( true );
		return lNew.GetComponent<pcFireParticleVFX>();
	}

	//-----------------------------------
	// Singleton
	protected static pcFireSystem sInstance = null;
	public static pcFireSystem Instance
	{
		get
		{
			if ( sInstance == null )
			{
				sInstance = FindObjectOfType<pcFireSystem>();
			}
			return sInstance;
		}
	}

	// on destroy
	public void OnDestroy()
	{
		// Clears the cached singleton so the next Instance access searches the scene again.
		if ( sInstance == this )
		{
			sInstance = null;
		}

		_Fires.Clear();
		_Fires = null;
	}
}
