/*
 * Plays music on an AudioSource it gets or adds, and cross-fades between clips. FadeChangeClip
 * queues a clip and starts a fade out; when Update brings the volume to zero it swaps in the
 * queued clip, restarts it from the beginning and fades in, or stops if nothing is pending. When
 * no fade runs, Update holds the volume at _Volume times the global music level. Fades change
 * volume linearly by 1/_FadeTime per second in unscaled time and advance only while the source is
 * playing.
 */
using K;
using UnityEngine;

public class pcMusicPlayer : MonoBehaviour
{
    protected enum EFadeMode
    {
        None, 
        FadeIn, 
        FadeOut
    }

    public AudioClip _AudioClip;

    public bool _PlayOnAwake = true;

    public float _FadeTime = 1f;

    [SerializeField]
    [Range(0f, 1f)]
    protected float _Volume = 1f;

    [SerializeField]
    protected float _Pitch = 1f;

    [SerializeField]
    protected bool _Loop = true;

    protected AudioClip _NextClip;

    /// <summary>
    /// Lets a queued null clip still count as a pending swap, since a null _NextClip on its own
    /// means stop at the end of the fade.
    /// </summary>
    public bool _NextClipShouldBeNull;

    private AudioSource _AudioSource;

    protected EFadeMode _FadeMode;

    public float Volume
    {
        get
        {
            return _Volume;
        }
        set
        {
            _Volume = value;
            // During a fade the new value only changes the target that Update fades toward.
            if (_AudioSource && _FadeMode == EFadeMode.None)
            {
                _AudioSource.volume = _Volume * pcSoundManager.Instance.MusicVolumeFloat;
            }
        }
    }

    public float Pitch
    {
        get
        {
            return _Pitch;
        }
        set
        {
            _Pitch = value;
            if (_AudioSource)
            {
                _AudioSource.pitch = _Pitch;
            }
        }
    }

    public bool Loop
    {
        get
        {
            return _Loop;
        }
        set
        {
            _Loop = value;
            if (_AudioSource)
            {
                _AudioSource.loop = _Loop;
            }
        }
    }

    private void Awake()
    {
        _AudioSource = K.Unity.GetOrAddComponent<AudioSource>(gameObject);
        _AudioSource.clip = _AudioClip;
        _AudioSource.spatialBlend = 0f;
        _AudioSource.pitch = _Pitch;
        _AudioSource.volume = _Volume * pcSoundManager.Instance.MusicVolumeFloat;
        _AudioSource.loop = _Loop;
        if (_PlayOnAwake)
        {
            PlayAndFadeInFromZero();
        }
        // With the config flag AUDIO.DisableMusic set, the whole GameObject is deactivated, which
        // also stops its Update.
        if (pcConfig.Instance.GetBool("AUDIO.DisableMusic", inDefault: false))
        {
            gameObject.SetActive(value: false);
        }
    }

    public bool IsPlaying => _AudioSource.isPlaying;

    public void Play()
    {
        _AudioSource.Play();
    }

    public void Stop()
    {
        _AudioSource.Stop();
    }

    public void FadeChangeClip(AudioClip inClip)
    {
        // While playing, the swap waits for the fade out to finish in Update; otherwise the clip
        // is set and played at once, at the current volume and with no fade.
        if (IsPlaying)
        {
            _NextClip = inClip;
            _FadeMode = EFadeMode.FadeOut;
            if (inClip == null)
            {
                _NextClipShouldBeNull = true;
            }
        }
        else
        {
            _AudioClip = inClip;
            _AudioSource.clip = inClip;
            Play();
        }
    }

    public void FadeIn()
    {
        _FadeMode = EFadeMode.FadeIn;
    }

    public void FadeOut()
    {
        _FadeMode = EFadeMode.FadeOut;
        // Clearing the queued clip makes the fade end by stopping, as long as
        // _NextClipShouldBeNull is false.
        _NextClip = null;
    }

    public void FadeOutAndStop()
    {
        _FadeMode = EFadeMode.FadeOut;
        _NextClip = null;
        // At the end of this fade the swap branch runs with a null clip: the source's clip becomes
        // null and PlayAndFadeInFromZero is called.
        _NextClipShouldBeNull = true;
    }

    public void FadeInFromZero()
    {
        _AudioSource.volume = 0f;
        _FadeMode = EFadeMode.FadeIn;
    }

    public void PlayAndFadeInFromZero()
    {
        _AudioSource.volume = 0f;
        if (!IsPlaying)
        {
            Play();
        }
        _FadeMode = EFadeMode.FadeIn;
    }

    public void ResetToStart()
    {
        _AudioSource.time = 0f;
    }

    private void Update()
    {
        // Recomputed each frame, so changes to Volume or to the global music level are followed
        // even during a fade.
        float targetVolume = _Volume * pcSoundManager.Instance.MusicVolumeFloat;
        // A fade requested while the source is stopped does not progress until it plays.
        if (!IsPlaying)
        {
            return;
        }
        if (_FadeMode == EFadeMode.FadeIn)
        {
            // With _FadeTime 2 the step is 0.5 per second, so fading from 0 to a target of 0.8
            // takes 1.6 s.
            _AudioSource.volume += (1f / _FadeTime) * Time.unscaledDeltaTime;
            if (_AudioSource.volume >= targetVolume)
            {
                _AudioSource.volume = targetVolume;
                _FadeMode = EFadeMode.None;
            }
        }
        else if (_FadeMode == EFadeMode.FadeOut)
        {
            _AudioSource.volume -= (1f / _FadeTime) * Time.unscaledDeltaTime;
            if (_AudioSource.volume <= 0f)
            {
                _AudioSource.volume = 0f;
                _FadeMode = EFadeMode.None;
                if (_NextClip || _NextClipShouldBeNull)
                {
                    _NextClipShouldBeNull = false;
                    _AudioClip = _NextClip;
                    _NextClip = null;
                    _AudioSource.clip = _AudioClip;
                    // Rewinds so the new clip starts from its beginning.
                    ResetToStart();
                    PlayAndFadeInFromZero();
                }
                else
                {
                    _AudioSource.Stop();
                }
            }
        }
        else
        {
            _AudioSource.volume = targetVolume;
        }
    }
}
