/*
 * Singleton that drives every registered pcLevelMonoBehavior from one Update. On each frame where
 * no cutscene, pause menu or photo mode is active and the level has not ended, behaviours that
 * have not started get OnLevelStart and started ones get OnLevelUpdate. It registers with
 * pcEventSystem as an ILevelEndingEvent receiver. OnLevelEnding then stops all updates and sends
 * OnLevelEnd to behaviours that have started and are enabled. Behaviours add and remove themselves
 * in OnEnable and OnDisable, so the list follows their enabled state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class pcLevelMonoBehaviorUpdateManager : MonoBehaviour, ILevelEndingEvent
    #region ---Members

{
    protected static pcLevelMonoBehaviorUpdateManager sInstance;
    public static pcLevelMonoBehaviorUpdateManager Instance
    {
        get { return sInstance; }
    }

    protected List<pcLevelMonoBehavior> _Behaviors = new List<pcLevelMonoBehavior>();

    /// <summary>
    /// Set by OnLevelEnding and never cleared here, so once the level ends, Update and
    /// CanLevelLogicUpdate stay shut off for the life of this manager.
    /// </summary>
    private bool _HasLevelEnded = false;

    #endregion

    #region ---Public

    // ---------------------------------------
    // ---Public Methods

    public static void CreateInstanceIfNeeded()
    {
        // Awake runs inside AddComponent before sInstance is assigned, so the duplicate check in
        // Awake sees no instance for the object being built here.
        if (sInstance == null)
        {
            GameObject obj = new GameObject();
            obj.name = "pcLevelMonoBehaviorUpdateManager";
            sInstance = obj.AddComponent<pcLevelMonoBehaviorUpdateManager>();
        }
    }

    /// <summary>
    /// Static, so behaviours can ask even without a manager; with no instance, only the cutscene,
    /// pause menu and photo mode checks apply.
    /// </summary>
    public static bool CanLevelLogicUpdate()
    {
        // early out
        if (sInstance != null && sInstance._HasLevelEnded)
        {
            return false;
        }

        return !pcCutscene.IsCutscenePlaying && !pcLevelPauseMenu.IsShowing && !pcPhotoMode.IsPhotomodeActive;
    }

    public void RegisterBehavior(pcLevelMonoBehavior inBehavior)
    {
        // A duplicate is logged and ignored, so a behaviour is never in the list more than once
        // and never updated twice in one frame.
        if (_Behaviors.Contains(inBehavior))
        {
            Debug.LogError("pcLevelMonoBehaviorUpdateManager trying to register duplicate: " + K.Unity.GetHierarchicalName(inBehavior.gameObject));
            return;
        }

        _Behaviors.Add(inBehavior);
    }

    public void UnregisterBehavior(pcLevelMonoBehavior inBehavior)
    {
        _Behaviors.Remove(inBehavior);
    }

    #endregion

    #region ---Private, Protected

    // ---------------------------------------
    // ---Private, Protected Methods


    protected virtual void Awake()
    {
        // early out
        if (sInstance != null)
        {
            Debug.LogError("pcLevelMonoBehaviorUpdateManager creating duplicate ACK ACK!");
            Destroy(gameObject);
            return;
        }

        Debug.Log("pcLevelMonoBehaviorUpdateManager Awakes!");

        pcEventSystem.Register<ILevelEndingEvent>( this );
    }

    protected virtual void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }

        pcEventSystem.Unregister<ILevelEndingEvent>( this );

        Debug.Log("pcLevelMonoBehaviorUpdateManager destroying with " + _Behaviors.Count + " behaviors.");
    }


    private void Update()
    {
        if( _HasLevelEnded || !CanLevelLogicUpdate() )
        {
            return;
        }

        for( int x = 0; x < _Behaviors.Count; x++ )
        {
            pcLevelMonoBehavior b = _Behaviors[ x ];
            if (b && b.isActiveAndEnabled)
            {
                // On the first frame a behaviour is seen enabled, it gets only OnLevelStart;
                // OnLevelUpdate starts on the following frame.
                if( !b.HasLevelStarted )
                {
                    b.HasLevelStarted = true;
                    b.OnLevelStart();
                }
                else
                {
                    b.OnLevelUpdate();
                }
            }
        }
    }

    public void OnLevelEnding()
    {
        _HasLevelEnded = true;

        // Iterates over a copy because OnLevelEnd may disable objects, and their OnDisable removes
        // them from _Behaviors during the loop.
        List<pcLevelMonoBehavior> behaviors = new List<pcLevelMonoBehavior>( _Behaviors );
        for( int x = 0; x < behaviors.Count; x++ )
        {
            pcLevelMonoBehavior b = behaviors[ x ];
            if( b && b.HasLevelStarted && b.isActiveAndEnabled )
            {
                b.HasLevelEnded = true;
                b.OnLevelEnd();
            }
        }
    }

    #endregion
}
