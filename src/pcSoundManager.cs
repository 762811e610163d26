/*
 * Holds the global sound settings and a fixed pool of AudioSource channels for one-shot effects.
 * Volumes are kept as whole steps from 0 to 10 and become fractions when divided by 10. Global
 * volume is pushed into AudioListener.volume, while effect volume scales each one-shot. The static
 * play methods reach the instance through sInstance, take channels in round-robin order, and cap
 * non-priority effects per frame with a counter that LateUpdate resets. Settings load from
 * pcConfig in Start and are saved back on request.
 */
using UnityEngine;

/// <summary>
/// Central sound management script for the game
/// - plays all sound-fx
/// - manages global volume control
/// Singleton
/// A static script, it handles playing sounds from objects that do not have a pcAudioSource.
/// Ie. an object playing a sound when clicked can request the playing of a sound clip.
/// ( for music & ambient sounds etc, should use pcAudioSource instead so they can fade in and out easily.
/// </summary>
[DefaultExecutionOrder(-900)]
public class pcSoundManager : MonoBehaviour
{
  /// <summary>
  /// LoadFromConfig uses these Default values when the config has no stored value for that channel.
  /// </summary>
  [Range(0f, 10f)]
  public int _DefaultGlobalVolume = 5;
  [Range(0f, 10f)]
  public int _DefaultMusicVolume = 5;
  [Range(0f, 10f)]
  public int _DefaultAmbianceVolume = 5;
  [Range(0f, 10f)]
  public int _DefaultSfxVolume = 5;

  [Header("Individual Channels Volume")]
  protected int _GlobalVolume = 10;     // Global Sound Level
  protected int _MusicVolume = 10;      // Music not implemented yet, that's using AudioSource Objects.
  protected int _AmbianceVolume = 10;   // Ambiance sounds.
  protected int _SfxVolume = 10;        // Individual Sfx sounds

  /// <summary>
  /// Filled in Awake. Each play takes the channel at _NextChannelIndex, so with 16 channels the
  /// 17th sound restarts channel 0 and cuts off whatever it was playing.
  /// </summary>
  protected AudioSource[] _AudioChannels;     // Where some sfx are played
  protected int _NextChannelIndex = 0;        // Next channel to be played

  public int _AudioChannelCount = 16;         // Number of audio channels in this object
  public int _MaxSFXPerFrame = 1;             // = to PrioritySFX playing

  public float _SfxDefaultDistanceMax = 50f;
  /// <summary>
  /// The maximum hearing distance for 3D effects in the current level: the level's custom value
  /// when it is above zero, otherwise _SfxDefaultDistanceMax.
  /// </summary>
  public float SfxCurrentDistanceMax { get; private set; } = 50f;


  protected int _SfxPlaysThisFrame = 0;           // How many SFX plays in this frame

  [Header("Toggle music On/Off with a Key (for video recording)")]
  public bool _AllowMusicKeyCodeToggle = true;
  public KeyCode _MusicToggleKey  = KeyCode.F10;
  /// <summary>
  /// Flipped by the toggle key. While it is false the music and ambiance getters return 0, but the
  /// stored volumes stay, so switching back restores them.
  /// </summary>
  bool _IsMusicToggleKeyOn = true;

  public bool _DebugLog = false;

  //////////
  #region PROPERTIES

  public int GlobalVolumeInt { get { return _GlobalVolume; } }

  public float GlobalVolumeFloat { get { return _GlobalVolume / 10f; } }

  public float MusicVolumeFloat { get { return _IsMusicToggleKeyOn ? _MusicVolume / 10f : 0; } }
  public int MusicVolumeInt { get { return _IsMusicToggleKeyOn? _MusicVolume : 0; } }

  public float AmbianceVolumeFloat { get { return _IsMusicToggleKeyOn ? _AmbianceVolume / 10f : 0; } }
  public int AmbianceVolumeInt { get { return _IsMusicToggleKeyOn ? _AmbianceVolume : 0; } }

  public float SfxVolumeFloat { get { return _SfxVolume / 10f; } }
  public int SfxVolumeInt { get { return _SfxVolume; } }

