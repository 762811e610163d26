/*
 * On Start, pushes the attached Rigidbody, if there is one, along the normalized direction scaled
 * by _Force.
 */
using UnityEngine;

public class CApplyForceOnStart : MonoBehaviour 
{
	public Vector3 _Direction;
	public float _Force = 100;
	public ForceMode _ForceMode;
	void Start () 
	{
		var rb = GetComponent<Rigidbody>();
		if(rb)
		{
			rb.AddForce(_Direction.normalized * _Force,_ForceMode);
		}
	}
}
