/*
 * Base component for level logic that is driven by pcLevelMonoBehaviorUpdateManager instead of
 * Unity's own Update. Enabling it registers it with that manager, creating the manager if needed,
 * and disabling it unregisters it. The manager calls OnLevelStart once, then OnLevelUpdate on
 * later frames, then OnLevelEnd, and uses the two flags below to track which phase the object is
 * in.
 */
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
public class pcLevelMonoBehavior : MonoBehaviour
{
    #region ---Members

    protected bool _HasLevelLogicStarted;
    protected bool _HasLevelLogicEnded;

    #endregion

    #region ---Public

    public virtual void OnEnable()
    {
        pcLevelMonoBehaviorUpdateManager.CreateInstanceIfNeeded();
        pcLevelMonoBehaviorUpdateManager.Instance.RegisterBehavior(this);
    }

    public virtual void OnDisable()
    {
        if (pcLevelMonoBehaviorUpdateManager.Instance)
        {
            pcLevelMonoBehaviorUpdateManager.Instance.UnregisterBehavior(this);
        }
    }

    public virtual void OnLevelStart()
    {

    }

    public virtual void OnLevelUpdate()
    {

    }

    public virtual void OnLevelEnd()
    {

    }

    public virtual void MsgObjectPoolReturn(GameObject inPrefab)
    {
        // Clearing both flags means a pooled object that is reused gets OnLevelStart again on the
        // manager's next Update.
        _HasLevelLogicStarted = false;
        _HasLevelLogicEnded = false;
    }

    public bool HasLevelStarted
    {
        get { return _HasLevelLogicStarted; }
        set { _HasLevelLogicStarted = value; }
    }

    public bool HasLevelEnded
    {
        get { return _HasLevelLogicEnded; }
        set { _HasLevelLogicEnded = value; }
    }

    public bool ShouldLevelLogicUpdate()
    {
        return _HasLevelLogicStarted && !_HasLevelLogicEnded && isActiveAndEnabled && pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate();
    }

    #endregion

}
