/*
 * Scene component holding shared references to sound lists and effect prefabs for quests, races,
 * water and shatterable objects, reached through a static Instance.
 */
using PC;
using UnityEngine;

public class pcPrefabLibrary : MonoBehaviour
{
    #region Singleton
    protected static pcPrefabLibrary sInstance = null;

    public void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
    /// <summary>
    /// Searches the scene on first use, or after the cached instance is destroyed; OnDestroy clears
    /// the cache only when it points at this object.
    /// </summary>
    public static pcPrefabLibrary Instance
    {
        get
        {
            if (sInstance == null)
                sInstance = FindObjectOfType<pcPrefabLibrary>();
            return sInstance;
        }
    }
    #endregion
    

    [HeaderAttribute("Quests")]
    public CAudioClipList _QuestStartedSFX;
    public CAudioClipList _QuestSuccessSFX;
    public CAudioClipList _QuestFailSFX;
    public CAudioClipList _QuestTaskSuccessSFX;
    public CAudioClipList _QuestTaskFailSFX;

    [HeaderAttribute("Races")]
    public GameObject _RaceTimerCanvas;
    public CAudioClipList _RaceRingHitSFX;
    public CAudioClipList _RaceCompletedSFX;
    public CAudioClipList _RaceFailedSFX;
    public CAudioClipList _RaceAbandonedSFX;

    [HeaderAttribute("Water")]
    public GameObject _WaterSplashVFX;
    public GameObject _WaterSplashSmallVFX;
    public AudioClip[] _WaterSplashSFX;

    [HeaderAttribute("Misc")]
    public GameObject _ShatterableDefaultVFX;
}
