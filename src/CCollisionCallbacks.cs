/*
 * Forwards physics collision enter and exit messages to UnityEvents that can be wired in the
 * inspector, passing only those whose other object passes CheckFilter. Tag and layer filtering are
 * independent switches, checked tag first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCollisionCallbacks : MonoBehaviour
{
    [HeaderAttribute("Filters")]
    public bool _FilterByTag = false;
    public List<string> _IncludeTags = new List<string>();
    public List<string> _ExcludeTags = new List<string>();
    [HeaderAttribute("----------")]
    public bool _FilterByLayer = false;
    public LayerMask _LayerMask;

    public CollisionEvent _OnCollisionEnter = new CollisionEvent();
    public CollisionEvent _OnCollisionExit = new CollisionEvent();

    public void OnCollisionEnter(Collision inCol)
    {
        if (_OnCollisionEnter != null)
        {
            if (!CheckFilter(inCol.gameObject))
            {
                return;
            }

            _OnCollisionEnter.Invoke(inCol);
        }
    }

    public void OnCollisionExit(Collision inCol)
    {
        if (_OnCollisionEnter != null)
        {
            if (!CheckFilter(inCol.gameObject))
            {
                return;
            }

            _OnCollisionExit.Invoke(inCol);
        }
    }

    protected bool CheckFilter(GameObject inGO)
    {
        // A non-empty include list decides alone and the exclude list is then ignored; the exclude
        // list applies only when the include list is empty.
        if(_FilterByTag)
        {
            if(_IncludeTags.Count > 0)
            {
                foreach (var i in _IncludeTags)
                {
                    if(inGO.CompareTag(i))
                    {
                        // A matching include tag returns at once, so the layer filter never runs
                        // for that object.
                        return true;
                    }
                }
                return false;
            }
            else if(_ExcludeTags.Count > 0)
            {
                foreach(var i in _ExcludeTags)
                {
                    if(inGO.CompareTag(i))
                    {
                        return false;
                    }
                }
            }    
        }

        // Reached when tag filtering is off, or when the exclude list let the object through.
        if(_FilterByLayer)
        {
            // A layer in the mask rejects the object.
            if ((_LayerMask & (1 << inGO.layer)) != 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Serializable subclass, so the generic UnityEvent can be shown and wired in the inspector.
    /// </summary>
    [Serializable]
    public class CollisionEvent : UnityEngine.Events.UnityEvent<Collision>
    {
    }
}
