/*
 * On Start, parents this object under _Parent when one is assigned, keeping its world transform.
 */
using UnityEngine;

public class CAttachToGameObjectOnStart : MonoBehaviour 
{
	public GameObject _Parent;
	void Start () 
    {
        if (_Parent)
        {
			transform.SetParent(_Parent.transform);
        }
	}
}
