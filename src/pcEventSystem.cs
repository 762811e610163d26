/*
 * Keeps a registry from event interface type to registered handlers and calls each of those
 * handlers when that event is executed. Static Register, Unregister and Execute forward to one
 * live component, which Instance finds lazily and Awake claims, disabling later copies. Dispatch
 * walks the live list and tolerates handlers that register or unregister mid-walk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;



public class pcEventSystem : MonoBehaviour
{
	protected static pcEventSystem		sInstance				= null;

	public static pcEventSystem			Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = FindObjectOfType< pcEventSystem >();
				if (sInstance == null)
				{
					Debug.LogError("pcEventSystem referenced but, Instance is null AND no event system found");
				}
			}

			return sInstance;
		}
	}

	// For Safe Check, don't do null checks against .Instance 
	public static bool					HasInstance
	{
		get
		{
			return sInstance != null;
		}
	}


	public static void					Register< TEventType >(IEventSystemHandler go) where TEventType : IEventSystemHandler
	{
		if (Instance == null)
		{
			return;
		}
		Instance.InnerRegister< TEventType >(go);
	}

	public static void					Unregister< TEventType > (IEventSystemHandler go) where TEventType : IEventSystemHandler
	{
		// Checks the field, not Instance, so an unregister with nothing cached returns quietly
		// without a scene search or error log.
		if (sInstance == null)
		{
			return;
		}

		Instance.InnerUnregister< TEventType >(go);
	}

	public static void					Execute< T > (BaseEventData eventData, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
	{
		if (Instance == null)
		{
			Debug.LogError("pcEventSystem trying to Execute but Instance is NULL. " + 
				"Execute: " + (eventData != null ? eventData.ToString() : "NULL") + " ");
			return;
		}
		Instance.InnerExecute< T >(eventData, functor);
	}

	public static void Execute< T >( ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
	{
		Instance.InnerExecute< T >(null, functor);
	}

	public static void Execute< T > () where T : IEventSystemHandler
	{
		if (Instance == null)
		{
			Debug.LogError("pcEventSystem trying to Execute but Instance is NULL. " + 
				"Execute: " + typeof(T).ToString() + " ");
			return;
		}
		Instance.InnerExecute< T >(null, null);
	}


	void Awake()
	{
		// Reading Instance may run the scene search and return a component that was found first;
		// only when that is another copy does this one disable itself.
		if (Instance != null && Instance != this)
		{
			Debug.Log("pcEventSystem creating duplicate, disabling self: " + K.Unity.GetHierarchicalName(this.gameObject));
			this.enabled = false;
			return;
		}

		sInstance = this;
	}

	protected IList<IEventSystemHandler> GetHandlersForEvent<TEventType>() where TEventType : IEventSystemHandler 
	{
		if (_BroadacstReceivers.ContainsKey(typeof(TEventType)) == false)
		{
			return null;
		}

		// Returns the stored list, not a copy, so the dispatch loop sees changes that handlers
		// make while it runs.
		return _BroadacstReceivers[typeof(TEventType)];
	}

	protected void InnerRegister<TEventType >(IEventSystemHandler go) where TEventType : IEventSystemHandler 
	{
		if (_BroadacstReceivers.ContainsKey(typeof(TEventType)))
		{
			// Add keeps duplicates, so a handler registered twice runs twice per execution, and
			// one unregister removes only one entry.
			_BroadacstReceivers[typeof(TEventType)].Add(go);
		}
		else
		{
			_BroadacstReceivers.Add(typeof(TEventType), new List< IEventSystemHandler >());
			_BroadacstReceivers[typeof(TEventType)].Add(go);
		}
	}

	protected void InnerUnregister<TEventType >(IEventSystemHandler go) where TEventType : IEventSystemHandler 
	{
		if (_BroadacstReceivers.ContainsKey(typeof(TEventType)))
		{
			_BroadacstReceivers[typeof(TEventType)].Remove(go);
		}
	}

	protected void InnerExecute< T >(BaseEventData eventData, ExecuteEvents.EventFunction<T> functor) 
		where T : IEventSystemHandler
	{
		IList< IEventSystemHandler > handlers = GetHandlersForEvent< T >();
		if (handlers == null)
		{
			return;
		}
        
		// Count is read again on every pass, so a handler that registers during dispatch is called
		// in the same pass, and the index steps back when an unregister shifts the list down.
		for (int i = 0; i < handlers.Count; i++)
		{
			IEventSystemHandler handler = handlers[i];
			functor((T)handler, eventData);
			// Example: with [A, B, C], A unregistering itself at i = 0 leaves [B, C]; slot 0 now
			// holds B, so i drops to -1 and the increment returns it to 0, calling B instead of
			// skipping it.
			if (i < handlers.Count && !ReferenceEquals(handlers[i], handler))
			{
				i--;
			}
		}
	}

	protected void InnerExecute< T >() where T : IEventSystemHandler
	{
		InnerExecute< T >(null, null);
	}


	/// <summary>
	/// A type's list is created on its first registration and never removed, so it stays, possibly
	/// empty, after all its handlers unregister.
	/// </summary>
	private IDictionary< Type, IList< IEventSystemHandler > > _BroadacstReceivers = new Dictionary< Type, IList< IEventSystemHandler > >();
}
