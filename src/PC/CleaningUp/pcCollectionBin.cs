using UnityEngine;

namespace PC.CleaningUp
{
	/// <summary>
	/// A trash bin: the vacuum aims its ejected trash at it, and any trash that lands in its trigger is collected.
	/// </summary>
	public class pcCollectionBin : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			pcTrash lTrash = other.attachedRigidbody ? other.attachedRigidbody.GetComponent<pcTrash>() : other.GetComponent<pcTrash>();
			if (lTrash && lTrash.isActiveAndEnabled)
				lTrash.Collect();
		}
	}
}
