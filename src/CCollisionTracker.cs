/*
 * Keeps a list of GameObjects touching this object through collision or trigger events. Only
 * objects that pass the optional tag and layer filters are added. Enter events add an object once
 * and exit events remove it. Update also drops destroyed objects and, when _ActiveOnly is set,
 * inactive ones, so the list is pruned even without an exit event.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCollisionTracker : MonoBehaviour 
{
	protected Collider _myCollider;
    public List<GameObject> _CollidingObjects = new List<GameObject>();
    
	public bool _ActiveOnly = true;

    [Header("Filters")]
    public bool _FilterByTag;
    public List<string> _IncludeTags = new List<string>();
    public List<string> _ExcludeTags = new List<string>();
    [Header("----------")]
    public bool _FilterByLayer;
    public LayerMask _LayerMask;

	void OnCollisionEnter(Collision inOther)
	{
		if(_CollidingObjects.Contains(inOther.gameObject))
			return;
		if(!CheckFilter(inOther.gameObject))
			return;
		_CollidingObjects.Add(inOther.gameObject);
	}
	void OnCollisionExit(Collision inOther)
	{
		_CollidingObjects.Remove(inOther.gameObject);
	}
	void OnTriggerEnter(Collider inOther)
	{
		if(_CollidingObjects.Contains(inOther.gameObject))
			return;
		if(!CheckFilter(inOther.gameObject))
			return;
		_CollidingObjects.Add(inOther.gameObject);
	}
	void OnTriggerExit(Collider inOther)
	{
		_CollidingObjects.Remove(inOther.gameObject);
	}
	public void Awake()
	{
		_myCollider = GetComponent<Collider>();
	}
	public void Update()
	{
		// The index advances only when nothing is removed, because RemoveAt shifts the next
		// element into slot i.
		for(int i=0; i < _CollidingObjects.Count;)
		{
			if (_CollidingObjects[i] == null || (_ActiveOnly && !_CollidingObjects[i].activeInHierarchy))
			{
				_CollidingObjects.RemoveAt(i);
				continue;
			}
            else
            {
                i++;
            }
		}
	}
	protected bool CheckFilter(GameObject inGO)
	{
		
		// Include tags take precedence. When any are listed, the tag match alone decides the
		// result and the layer filter is not checked. Exclude tags apply only when the include
		// list is empty.
		if(_FilterByTag)
		{
			if(_IncludeTags.Count > 0)
			{
				foreach(var T in _IncludeTags)
				{
					if(inGO.CompareTag(T))
						return true;
				}
				return false;
			}   
            else if(_ExcludeTags.Count > 0)
            {          
                foreach(var T in _ExcludeTags)
                {
                    if (inGO.CompareTag(T))
                        return false;
                }
            }
		}
		if(_FilterByLayer)
		{
			// For example, an object on layer 3 gives bit value 8, and it passes only if that bit
			// is set in _LayerMask.
			return (1<<inGO.layer & _LayerMask) != 0;
		}
		return true;
	}
	/// <summary>
	/// Uses the collider's world-space bounding box. For example, a size of (2, 4, 6) gives 2 / 2 =
	/// 1. With no collider the result is 0.
	/// </summary>
	public float GetMinBoundRadius()
    {
		float ToRet = 0;
		if(_myCollider)
		{
			ToRet = _myCollider.bounds.size.x;
			if(_myCollider.bounds.size.y < ToRet)
				ToRet = _myCollider.bounds.size.y;
			if(_myCollider.bounds.size.z < ToRet)
				ToRet = _myCollider.bounds.size.z;
		}
		return ToRet/2.0f;
	}
}
