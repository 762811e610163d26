using UnityEngine;

public class pcWettableSystem : MonoBehaviour, ISomethingGotSoaked
{
	[Header( "Soaked Sound Effect" )]
	public bool _PlaySoakedSFX = true;
	public AudioClip _SoakedSFX;
	public float _SoakedSFX_Volume = 1.0f;
	public float _SoakedSFXTimeout = 0.25f;
	public bool _SoakedSFXIsPriority = true;
	private float _NextSoakedSFXTime = 0.0f;

	[Header( "Soaked Visual Effect" )]
	public bool _PlaySoakedVFX = true;
	/// <summary>we pre-instantiate these as inactive so that we don't have to spawn &amp; despawn stuff on the fly. User will specify how many VFXs to specifically spawn</summary>
	public int _MaxSoakedVFX = 5;
	public GameObject _SoakedVFXPrefab;
	private ParticleSystem[] _SoakedVFXEffects;

	/// <summary>event called when something get wet</summary>
	/// <param name="inWettable">the object that was soaked</param>
	public void OnSomethingGotSoaked( pcWettable inWettable )
	{
		Vector3 _SoakedCenter = inWettable._CustomSoakedVFXCenter ? inWettable._CustomSoakedVFXCenter.position : inWettable.transform.position;

		// PLAY THE WET SOUND
		if ( _PlaySoakedSFX && Time.time > _NextSoakedSFXTime )
		{
			// next available soaked sound
			_NextSoakedSFXTime = Time.time + _SoakedSFXTimeout;

			if ( _SoakedSFXIsPriority)
			{
				pcSoundManager.PlaySfx3D_Priority( _SoakedSFX, _SoakedCenter, _SoakedSFX_Volume, 1f );
			}
			else
				pcSoundManager.PlaySfx3D( _SoakedSFX, _SoakedCenter, _SoakedSFX_Volume, 1f );

		}

		// SHOW THE WET VISUAL
		if ( _PlaySoakedVFX )
		{
			// Only an idle effect is reused; when all are playing the event shows no visual.
			for ( int i = 0; i < _SoakedVFXEffects.Length; i++ )
			{
				ParticleSystem p = _SoakedVFXEffects[i];

				// next available soaked visual
				if ( !p.isPlaying )
				{
					p.transform.position = _SoakedCenter;
					p.Play();
					break;
				}
			}
		}

	}

	//------------------------------------------------------------
	// Singleton
	protected static pcWettableSystem sInstance = null;
	public static pcWettableSystem Instance
	{
		get
		{
			if ( sInstance == null )
			{
				sInstance = FindObjectOfType<pcWettableSystem>();
			}
			return sInstance;
		}
	}
	//------------------------------------------------------------


	public void Start()
	{
		pcEventSystem.Register<ISomethingGotSoaked>( this );
		_PlaySoakedSFX = pcConfig.Instance.GetBool( "GAME.PlaySoakedSFX", _PlaySoakedSFX );
		_PlaySoakedVFX = pcConfig.Instance.GetBool( "GAME.PlaySoakedVFX", _PlaySoakedVFX );
		// The config value sets the pool size; 0 disables the visual without error.
		_MaxSoakedVFX = pcConfig.Instance.GetInt( "GAME.MaxSoakedVFX", _MaxSoakedVFX );
		_SoakedVFXEffects = new ParticleSystem[_MaxSoakedVFX];

		for ( int i = 0; i < _SoakedVFXEffects.Length; i++ )
		{
			// Effects are created once as children and moved on demand, never spawned per event.
			ParticleSystem lParticleSys = Instantiate( _SoakedVFXPrefab, this.transform ).GetComponent<ParticleSystem>();
			_SoakedVFXEffects[i] = lParticleSys;
		}
	}

	public void OnDestroy()
	{
		pcEventSystem.Unregister<ISomethingGotSoaked>( this );

		if ( sInstance == this )
		{
			sInstance = null;
		}
	}
}
