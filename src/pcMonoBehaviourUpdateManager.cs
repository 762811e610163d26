/*
 * Singleton that calls pcUpdate on every registered pcMonoBehaviour from its own Update.
 * CreateInstanceIfNeeded creates it on demand the first time a behaviour is enabled. The list of
 * behaviours changes as they are enabled and disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcMonoBehaviourUpdateManager : MonoBehaviour
#region ---Members
{
    protected static pcMonoBehaviourUpdateManager sInstance;
    public static pcMonoBehaviourUpdateManager Instance
    {
        get { return sInstance; }
    }

    protected List<pcMonoBehaviour> _Behaviors = new List<pcMonoBehaviour>();
    #endregion

    #region ---Public
    // ---------------------------------------
    // ---Public Methods

    public static void CreateInstanceIfNeeded()
    {
        // Awake runs inside AddComponent before sInstance is set, so the duplicate check in Awake
        // passes for this new object.
        if (sInstance == null)
        {
            GameObject obj = new GameObject();
            obj.name = "pcMonoBehaviourUpdateManager";
            sInstance = obj.AddComponent<pcMonoBehaviourUpdateManager>();
        }
    }

    public void RegisterBehavior(pcMonoBehaviour inBehavior)
    {
        // A duplicate registration is logged and ignored, so each behaviour is in the list at most
        // once.
        if (_Behaviors.Contains(inBehavior))
        {
            Debug.LogError("pcMonoBehaviourUpdateManager trying to register duplicate: " + K.Unity.GetHierarchicalName(inBehavior.gameObject));
            return;
        }

        _Behaviors.Add(inBehavior);
    }

    public void UnregisterBehavior(pcMonoBehaviour inBehavior)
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
            Debug.LogError("pcMonoBehaviourUpdateManager creating duplicate ACK ACK!");
            Destroy(gameObject);
            return;
        }

        Debug.Log("pcMonoBehaviourUpdateManager Awakes!");
    }

    protected virtual void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }

        Debug.Log("pcMonoBehaviourUpdateManager destroying with " + _Behaviors.Count + " behaviors.");
    }


    private void Update()
    {
        // Indexes the live list and rereads Count on each pass; destroyed or disabled entries fail
        // the check below and are skipped, not removed.
        for (int x = 0; x < _Behaviors.Count; x++)
        {
            pcMonoBehaviour b = _Behaviors[x];
            if (b && b.isActiveAndEnabled)
            {
                b.pcUpdate();
            }
        }
    }
    #endregion
}
