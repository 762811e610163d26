/*
 * Base for components whose per-frame work runs in pcUpdate, which pcMonoBehaviourUpdateManager
 * calls instead of Unity; enabling registers the component, creating that manager if needed, and
 * disabling unregisters it.
 */
using UnityEngine;

public abstract class pcMonoBehaviour : MonoBehaviour
{
    #region ---Members

   #endregion

    #region ---Public

    public abstract void pcUpdate();

    public virtual void OnEnable()
    {
        pcMonoBehaviourUpdateManager.CreateInstanceIfNeeded();
        pcMonoBehaviourUpdateManager.Instance.RegisterBehavior(this);
    }

    public virtual void OnDisable()
    {
        if( pcMonoBehaviourUpdateManager.Instance )
        {
            pcMonoBehaviourUpdateManager.Instance.UnregisterBehavior(this);
        }
    }


    #endregion

}
