// Simply detach from parent at start, for reparenting for animator stuff for example.

using UnityEngine;

public class CDetachGameObjectOnStart : MonoBehaviour
{
	void Start()
	{
        // The object keeps its world position and becomes a scene root.
        transform.parent = null;
	}
}