  // singleton
  protected static pcSoundManager sInstance = null;
  /// <summary>
  /// Creates a new GameObject with a manager when none exists. The static play methods read
  /// sInstance directly instead, so they stay silent rather than creating one.
  /// </summary>
  public static pcSoundManager Instance
  {
    get
    {
      if ( sInstance == null )
        sInstance = new GameObject("pcSoundManager").AddComponent<pcSoundManager>();

      return sInstance;
    }
  }

  #endregion

  #region SET VOLUMES

  public void GlobalVolumeIncrement( int inAmount )
  {
    // For example, a volume of 9 incremented by 3 clamps to 10, and AudioListener.volume becomes
    // 1.
    _GlobalVolume = Mathf.Clamp( _GlobalVolume + inAmount, 0, 10 );
    AudioListener.volume = GlobalVolumeFloat;
  }


  public void GlobalVolumeSet(int inAmount ) 
  {
    _GlobalVolume = Mathf.Clamp(inAmount, 0, 10);
    AudioListener.volume = GlobalVolumeFloat;
  }

  public void GlobalVolumeSetFloat(float inAmount)
  {
    // Maps a 0-1 fraction to the nearest step: 0.37 becomes 3.7, rounds to 4, and the listener
    // volume becomes 0.4.
    _GlobalVolume = Mathf.RoundToInt( Mathf.Clamp( inAmount, 0f, 1f ) * 10f );
    AudioListener.volume = GlobalVolumeFloat;
  }

  public void MusicVolumeIncrement( int inAmount )
  {
    _MusicVolume = Mathf.Clamp(_MusicVolume + inAmount, 0, 10); 
  }

  public void MusicVolumeSetTo(int inAmount)
  {
    _MusicVolume = inAmount;
  }

  public void SfxAndAmbianceVolumeIncrement( int inAmount )
  {
    _SfxVolume = Mathf.Clamp( _SfxVolume + inAmount, 0, 10 );
    // In both combined setters, ambiance copies the effect volume rather than being set on its
    // own.
    _AmbianceVolume = _SfxVolume;
  }

  public void SfxAndAmbianceVolumeSetTo( int inAmount )
  {
    _SfxVolume = inAmount;
    _AmbianceVolume = _SfxVolume;
  }



  public void SaveToConfig()
  {
    Debug.Log("pcSoundManager::SaveToConfig()");

    if ( pcConfig.Instance )
    {
      // Only the four volume steps are stored; the distance and toggle settings read in
      // LoadFromConfig are not written here.
      pcConfig.Instance.SetInt("AUDIO.GlobalVolume", _GlobalVolume );
      pcConfig.Instance.SetInt("AUDIO.MusicVolume", _MusicVolume);
      pcConfig.Instance.SetInt("AUDIO.AmbianceVolume", _AmbianceVolume);
      pcConfig.Instance.SetInt("AUDIO.SfxVolume", _SfxVolume);
    }
  }

  public void LoadFromConfig()
  {
    Debug.Log("pcSoundManager::LoadFromConfig()");

    if ( pcConfig.Instance )
    {

      // Global volume is the only setting checked with HasKey, falling back to the inspector
      // default when it is missing; the others pass their default straight into GetInt.
      _GlobalVolume = pcConfig.Instance.HasKey("AUDIO.GlobalVolume") ?
        pcConfig.Instance.GetInt("AUDIO.GlobalVolume", _GlobalVolume) : _DefaultGlobalVolume;

      // Applied at once, because otherwise the listener volume is only set when a global setter is
      // called.
      AudioListener.volume = GlobalVolumeFloat;

      _MusicVolume = pcConfig.Instance.GetInt("AUDIO.MusicVolume", _DefaultMusicVolume );
      _AmbianceVolume = pcConfig.Instance.GetInt("AUDIO.AmbianceVolume", _DefaultAmbianceVolume );
      _SfxVolume = pcConfig.Instance.GetInt("AUDIO.SfxVolume", _DefaultSfxVolume);

      _SfxDefaultDistanceMin = pcConfig.Instance.GetFloat( "AUDIO.SfxDefaultDistanceMin", _SfxDefaultDistanceMin);
      _SfxDefaultDistanceMax = pcConfig.Instance.GetFloat( "AUDIO.SfxDefaultDistanceMax", _SfxDefaultDistanceMax);

      _AllowMusicKeyCodeToggle = pcConfig.Instance.GetBool( "AUDIO.AllowMusicKeyToggle", true );
    }
  }

