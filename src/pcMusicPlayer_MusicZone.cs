/*
 * Trigger volume that reports objects tagged Player entering and leaving it to the scene's
 * pcMusicPlayer_MusicZoneManager, which switches the music to this zone's _MusicClip.
 */
using UnityEngine;

public class pcMusicPlayer_MusicZone : MonoBehaviour
{
    public AudioClip _MusicClip;

    private pcMusicPlayer_MusicZoneManager _Manager;

    private void Start()
    {
        // Looked up once at Start; FindObjectOfType without arguments returns the first active
        // manager only.
        _Manager = Object.FindObjectOfType<pcMusicPlayer_MusicZoneManager>();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _Manager.OnEnteredMusicZone(this);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _Manager.OnExiteddMusicZone(this);
        }
    }
}
