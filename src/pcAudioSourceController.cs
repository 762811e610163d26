/*
 * Wraps the sibling AudioSource and sets its volume every frame to BaseVolume times the sound
 * manager's SFX or music level, so settings changes apply while a sound plays. Awake takes the
 * inspector volume as both the starting BaseVolume and its ceiling, _MaxVolume. FadeIn and FadeOut
 * ramp BaseVolume between 0 and that ceiling in Update. FadeOutAndDestroy instead lowers the
 * source's real volume and destroys the GameObject at zero, skipping the normal volume update.
 * Fades use unscaled time, so they keep running when Time.timeScale is 0.
 */
using UnityEngine;

public class pcAudioSourceController : MonoBehaviour
{
    public enum EAudioType
    {
        SFX, 
        Music, 
        Ambiance
    }

    protected enum EFadeMode
    {
        None, 
        FadeIn, 
        FadeOut
    }

    public EAudioType _AudioType;

    public float _FadeOutDuration = 1f;

    private AudioSource _myAudioSource;

    protected float _BaseVolume = 1f;

    protected bool _IsFadingOutAndDestryoing;

    protected EFadeMode _FadeMode;

    protected float _MaxVolume = 1f;

    /// <summary>
    /// Dividing by _MaxVolume makes a full fade between _MaxVolume and 0 last _FadeOutDuration
    /// seconds: with duration 1 and max 0.5 the adjusted value is 2, a rate of 0.5 per second, so
    /// 0.5 reaches 0 in 1 s.
    /// </summary>
    private float FadeOutDurationAdjusted => _FadeOutDuration / _MaxVolume;

    public AudioSource myAudioSource => _myAudioSource;

    public bool IsFadingOutAndDestryoing => _IsFadingOutAndDestryoing;

    public bool IsFadingOut => _FadeMode == EFadeMode.FadeOut;

    public float BaseVolume
    {
        get
        {
            return _BaseVolume;
        }
        // Clamped to the range 0 to _MaxVolume; the AudioSource only gets the new value on the
        // next Update.
        set
        {
            _BaseVolume = value;
            if (_BaseVolume > _MaxVolume)
            {
                _BaseVolume = _MaxVolume;
            }
            if (_BaseVolume < 0f)
            {
                _BaseVolume = 0f;
            }
        }
    }

    public AudioClip Clip
    {
        get
        {
            if (!_myAudioSource)
            {
                return null;
            }
            return _myAudioSource.clip;
        }
        set
        {
            if (_myAudioSource)
            {
                _myAudioSource.clip = value;
            }
        }
    }

    public void Play()
    {
        if (_myAudioSource)
        {
            _myAudioSource.Play();
        }
    }

    public void Stop()
    {
        if (_myAudioSource)
        {
            _myAudioSource.Stop();
        }
    }

    public void Pause()
    {
        if (_myAudioSource)
        {
            _myAudioSource.Pause();
        }
    }

    public void UnPause()
    {
        if (_myAudioSource)
        {
            _myAudioSource.UnPause();
        }
    }

    public void Awake()
    {
        _myAudioSource = GetComponent<AudioSource>();
        // The authored inspector volume becomes the ceiling, so neither fades nor the BaseVolume
        // setter can go above it.
        _BaseVolume = _myAudioSource.volume;
        _MaxVolume = _BaseVolume;
        float volumeMul = 1f;
        switch (_AudioType)
        {
            case EAudioType.SFX:
                volumeMul = pcSoundManager.Instance.SfxVolumeFloat;
                break;
            case EAudioType.Music:
                volumeMul = pcSoundManager.Instance.MusicVolumeFloat;
                break;
            // Ambiance has no level of its own and follows the music setting.
            case EAudioType.Ambiance:
                volumeMul = pcSoundManager.Instance.MusicVolumeFloat;
                break;
        }
        _myAudioSource.volume = _BaseVolume * volumeMul;
    }

    private void Start()
    {
    }

    public void Update()
    {
        if (!_myAudioSource)
        {
            return;
        }
        // Only the real source volume falls here, and the return skips the re-application at the
        // end of Update, which would otherwise reset the volume from BaseVolume every frame.
        if (_IsFadingOutAndDestryoing)
        {
            _myAudioSource.volume -= 1f / FadeOutDurationAdjusted * Time.unscaledDeltaTime;
            if (_myAudioSource.volume <= 0f)
            {
                Object.Destroy(gameObject);
            }
            return;
        }
        if (_FadeMode != EFadeMode.None)
        {
            if (_FadeMode == EFadeMode.FadeIn)
            {
                _BaseVolume += 1f / FadeOutDurationAdjusted * Time.unscaledDeltaTime;
                if (_BaseVolume >= _MaxVolume)
                {
                    _BaseVolume = _MaxVolume;
                    _FadeMode = EFadeMode.None;
                }
            }
            else if (_FadeMode == EFadeMode.FadeOut)
            {
                _BaseVolume -= 1f / FadeOutDurationAdjusted * Time.unscaledDeltaTime;
                if (_BaseVolume <= 0f)
                {
                    _BaseVolume = 0f;
                    _FadeMode = EFadeMode.None;
                }
            }
        }
        // Applied every frame, even when no fade runs, so a changed global SFX or music level
        // takes effect at once.
        float volumeMul = 1f;
        switch (_AudioType)
        {
            case EAudioType.SFX:
                volumeMul = pcSoundManager.Instance.SfxVolumeFloat;
                break;
            case EAudioType.Music:
                volumeMul = pcSoundManager.Instance.MusicVolumeFloat;
                break;
            case EAudioType.Ambiance:
                volumeMul = pcSoundManager.Instance.MusicVolumeFloat;
                break;
        }
        _myAudioSource.volume = _BaseVolume * volumeMul;
    }

    public void FadeOutAndDestroy()
    {
        _IsFadingOutAndDestryoing = true;
    }

    public void FadeIn()
    {
        _FadeMode = EFadeMode.FadeIn;
    }

    public void FadeOut()
    {
        _FadeMode = EFadeMode.FadeOut;
    }

    public void FadeInFromZero()
    {
        // Zeroing both BaseVolume and the live volume keeps the old level from being heard before
        // the next Update.
        BaseVolume = 0f;
        _myAudioSource.volume = 0f;
        _FadeMode = EFadeMode.FadeIn;
    }

    public void PlayAndFadeInFromZero()
    {
        BaseVolume = 0f;
        _myAudioSource.volume = 0f;
        // A source that is already playing keeps its position instead of restarting.
        if (!IsPlay)
        {
            Play();
        }
        _FadeMode = EFadeMode.FadeIn;
    }

    public void ResetToStart()
    {
        _myAudioSource.time = 0f;
    }

    public bool IsPlay => _myAudioSource.isPlaying;

    public float TimeNormalized
    {
        get
        {
            if (!_myAudioSource || !_myAudioSource.clip)
            {
                return 0f;
            }
            // Playback position as a fraction of clip length, for example 30 s into a 120 s clip
            // gives 0.25; returns 0 when there is no source or no clip.
            return _myAudioSource.time / _myAudioSource.clip.length;
        }
    }
}
