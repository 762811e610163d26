/*
 * Tracks what fraction of the level's moppable objects are cleaned and announces when the level is
 * done. Start collects every pcMoppable once, registers for their ICleaned events and applies any
 * level threshold override. Each OnMoppableCleaned recounts progress, spawns a pooled sparkle
 * above the object and plays a rate-limited sound. When the ratio reaches the threshold,
 * IsCleanedFully latches and IFullyCleaned is broadcast; pcMoppable reacts to it by shrinking away
 * leftovers.
 */
using PC;
using UnityEngine;
using UnityEngine.EventSystems;

public class pcMopSystem : pcCleaningSystemBase, pcMoppable.ICleaned
{
	/// <summary>
	/// Broadcast through pcEventSystem when cleaning completes, from ComputeCleanedAmount or
	/// InstantClean.
	/// </summary>
	public interface IFullyCleaned : IEventSystemHandler
    {
        void OnMopSystemFullyCleaned();
    }

    /// <summary>
    /// Share of active moppables that counts as done; CleanedAmount is divided by it, so 1.0 is
    /// reached at this share rather than at 100%.
    /// </summary>
    [Range(0.0f, 1.0f)]
	public float _FullyCleanedTreshold = 0.99f;
    public bool IsCleanedFully { get; private set; }

    // state
    public float CleanedAmount { get; private set; }

    [Header("Cleaned Juice")]
    public GameObject _CleanedSparkleVFX;
    public float _CleanedSparkleVFXOffset = 0.5f;
    private CGameObjectStaticPool _CleanedSparklePool;
    public CAudioClipList _CleanedSparkleSFX;
    public float _CleandedSparkleSFXInterval = 0.5f;
    private float _LastCleanedSparkleSFXTime;

    private pcMoppable[] _Moppables;

    private static pcMopSystem sInstance = null;

    public bool AvailabelThisLevel
    {
        get
        {
            if (pcDebugSettings_CU.EditorUnlockAllTools) return true;
            if (!pcPersistentData.Instance) return true;
            return pcPersistentData.Instance._Tools._MopUnlocked;
        }
    }

    void Start()
    {
        _CleanedSparklePool = CGameObjectStaticPool.AddPoolToGameObject(gameObject, _CleanedSparkleVFX, 10, true, true, CGameObjectStaticPool.EFullBehvior.ReUseSpawned);
        // The pool clones _CleanedSparkleVFX; if that template sits under this object it is hidden
        // so it never shows as a sparkle itself.
        if(_CleanedSparkleVFX.transform.parent == transform)
            _CleanedSparkleVFX.gameObject.SetActive(false);
        
        // Gathered once, so moppables created later are not counted; destroyed or disabled ones
        // are skipped while counting.
        _Moppables = FindObjectsOfType<pcMoppable>();

        pcEventSystem.Register<pcMoppable.ICleaned>(this);

        //see if there is any level override for cleanedTreshold
        if (pcLevelSettings.Instance 
            && pcLevelSettings.Instance._LevelDefinition
            && pcLevelSettings.Instance._LevelDefinition._MopCleanedTresholdOverride)
        {
            _FullyCleanedTreshold = pcLevelSettings.Instance._LevelDefinition._MopCleanedTreshold;
        }
        
        ComputeCleanedAmount();
    }

    public void OnMoppableCleaned(pcMoppable inMoppable)
    {
        ComputeCleanedAmount();
        
        if (inMoppable._PlayCleanedSparkleVFX && _CleanedSparklePool)
        {
            GameObject sObj = _CleanedSparklePool.SpawnInactive();

            Collider sC = inMoppable.GetComponentInChildren<Collider>();
            if (sC)
            {
                sObj.transform.position = sC.bounds.center;
            }
            else
            {
                sObj.transform.position = inMoppable.transform.position;
            }

            sObj.transform.position = sObj.transform.position + Vector3.up * _CleanedSparkleVFXOffset;
			sObj.SetActive(true);
        }

        // The sparkle sound plays at most once per _CleandedSparkleSFXInterval seconds, however
        // many objects finish together.
        if (inMoppable._PlayCleanedSparkleSFX && Time.time - _LastCleanedSparkleSFXTime > _CleandedSparkleSFXInterval)
        {
            _LastCleanedSparkleSFXTime = Time.time;
            _CleanedSparkleSFX.Play();
        }
    }

    private void ComputeCleanedAmount()
    {
        // Completion is latched, so the sound and the IFullyCleaned event fire once from here.
        if (IsCleanedFully) return;

        // moppable count
        int sC = 0;
        int sCleaned = 0;
        for (int i = 0; i < _Moppables.Length; i++)
        {
            pcMoppable sMoppable = _Moppables[i];
            if (sMoppable == null || sMoppable.isActiveAndEnabled == false) continue;
            
            sC++;
            if(sMoppable.IsCleaned)
                sCleaned += 1;
        }
        // With 8 of 10 active moppables clean and a 0.8 threshold: 0.8 / 0.8 = 1.0, which counts
        // as fully cleaned.
        CleanedAmount = Mathf.Clamp01((float) sCleaned / sC / _FullyCleanedTreshold);

        IsCleanedFully = IsCleanedFully || CleanedAmount >= 1.0f;
        if (IsCleanedFully)
        {
            PlayFullyCleanedSFXIfCan();
            // trigger ending: cleaning done!
            pcEventSystem.Execute<IFullyCleaned>(eventData: null, functor: (i, d) => i.OnMopSystemFullyCleaned());
            
            Debug.Log("pcMopSystem: All Moppables are fully cleaned :)");
        }
    }
    
    /// <summary>
    /// Cleans every moppable in the scene with no per-object events or effects, then sets the
    /// finished state and broadcasts completion without the fully-cleaned sound.
    /// </summary>
    public void InstantClean()
    {
        pcMoppable[] sMoppables = FindObjectsOfType<pcMoppable>();
        foreach (var sMoppable in sMoppables)
        {
            sMoppable.InstantCleanQuietly();
        }
        CleanedAmount = 1;
        IsCleanedFully = true;
        pcEventSystem.Execute<IFullyCleaned>(eventData: null, functor: (i, d) => i.OnMopSystemFullyCleaned());
    }

    /// <summary>
    /// Lazily finds and caches the scene's pcMopSystem; OnDestroy clears the cache so a later scene
    /// finds its own.
    /// </summary>
    public static pcMopSystem Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<pcMopSystem>();
            }
            return sInstance;
        }
    }

    void OnDestroy()
    {
        pcEventSystem.Unregister<pcMoppable.ICleaned>(this);
        if (sInstance == this) {
            sInstance = null;
        }
    }
}
