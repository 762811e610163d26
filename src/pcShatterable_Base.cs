/*
 * Base class for shatterable objects; its per-update hook does nothing.
 */
using UnityEngine;

public class pcShatterable_Base : pcMonoBehaviour
{

	public override void pcUpdate()
    {

	}
}
