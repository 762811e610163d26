/*
 * Marks a box whose X and Z extent excludes coverage points.
 */
using UnityEngine;

public class pcAirFreshener_Zone_Blocker : MonoBehaviour
{
	public Vector3 _Size = Vector3.one;
}
