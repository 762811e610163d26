/*
 * Registers with the coverage system while active, reaching _Range times its X scale.
 */
using UnityEngine;

public class pcPlayer_Tool_AirFreshener_Cloud : MonoBehaviour
{
	public float _Range = 1f;

	public void OnEnable()
	{
		pcAirFreshenerSystem.Instance.RegisterCloud(this);
	}

	public void OnDisable()
	{
		pcAirFreshenerSystem.Instance.UnregisterCloud(this);
	}
}
