/*
 * Marks a box, sized by _Size times scale, where coverage points are generated.
 */
using UnityEngine;

public class pcAirFreshener_Zone : MonoBehaviour
{
	public Vector3 _Size = Vector3.one;
}
