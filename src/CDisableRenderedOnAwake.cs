/*
 * During Awake, if _DoIt is set, turns off every MeshRenderer on this same object, not on its
 * children.
 */
using UnityEngine;

public class CDisableRenderedOnAwake : MonoBehaviour
{
	public bool _DoIt = true;

    void Awake()
    {
        if (!_DoIt)
        {
            return;
        }

        MeshRenderer[] renderers = GetComponents<MeshRenderer>();
        foreach (MeshRenderer r in renderers)
		{
			r.enabled = false;
        }
    }
}
