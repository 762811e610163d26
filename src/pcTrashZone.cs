/*
 * Start and Update are empty, so the component adds no behavior.
 */
using UnityEngine;

public class pcTrashZone : MonoBehaviour
{
	//CONSTANT:

	//PUBLIC:

	//PRIVATE:

	//--------------------------------------------------
	void Start ( )
	{
		
	}

	//--------------------------------------------------
	void Update ( )
	{
		
	}
}
