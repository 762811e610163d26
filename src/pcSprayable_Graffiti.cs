using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

/// <summary>
/// Class containing the functionality required as the Graffiti type - Sprayable. 
/// Changes the fade of the Decal projector and can be shared and used in different ways to give the visual cues
/// required as this is cleaned by the player. 
/// </summary>

public class pcSprayable_Graffiti : pcSprayable
{
    #region FIELDS 

    public DecalProjector _GraffitiDecalProjector;
    private float _DefaultOpacity;
    #endregion

    private void Start()
    {
        // Any projector assigned in the inspector is replaced by the first one among the children.
        _GraffitiDecalProjector = GetComponentInChildren<DecalProjector>();
        _DefaultOpacity = _GraffitiDecalProjector.fadeFactor;
    }

    public override void OnHitByCleaningBlob(pcPlayer_Tool_Sprayer_Blob inBlob)
    {
        if (IsCleaned)
        {
            return;
        }

        _BlobHitCount++;
        eu = _ShakeDuration;
        // Cleaned is raised once at the threshold, and the early return above ignores every hit
        // after it.
        if (_BlobHitCount >= _BlobsNeededToClean)
        {
            IsCleaned = true;
            pcEventSystem.Execute<ICleaned>((i, d) => i.OnSprayableCleaned(this));
        }

        // Opacity falls from the default toward 0.3 as hits accumulate, then drops to 0 when
        // cleaned; with 4 hits needed, 2 hits leave the value halfway between 0.3 and the default.
        float cleanPercent = 1f - Mathf.Clamp01((float)_BlobHitCount / (float)_BlobsNeededToClean);
        float newOpacity = (IsCleaned) ? 0f : Mathf.Lerp(.3f, _DefaultOpacity, cleanPercent);
        _GraffitiDecalProjector.fadeFactor = newOpacity;
    }
}
