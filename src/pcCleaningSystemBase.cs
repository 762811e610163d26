/*
 * Plays a fully-cleaned sound half a second after it is requested, unless the _PlayFullyCleanedSFX
 * flag is off when the delay ends.
 */
using PC;
using UnityEngine;

public class pcCleaningSystemBase : MonoBehaviour
{
    [Header("Juice")]
    public bool _PlayFullyCleanedSFX = true;
    public CAudioClipList _FullyCleanedSFX;
    
    public void PlayFullyCleanedSFXIfCan()
    {
        Invoke("PlayFullyCleanedSFXIfCan_Delayed",0.5f);
    }

    private void PlayFullyCleanedSFXIfCan_Delayed()
    {
        if (_PlayFullyCleanedSFX)
        {
            _FullyCleanedSFX.Play();
        }
    }
}
