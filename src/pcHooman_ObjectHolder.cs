/*
 * Keeps objects parented under _ObjectHolderRoot kinematic while they are carried. It drops them
 * when pcHooman sends a panic or freefall message, if the matching _DropOn flag is set.
 */
using UnityEngine;

public class pcHooman_ObjectHolder : MonoBehaviour
{
	public Transform _ObjectHolderRoot;

	[Header("Conditions")]
	public bool _DropOnPanic;
	public bool _DropOnFreefall;

	[Header("physics")]

	public float _DropForce = 2f;
	public ForceMode _DropForceMode = ForceMode.Impulse;

	public float _DropTorque = 90f;
	public ForceMode _DropTorqueMode = ForceMode.Impulse;

	void Awake()
	{
		// Carried items are made kinematic so they follow the holder root instead of being
		// simulated by physics.
		for (int i = 0; i < _ObjectHolderRoot.childCount; ++i)
		{
			Rigidbody rb = _ObjectHolderRoot.GetChild(i).GetComponent<Rigidbody>();

			if ( rb)
			{
				rb.isKinematic = true;
			}
			else
			{
				Debug.LogError("pcHooman_ObjectHolder has item without an RB: " + K.Unity.GetHierarchicalName(_ObjectHolderRoot.GetChild(i).gameObject));
			}
		}
	}

	protected void DropHeldObject(GameObject objectToDrop)
	{
		// Once unparented and made dynamic, the item gets an upward push scaled by _DropForce and
		// a spin scaled by _DropTorque.
		objectToDrop.transform.SetParent(null);

		Rigidbody rb = objectToDrop.GetComponent<Rigidbody>();
		if ( rb )
		{
			rb.isKinematic = false;

			rb.AddRelativeTorque(new Vector3(Random.Range(-1,1), 1, Random.Range(-1,1)) * _DropTorque, _DropTorqueMode);

			rb.AddForce(new Vector3(0, 1, 0) * _DropForce, _DropForceMode);
		}
	}

	[ContextMenu("Drop Held Items")]
	public void DropAllHeldObjects()
	{
		// Each drop unparents child 0, so the loop keeps taking the new first child. The counter
		// ends the loop with an error after about a hundred drops if children keep remaining.
		int safetyCounter = 100;
		while(_ObjectHolderRoot.childCount > 0)
		{
			DropHeldObject(_ObjectHolderRoot.GetChild(0).gameObject);

			if ( (safetyCounter -= 1) < 0 )
			{
				Debug.LogError("Hooman has too many items: " + K.Unity.GetHierarchicalName(gameObject));
				return;
			}
		}
	}

	public void MsgHoomanStartedPanic()
	{
		if ( !isActiveAndEnabled )
		{
			return;
		}

		if ( _DropOnPanic )
		{
			DropAllHeldObjects();
		}
	}

	public void MsgHoomanStartedFreefall()
	{
		if ( !isActiveAndEnabled )
		{
			return;
		}

		if ( _DropOnFreefall )
		{
			DropAllHeldObjects();
		}
	}

}
