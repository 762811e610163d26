/*
 * Picks the music based on the zone the player is in. Start finds the pcMusicPlayer, inactive ones
 * included, and keeps its initial clip as the default. Entering a different zone cross-fades to
 * that zone's clip. Leaving the active zone keeps its music, restores the default or fades to
 * silence, according to _ExitZoneBehavior.
 */
using System;
using UnityEngine;

public class pcMusicPlayer_MusicZoneManager : MonoBehaviour
{
    [Serializable]
    public enum EExitZoneBehavior
    {
        KeepLastEnteredZone, 
        RestoreDefaultMusic, 
        Silence
    }

    private pcMusicPlayer _MusicPlayer;

    private AudioClip _DefaultMusic;

    private pcMusicPlayer_MusicZone _ActiveZone;

    [Header("Debug")]
    public bool _DebugLog;

    public EExitZoneBehavior _ExitZoneBehavior = EExitZoneBehavior.RestoreDefaultMusic;

    private void Start()
    {
        _MusicPlayer = UnityEngine.Object.FindObjectOfType<pcMusicPlayer>(true);
        _DefaultMusic = _MusicPlayer._AudioClip;
    }

    public void OnEnteredMusicZone(pcMusicPlayer_MusicZone inZone)
    {
        // Re-entering the zone that is already active is ignored, so its music does not restart.
        if (_ActiveZone != inZone)
        {
            _ActiveZone = inZone;
            _MusicPlayer.FadeChangeClip(inZone._MusicClip);
            if (_DebugLog)
            {
                Debug.Log("MusicZone: Entered " + (inZone ? inZone.name : "NULL") + ", Fade-Changing clip: " + ((inZone && inZone._MusicClip) ? inZone._MusicClip.name : "NULL"));
            }
        }
    }

    public void OnExiteddMusicZone(pcMusicPlayer_MusicZone inZone)
    {
        if (_DebugLog)
        {
            Debug.Log("MusicZone: Exiting " + (inZone ? inZone.name : "NULL") + ", Behavior: " + _ExitZoneBehavior);
        }
        // Leaving a zone that is not active, such as an older zone left after entering an
        // overlapping one, changes nothing; with KeepLastEnteredZone _ActiveZone is also kept, so
        // entering that zone again later does nothing.
        if (_ExitZoneBehavior == EExitZoneBehavior.KeepLastEnteredZone || _ActiveZone != inZone)
        {
            return;
        }
        _ActiveZone = null;
        if (_ExitZoneBehavior == EExitZoneBehavior.RestoreDefaultMusic)
        {
            _MusicPlayer.FadeChangeClip(_DefaultMusic);
            if (_DebugLog)
            {
                Debug.Log("MusicZone: FadeChange clip to Default " + (_DefaultMusic ? _DefaultMusic.name : "NULL"));
            }
        }
        else if (_ExitZoneBehavior == EExitZoneBehavior.Silence)
        {
            // FadeOut clears any queued clip, so this fade normally ends with the player stopped.
            _MusicPlayer.FadeOut();
            if (_DebugLog)
            {
                Debug.Log("MusicZone: Fading out to silence");
            }
        }
    }
}
