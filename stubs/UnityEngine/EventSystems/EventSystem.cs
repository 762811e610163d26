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
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData inEventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData inEventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData inEventData); }
	#endregion

	#region Event data
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem inEventSystem) { m_EventSystem = inEventSystem; }
		public bool used { get; private set; }
		public void Use() => used = true;
		public GameObject selectedObject { get => m_EventSystem.currentSelectedGameObject; set => m_EventSystem.SetSelectedGameObject(value, this); }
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
		[SerializeField] bool m_sendNavigationEvents = true;
		[NonSerialized] GameObject _CurrentSelected;
		[NonSerialized] bool _Selecting;
		[NonSerialized] bool _Started;

		/// <summary>The first enabled EventSystem.</summary>
		public static EventSystem current => sSystems.Count > 0 ? sSystems[0] : null;
		public GameObject firstSelectedGameObject { get => m_FirstSelected; set => m_FirstSelected = value; }
		public bool sendNavigationEvents { get => m_sendNavigationEvents; set => m_sendNavigationEvents = value; }
		public GameObject currentSelectedGameObject => _CurrentSelected;

		void OnEnable() { if (!sSystems.Contains(this)) sSystems.Add(this); }
		void OnDisable() { sSystems.Remove(this); }

		public void SetSelectedGameObject(GameObject inSelected) => SetSelectedGameObject(inSelected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject inSelected, BaseEventData inData)
		{
			if (_Selecting) { Debug.LogError("Attempting to select " + inSelected + " while already selecting an object."); return; }
			_Selecting = true;
			if (inSelected != _CurrentSelected)
			{
				ExecuteEvents.Execute(_CurrentSelected, inData, ExecuteEvents.deselectHandler);
				_CurrentSelected = inSelected;
				ExecuteEvents.Execute(_CurrentSelected, inData, ExecuteEvents.selectHandler);
			}
			_Selecting = false;
		}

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
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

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

		public static bool CanHandleEvent<T>(GameObject inGO) where T : IEventSystemHandler => Handlers<T>(inGO).Any();

		public static GameObject GetEventHandler<T>(GameObject inRoot) where T : IEventSystemHandler
		{
			for (Transform t = inRoot != null ? inRoot.transform : null; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}

		/// <summary>Executes on the first object from the root upwards that handles T, and returns it.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject inRoot, BaseEventData inEventData, EventFunction<T> inFunctor) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(inRoot);
			if (handler != null) Execute(handler, inEventData, inFunctor);
			return handler;
		}
	}
}
