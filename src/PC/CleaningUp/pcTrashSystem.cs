/*
 * Tracks how much of a level's trash has been cleaned and announces when it is fully clean. The
 * total to clean is trash spawned at runtime, plus what active trash containers hold, plus
 * optionally a weighted count of remaining grime. Spawn, collect and grime-cleaned events from
 * pcEventSystem drive the count, and each collect or grime event recomputes CleanedAmount. Once
 * the amount reaches 1, IsCleanedFully latches, the trash system's own IFullyCleaned event fires
 * and a sound plays. The grime cap and the early returns tie the finish to grime being cleaned
 * too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using PC.Inventory;

namespace PC.CleaningUp
{
    // Trash System collects the overall trash spent, and checks the overall trash collected to tell the player when they're clean
    public class pcTrashSystem : pcCleaningSystemBase, pcTrash.ISpawned, pcTrash.ICollected, pcGrimeSystem.IFullyCleaned
    {
        /// <summary>
        /// Filled once in Start, so containers created later are never counted in the total.
        /// </summary>
        private List<pcTrashContainer>      _TrashContainers = null;
        private int                         _TrashSpawned = 0;
        private static pcTrashSystem        sInstance;

        
        /// <summary>
        /// When true, every remaining grime adds _GrimesAddTrashCount to the total and caps
        /// progress while grime remains.
        /// </summary>
        public bool                         _CountGrimeAsTrashTotal = true;
        public int                          _GrimesAddTrashCount = 10;
        /// <summary>
        /// CleanedAmount is divided by this, so it only needs to reach this fraction of the total
        /// to count as full; a level definition can replace it in Start.
        /// </summary>
        [Range(0f, 1f)]
        public float                        _FullyCleanedTreshold = 0.99f;

        

        #region IUnityImplementation
        public void Awake()
        {
            // Registered in Awake and undone in OnDestroy, so events only reach this object while
            // it exists.
            pcEventSystem.Register<pcTrash.ISpawned>(this);
            pcEventSystem.Register<pcTrash.ICollected>(this);
            pcEventSystem.Register<pcGrimeSystem.IFullyCleaned>(this);
        }

        private void Start()
        {
            _TrashContainers = new List<pcTrashContainer>(FindObjectsOfType<pcTrashContainer>());

            //Check Level Override
            if(pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._TrashCleanedTresholdOverride)
            {
                _FullyCleanedTreshold = pcLevelSettings.Instance._LevelDefinition._TrashCleanedTreshold;
            }
        }

        #endregion //IUnityImplementation

        #region properties
        /// <summary>
        /// Recomputed on every read. For example, 20 spawned plus containers holding 30 plus 2
        /// grimes at 10 each gives 20 + 30 + 20 = 70.
        /// </summary>
        public int TotalTrashCount
        {
            get
            {
                int containersTrashCount = 0;
                for(int i = 0; i < _TrashContainers.Count; ++i)
                {
                    // Destroyed or disabled containers add nothing, so the total can shrink during
                    // play.
                    if(_TrashContainers[i] == null || !_TrashContainers[i].isActiveAndEnabled)
                    {
                        continue;
                    }

                    containersTrashCount += _TrashContainers[i]._TrashCount;
                }

                if (_CountGrimeAsTrashTotal)
                {
                    //we want to count grime as trash to make the last bit harder to clean up
                    int grimesInScene = (pcGrimeSystem.Instance != null && pcGrimeSystem.Instance.AvailabelThisLevel) ? pcGrimeSystem.Instance.GrimesRemaining : 0;

                    return _TrashSpawned + containersTrashCount + (grimesInScene * _GrimesAddTrashCount); //each grime counts as x trashes for total count
                }
                else
                {
                    return _TrashSpawned + containersTrashCount;
                }
            }
        }
        public int TrashCollectedCount                                          { get; private set; }
        public float CleanedAmount                                              { get; private set; } = 0f;
        public bool IsCleanedFully                                              { get; private set; } = false;
        /// <summary>
        /// True when there is no persistent data instance, otherwise only once the vacuum is
        /// unlocked.
        /// </summary>
        public bool AvailabelThisLevel                                          { get { return pcPersistentData.Instance == null || pcPersistentData.Instance._Tools._VacuumUnlocked; } }
        #endregion

        #region ISpawned
        public void OnTrashSpawned(pcTrash inTrash) { _TrashSpawned++; }

        #endregion //ISpawned

        #region ICollected
        public void OnTrashCollected(pcTrash inTrash)
        {
            // After the latch, further collections are not counted, so the fully-cleaned event is
            // not raised again from here.
            if(IsCleanedFully)
            {
                return;
            }

            TrashCollectedCount++;
            UpdateCleanedAmount();
        }
        #endregion //ICollected

        #region IFullyCleaned
        public void OnGrimeSystemFullyCleaned()
        {
            if (IsCleanedFully)
            {
                return;
            }

            // Recomputes without a new collection, because the grime cap no longer applies and the
            // total has lost the grime weight.
            UpdateCleanedAmount();
        }
        #endregion //IFullyCleaned

        private void UpdateCleanedAmount()
        {
            bool isGrimeSystemInGame = _CountGrimeAsTrashTotal && pcGrimeSystem.Instance != null && pcGrimeSystem.Instance.AvailabelThisLevel && !pcGrimeSystem.Instance.IsCleanedFully;

            // The ratio is clamped before the threshold division, so the result can exceed 1. With
            // a threshold of 0.99, 99 of 100 collected gives 0.99 / 0.99 = 1.0, which counts as
            // fully clean.
            CleanedAmount = Mathf.Clamp01((float) TrashCollectedCount / (float) TotalTrashCount) / _FullyCleanedTreshold;
            // Keeps progress below 1 while the grime system is still active and unfinished, so
            // full cleaning waits for OnGrimeSystemFullyCleaned.
            if (isGrimeSystemInGame && CleanedAmount > 0.9f) //cap at 90% if we have grime in game still (spec)
            {
                CleanedAmount = 0.9f;
            }
            
            if(CleanedAmount >= 1.0)
            {
                IsCleanedFully = true;

                //significant event to mark the first time you clean this trash
                pcEventSystem.Execute<IFullyCleaned>(eventData: null, functor: (i, bd) => { i.OnTrashSystemFullyCleaned(); });

                PlayFullyCleanedSFXIfCan();
            }
        }

        // INSTANCE
        public static pcTrashSystem     Instance                                { get{ if(sInstance == null){ sInstance = FindObjectOfType<pcTrashSystem>(); } return sInstance; } }

        private void        OnDestroy   ()
        {
            pcEventSystem.Unregister<pcTrash.ISpawned>(this);
            pcEventSystem.Unregister<pcTrash.ICollected>(this);
            pcEventSystem.Unregister<pcGrimeSystem.IFullyCleaned>(this);
            if (sInstance == this) {sInstance = null; }
        }

        /// <summary>
        /// Hides every active trash object and forces the finished state without changing
        /// TrashCollectedCount or playing the sound; it ignores the IsCleanedFully guard, so the
        /// event can fire again.
        /// </summary>
        public void InstantClean()
        {
            var trashs = FindObjectsOfType<pcTrash>();
            foreach (var item in trashs)
            {
                item.gameObject.SetActive(false);
            }

            CleanedAmount = 1;
            IsCleanedFully = true;
            pcEventSystem.Execute<IFullyCleaned>(eventData: null, functor: (i, bd) => { i.OnTrashSystemFullyCleaned(); });
        }

        #region IEventHandlers
        public interface IFullyCleaned : IEventSystemHandler       { void OnTrashSystemFullyCleaned(); }
        #endregion
    }
}
