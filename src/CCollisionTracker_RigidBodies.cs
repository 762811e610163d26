/*
 * Keeps a live list of the rigidbodies touching or inside this object's collider, fed by both
 * collision and trigger callbacks. Enter callbacks add a body only if it has a rigidbody, is not
 * listed yet and passes CheckFilter, and exit callbacks remove it. Update prunes destroyed
 * entries, and inactive ones when _ActiveOnly is set, so readers of _CollidingRBs see current
 * bodies. GetMinBoundRadius reads the collider cached in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCollisionTracker_RigidBodies : MonoBehaviour
{
    public List<Rigidbody> _CollidingRBs = new List<Rigidbody>();

    public bool _ActiveOnly = true;

    [Header("Filters")]
    public bool _FilterByTag = false;
    public List<string> _IncludeTags = new List<string>();
    public List<string> _ExcludeTags = new List<string>();
    [Header("----------")]
    public bool _FilterByLayer = false;
    public LayerMask _LayerMask;

    protected Collider _myCollider;

    void OnCollisionEnter(Collision inOther)
    {
        if (inOther.rigidbody == null)
            return;
        // One entry per rigidbody, even when several of its colliders enter.
        if (_CollidingRBs.Contains(inOther.rigidbody))
            return;
        if (!CheckFilter(inOther.gameObject))
            return;
        _CollidingRBs.Add(inOther.rigidbody);
    }

    void OnCollisionExit(Collision inOther)
    {
        _CollidingRBs.Remove(inOther.rigidbody);
    }

    void OnTriggerEnter(Collider inOther)
    {
        if (inOther.attachedRigidbody == null)
            return;
        if (_CollidingRBs.Contains(inOther.attachedRigidbody))
            return;
        if (!CheckFilter(inOther.gameObject))
            return;
        _CollidingRBs.Add(inOther.attachedRigidbody);
    }

    void OnTriggerExit(Collider inOther)
    {
        if (inOther.attachedRigidbody == null)
            return;
        _CollidingRBs.Remove(inOther.attachedRigidbody);
    }

    public void Awake()
    {
        _myCollider = GetComponent<Collider>();
    }

    public void Update()
    {
        for (int i = 0; i < _CollidingRBs.Count;)
        {
            // A destroyed body compares equal to null under Unity's overloaded ==, so it is
            // dropped here; i advances only when nothing was removed, because RemoveAt shifts the
            // next entry into slot i.
            if (_CollidingRBs[i] == null || (_ActiveOnly && !_CollidingRBs[i].gameObject.activeInHierarchy))
            {
                _CollidingRBs.RemoveAt(i);
                continue;
            }
            i++;
        }
    }

    protected bool CheckFilter(GameObject inGO)
    {
        if (_FilterByTag)
        {
            // A non-empty include list wins: a match returns true at once and skips the layer
            // test, no match returns false, and the exclude list is read only when the include
            // list is empty.
            if (_IncludeTags.Count > 0)
            {
                foreach (string key in _IncludeTags)
                {
                    if (inGO.CompareTag(key))
                    {
                        return true;
                    }
                }
                return false;
            }
            else if (_ExcludeTags.Count > 0)
            {
                foreach (string key in _ExcludeTags)
                {
                    if (inGO.CompareTag(key))
                    {
                        return false;
                    }
                }
            }
        }
        if (_FilterByLayer)
        {
            // << binds tighter than &, so an object on layer 8 tests bit value 256 against the
            // mask.
            return (1 << inGO.layer & _LayerMask) != 0;
        }

        return true;
    }

    public float GetMinBoundRadius()
    {
        float minSize = 0;
        if (_myCollider != null)
        {
            minSize = _myCollider.bounds.size.x;
            if (_myCollider.bounds.size.y < minSize)
            {
                minSize = _myCollider.bounds.size.y;
            }

            if (_myCollider.bounds.size.z < minSize)
            {
                minSize = _myCollider.bounds.size.z;
            }
        }
        // Half the smallest world-space bounds axis: bounds of 2 x 4 x 1 give 0.5, and no collider
        // gives 0.
        return minSize / 2f;
    }
}
