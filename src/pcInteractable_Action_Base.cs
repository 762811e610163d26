/*
 * Base for interaction actions: InteractStart optionally deactivates the GameObject or disables
 * this action afterwards, so subclasses call it.
 */
using UnityEngine;

public class pcInteractable_Action_Base : MonoBehaviour
{
	public bool _DeactivateObjectAfterInteract;
	public bool _DisableActionAfterInteract;

	protected pcInteractable _myInteractable = null;


	protected virtual void Awake()
	{
		_myInteractable = GetComponent<pcInteractable>();
	}

	public virtual void InteractStart( GameObject inObject )
	{
		if ( _DeactivateObjectAfterInteract )
		{
			gameObject.SetActive( false );
		}

		if ( _DisableActionAfterInteract )
		{
			this.enabled = false;
		}
	}

	/// <summary>
	/// Does nothing by default; subclasses override it to react to hold interactions.
	/// </summary>
	public virtual void LongInteractStart( GameObject inObject )
	{
	}
}
