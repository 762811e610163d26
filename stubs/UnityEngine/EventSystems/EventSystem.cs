// Stand-in for UnityEngine.EventSystems (uGUI): handler interfaces, event data, EventSystem selection, ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	#region Handler interfaces
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData inEventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData inEventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData inEventData); }
	#endregion

	#region Event data
	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is dropped here; in uGUI the event data keeps it, and its
		/// selectedObject reads and sets that system's selection through it.
		/// </summary>
		public BaseEventData(EventSystem inEventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem inEventSystem) : base(inEventSystem) { }
	}
	#endregion

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> sSystems = new List<EventSystem>();
		[SerializeField] GameObject m_FirstSelected;
		[NonSerialized] GameObject _CurrentSelected;
		[NonSerialized] bool _Started;

		/// <summary>The first enabled EventSystem.</summary>
		public static EventSystem current => sSystems.Count > 0 ? sSystems[0] : null;
		public GameObject currentSelectedGameObject => _CurrentSelected;

		void OnEnable() { if (!sSystems.Contains(this)) sSystems.Add(this); }
		void OnDisable() { sSystems.Remove(this); }

		/// <summary>
		/// Only stores the object; uGUI's version also sends a deselect event to the old selection
		/// and a select event to the new one.
		/// </summary>
		public void SetSelectedGameObject(GameObject inSelected) => _CurrentSelected = inSelected;

		void Update()
		{
			if (current != this) return;
			// As the input module does when it first activates: select the first object if nothing is selected yet.
			if (!_Started) { _Started = true; if (_CurrentSelected == null && m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected); }
		}
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 inHandler, BaseEventData inEventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

		static IEnumerable<T> Handlers<T>(GameObject inTarget) where T : IEventSystemHandler
			=> inTarget == null || !inTarget.activeInHierarchy ? Enumerable.Empty<T>()
				: inTarget.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

		/// <summary>Calls the functor on every enabled component of the target that implements T; true if any did.</summary>
		public static bool Execute<T>(GameObject inTarget, BaseEventData inEventData, EventFunction<T> inFunctor) where T : IEventSystemHandler
		{
			bool any = false;
			foreach (T h in Handlers<T>(inTarget).ToList())
			{
				any = true;
				try { inFunctor(h, inEventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return any;
		}
	}
}
