/*
 * Entry point for interacting with an object. TriggerInteraction and TriggerLongInteraction run
 * the pcInteractable_Action_Base components on the same GameObject, play the start sound, send a
 * SendMessage notification and broadcast ITriggered, which says whether the interaction was long.
 * A separate highlight object is shown while the player highlights this interactable and is hidden
 * on Awake and OnDisable.
 */
using UnityEngine;
using PC;
using UnityEngine.EventSystems;

//------------------------------------------------------------
public class pcInteractable : MonoBehaviour
{
	//------------------------------------------------------------
	[System.Serializable]
	public enum EPlayerInteractAnim
	{
		None, Press, Pickup
	};

	//------------------------------------------------------------
	[System.Serializable]
	public enum EEditorGizmoType
	{
		None, Station, Quest, Item
	}

	//------------------------------------------------------------
	public bool _CanBeInteracted = true;

	//------------------------------------------------------------
	[Header( "Juice" )]
	public CAudioClipList _InteractStartSFX;

	//------------------------------------------------------------
	[Header( "Player Animations" )]
	public EPlayerInteractAnim _PlayerInteractAnim = EPlayerInteractAnim.Press;

	//------------------------------------------------------------
	[Header( "Highlight" )]
	public GameObject _PlayerHighlightEnableGO;

	//------------------------------------------------------------
	public EEditorGizmoType _EditorGizmo = EEditorGizmoType.Quest;

	//------------------------------------------------------------
	public bool IsPlayerHighlighted
	{
		get; private set;
	}

	//------------------------------------------------------------
	private void Awake()
	{
		if ( _PlayerHighlightEnableGO )
		{
			_PlayerHighlightEnableGO.gameObject.SetActive( false );
		}
	}

	//------------------------------------------------------------
	public void TriggerInteraction( GameObject inInteractingObject )
	{
		// The array is fetched once, so an action that disables itself or deactivates the object
		// doesn't remove later actions from this loop.
		pcInteractable_Action_Base[] lActions = GetComponents<pcInteractable_Action_Base>();
		for ( int i = 0; i < lActions.Length; ++i )
		{
			// Checks only the component flag, so later actions still run after an earlier one
			// deactivates the GameObject.
			if ( lActions[i].enabled )
			{
				lActions[i].InteractStart( inInteractingObject );
			}
		}

		// Juice
		if ( _InteractStartSFX != null )
		{
			_InteractStartSFX.Play();
		}

		// send message
		gameObject.SendMessage( "MsgInteractableTriggerInteraction", SendMessageOptions.DontRequireReceiver );

		// notify listeners
		pcEventSystem.Execute<ITriggered>( ( i, d ) =>
		{
			i.OnInteractableTrigerred( this, false );
		} );
	}

	//------------------------------------------------------------
	/// <summary>used to distinguish between normal and 'hold' interactable interaction</summary>
	public void TriggerLongInteraction( GameObject inInteractingObject )
	{
		pcInteractable_Action_Base[] lActions = GetComponents<pcInteractable_Action_Base>();
		for ( int i = 0; i < lActions.Length; ++i )
		{
			// Unlike TriggerInteraction, this also skips actions whose GameObject is inactive.
			if ( lActions[i].isActiveAndEnabled )
			{
				lActions[i].LongInteractStart( inInteractingObject );
			}
		}

		// Juice
		if ( _InteractStartSFX != null )
		{
			_InteractStartSFX.Play();
		}

		// send message
		gameObject.SendMessage( "MsgInteractableTriggerLongInteraction", SendMessageOptions.DontRequireReceiver );

		// notify listeners
		pcEventSystem.Execute<ITriggered>( ( i, d ) =>
		{
			i.OnInteractableTrigerred( this, true );
		} );
	}

	//------------------------------------------------------------
	public void EnterPlayerHighlight()
	{
		// Calls are ignored while inactive, and OnDisable has already cleared the state.
		if ( !isActiveAndEnabled ) { return; }

		IsPlayerHighlighted = true;

		if ( _PlayerHighlightEnableGO )
		{
			_PlayerHighlightEnableGO.gameObject.SetActive( true );
		}
	}

	//------------------------------------------------------------
	public void ExitPlayerHighlight()
	{
		if ( !isActiveAndEnabled ) { return; }

		IsPlayerHighlighted = false;

		if ( _PlayerHighlightEnableGO )
		{
			_PlayerHighlightEnableGO.gameObject.SetActive( false );
		}
	}

	//------------------------------------------------------------
	public void OnDisable()
	{
		IsPlayerHighlighted = false;

		if ( _PlayerHighlightEnableGO )
		{
			_PlayerHighlightEnableGO.gameObject.SetActive( false );
		}
	}

	//------------------------------------------------------------
	public interface ITriggered : IEventSystemHandler
	{
		void OnInteractableTrigerred( pcInteractable inInteractable, bool inIsLong );
	}
}