  #endregion

  [Header("Global Settings")]
  public float _SfxDefaultDistanceMin;
  #region INIT AND UPDATE


  void Awake()            // awake to make sure all audiosources have time to register
  {
    // destroy duplicated objects
    if ( sInstance != null && sInstance != this )
    {
      Debug.LogError("Duplicate pcSoundManager created: " + K.Unity.GetHierarchicalName( gameObject ) + ", destroying self");
      Destroy( this.gameObject );
    }
    else
    {
      // The first manager to wake claims the singleton. Execution order -900 places its Awake
      // ahead of scripts at the default order.
      sInstance = this;
      Debug.Log("pcSoundManager created " + K.Unity.GetHierarchicalName(gameObject) + ", destroying self");
    }

    // get channels
    if ( _AudioChannelCount > 0 )
    {
      SfxCurrentDistanceMax = _SfxDefaultDistanceMax;

      // create holder for the channels
      GameObject channelContainerGo = new GameObject( "AudioChannels" );
      channelContainerGo.transform.SetParent(this.transform);

      _AudioChannels = new AudioSource[_AudioChannelCount];

      for (int i = 0; i < _AudioChannelCount; ++i )
      {
        GameObject go = new GameObject();
        go.transform.SetParent(channelContainerGo.transform);
        go.name = "AudioChannel_" + i;

        AudioSource source = go.AddComponent<AudioSource>();
        // Channels start as 2D. Each play call resets the spatial blend, pitch and clip, because a
        // channel may last have played the other kind of sound.
        source.spatialBlend = 0;                                  // 2d sounds by default
        source.rolloffMode = AudioRolloffMode.Linear;
        source.playOnAwake = false;
        source.loop = false;

        _AudioChannels[i] = source;
      }
    }
    else // display error
    {
      Debug.LogError("pcSoundManager has NO audio channels, wtf man!");
    }
  }

  void Start()
  {
    // load sound settings from config file
    LoadFromConfig();
    // Runs the level lookup for the scene already open at startup. It comes after LoadFromConfig,
    // so the fallback uses the config's default distance.
    OnLevelWasLoaded(0);
  }

  void OnLevelWasLoaded(int level)
  {
    pcLevelSettings levelSettings = FindAnyObjectByType<pcLevelSettings>();

    if (levelSettings && levelSettings._CustomMaxSFXDistance > 0 )
    {
      SfxCurrentDistanceMax = levelSettings._CustomMaxSFXDistance;
    }
    else
    {
      SfxCurrentDistanceMax = _SfxDefaultDistanceMax;
    }
  }

  void LateUpdate()
  {
    // reset the number of SFX played this frame
    _SfxPlaysThisFrame = 0;

    // check music toggle key
    if ( _AllowMusicKeyCodeToggle && Input.GetKeyUp(_MusicToggleKey) )
    {
      // Checked with GetKeyUp, so each press toggles once, on release.
      _IsMusicToggleKeyOn = !_IsMusicToggleKeyOn;
    }
  }
  #endregion

  #region PLAY FUNCTIONS

  public static void PlaySfx3D( AudioClip inClip, Vector3 inPosition, float inVolume = 1, float inPitch = 1 )
  {
    if ( inClip == null || sInstance == null )
      return;

    // One counter covers both 2D and 3D plays. With the default cap of 1, a second non-priority
    // effect in the same frame is dropped until LateUpdate resets the count.
    if ( sInstance._SfxPlaysThisFrame >= sInstance._MaxSFXPerFrame )
    {
      if ( sInstance._DebugLog )
        Debug.Log("SoundMaster: Skipping Playing SFX 3D, too many clips in frame [" + inClip.name + "]");

      return;
    } 
    // Counted here because PlaySfx3D_Priority does not count, so a direct 3D priority call uses
    // none of the frame's budget.
    sInstance._SfxPlaysThisFrame ++;

    PlaySfx3D_Priority( inClip, inPosition, inVolume, inPitch );
  }

