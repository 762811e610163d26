/*
 * Forwards trigger enter and exit messages to UnityEvents, set in the inspector, that carry the
 * other Collider. Only objects that pass CheckFilter get through. Tag and layer filtering are
 * separate switches, checked tag first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CTriggerCallbacks : MonoBehaviour {
    
    [HeaderAttribute("Filters")]
    public bool _FilterByTag = false;
    public List<string> _IncludeTags = new List<string>();
    public List<string> _ExcludeTags = new List<string>();
    [HeaderAttribute("----------")]
    public bool _FilterByLayer = false;
    public LayerMask _LayerMask;

    public TriggerEvent _OnTriggerEnter = new TriggerEvent();
    public TriggerEvent _OnTriggerExit = new TriggerEvent();

    public void OnTriggerEnter(Collider inCol)
    {
        if (_OnTriggerEnter != null) {

            if(!CheckFilter(inCol.gameObject))
            {
                return;
            }

            _OnTriggerEnter.Invoke(inCol);
        }
    }

    public void OnTriggerExit(Collider inCol)
    {
        if (_OnTriggerExit != null) {

            if (!CheckFilter(inCol.gameObject))
            {
                return;
            }

            _OnTriggerExit.Invoke(inCol);
        }
    }

    /// <summary>
    /// Same filter rules as the collision version: the include list wins, and a layer in the mask
    /// rejects the object.
    /// </summary>
    protected bool CheckFilter(GameObject inGO)
    {
        if (_FilterByTag)
        {
            // The exclude list is consulted only when the include list is empty.
            if (_IncludeTags.Count > 0)
            {
                foreach (var i in _IncludeTags)
                {
                    if (inGO.CompareTag(i))
                    {
                        // A matching include tag returns at once and skips the layer filter
                        // entirely.
                        return true;
                    }
                }
                return false;
            }
            else if (_ExcludeTags.Count > 0)
            {
                foreach (var i in _ExcludeTags)
                {
                    if (inGO.CompareTag(i))
                    {
                        return false;
                    }
                }
            }
        }

        // Also applies to objects that passed the exclude list, or that arrive with tag filtering
        // off.
        if (_FilterByLayer)
        {
            if ((_LayerMask & (1 << inGO.layer)) != 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Serializable, so the generic UnityEvent shows in the inspector for wiring.
    /// </summary>
    [Serializable]
    public class TriggerEvent : UnityEngine.Events.UnityEvent<Collider>
    { }        
}