  public static void PlaySfx3D_Priority(AudioClip inClip, Vector3 inPosition, float inVolume = 1, float inPitch = 1)
  {
    if (inClip == null || sInstance == null)
      return;

    if ( sInstance._DebugLog )
      Debug.Log("SoundMaster: Playing SFX 3d [" + inClip.name + "] at " + inPosition);

    AudioSource source = sInstance._AudioChannels[ sInstance._NextChannelIndex ];
    sInstance._NextChannelIndex++;
    if ( sInstance._NextChannelIndex >= sInstance._AudioChannelCount )
      sInstance._NextChannelIndex = 0;

    source.gameObject.transform.position = inPosition;
    // Final volume is the caller's volume times the effect step fraction, so 0.8 at step 5 gives
    // 0.4. Global volume is applied separately through AudioListener.
    source.volume = inVolume * sInstance.SfxVolumeFloat;
    source.pitch = inPitch;
    source.spatialBlend = 1;
    source.minDistance = sInstance._SfxDefaultDistanceMin;
    source.maxDistance = sInstance.SfxCurrentDistanceMax;

    source.rolloffMode = AudioRolloffMode.Linear;
    source.clip = inClip;
    source.Play();
  }

  public static void PlaySFX( AudioClip inClip, float inVolume = 1, float inPitch = 1 )
  {
    if ( inClip == null || sInstance == null )
      return;

    if ( sInstance._SfxPlaysThisFrame >= sInstance._MaxSFXPerFrame )
    {
      if ( sInstance._DebugLog )
        Debug.Log("SoundMaster: Skipping Playing SFX, too many clips in frame [" + inClip.name + "]");

      return;
    }

    // Unlike PlaySfx3D, the count is raised inside PlaySFX_Priority, so direct 2D priority calls
    // do use up the frame's budget.
    PlaySFX_Priority( inClip, inVolume, inPitch );
  }


  public static void PlaySFX_Priority(AudioClip inClip, float inVolume = 1, float inPitch = 1)
  {
    if ( sInstance._DebugLog )
      Debug.Log("SoundMaster: Playing SFX  [" + inClip.name + "] ");

    sInstance._SfxPlaysThisFrame ++;
    AudioSource source = sInstance._AudioChannels[sInstance._NextChannelIndex];
    sInstance._NextChannelIndex++;
    if ( sInstance._NextChannelIndex >= sInstance._AudioChannelCount ) {
      sInstance._NextChannelIndex = 0;
    }
    source.volume = inVolume * sInstance.SfxVolumeFloat;
    // Reset to 2D because an earlier 3D play may have left this channel at full spatial blend;
    // position is left as is, since a 2D sound ignores it.
    source.spatialBlend = 0f;
    source.pitch = inPitch;
    source.rolloffMode = AudioRolloffMode.Linear;
    source.clip = inClip;
    source.Play();

  }

  /// <summary>
  /// Unlike the static play methods, this goes through Instance and so creates a manager if none
  /// exists. The child sits at its parent's origin with the current level distances, and the method
  /// returns the pcAudioSourceController it adds last.
  /// </summary>
  public static pcAudioSourceController CreateAudioSourceChild( GameObject inGo, string inName = "SFX" )
  {
    GameObject sfxAudioObject = new GameObject( inName );
    sfxAudioObject.transform.SetParent(inGo.transform);
    sfxAudioObject.transform.localPosition = Vector3.zero;
    sfxAudioObject.transform.localRotation = Quaternion.identity;

    AudioSource audioSource = sfxAudioObject.AddComponent<AudioSource>();
    audioSource.playOnAwake = false;
    audioSource.volume = 1;
    audioSource.pitch = 1f;
    audioSource.spatialBlend = 1f;
    audioSource.rolloffMode = AudioRolloffMode.Linear;
    audioSource.minDistance = Instance._SfxDefaultDistanceMin;
    audioSource.maxDistance = Instance.SfxCurrentDistanceMax;

    return sfxAudioObject.AddComponent<pcAudioSourceController>();
  }



  #endregion



};
