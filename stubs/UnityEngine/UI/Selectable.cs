// Stand-in for UnityEngine.UI (uGUI): Selectable and its controls (Button, Toggle, Slider, InputField) and ScrollRect.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	#region Selectable
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
		public bool interactable
		{
			get => m_Interactable;
			set
			{
				m_Interactable = value;
				// A control that stops being interactable loses the selection.
				if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}
		/// <summary>Interactable itself and not blocked by a non-interactable CanvasGroup above it.</summary>
		internal bool IsInteractable() => m_Interactable && CanvasGroup.AllowsInteraction(gameObject);

		void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
	}
	#endregion

	#region Button
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		void Press() { if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke(); }
		/// <summary>
		/// The event data is ignored here, so any pointer button presses the button; uGUI's Button
		/// returns early unless the left button made the click.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData inEventData) => Press();
	}
	#endregion

	#region Toggle
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		void Flip() { if (isActiveAndEnabled && IsInteractable()) isOn = !isOn; }
		/// <summary>
		/// As with Button above, any pointer button flips the toggle here, while uGUI's Toggle
		/// reacts to left clicks only.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData inEventData) => Flip();
	}
	#endregion

	#region Slider
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] RectTransform m_HandleRect;
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
		public virtual void SetValueWithoutNotify(float inValue) => Set(inValue, false);

		float Clamp(float inValue)
		{
			float v = Mathf.Clamp(inValue, m_MinValue, m_MaxValue);
			return m_WholeNumbers ? Mathf.Round(v) : v;
		}

		protected virtual void Set(float inValue, bool inSendCallback)
		{
			float v = Clamp(inValue);
			if (m_Value == v) return;
			m_Value = v;
			UpdateVisuals();
			if (inSendCallback) m_OnValueChanged.Invoke(v);
		}

		/// <summary>Moves the handle along the slider to the value, as its horizontal anchors.</summary>
		void UpdateVisuals()
		{
			if (m_HandleRect == null) return;
			float n = Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
			m_HandleRect.anchorMin = new Vector2(n, m_HandleRect.anchorMin.y);
			m_HandleRect.anchorMax = new Vector2(n, m_HandleRect.anchorMax.y);
		}
	}
	#endregion

	#region InputField
	public class InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";
		/// <summary>
		/// Null becomes empty and any other string is stored as given, with no event; uGUI's
		/// InputField also strips newlines in single-line mode, applies its character limit and
		/// raises onValueChanged.
		/// </summary>
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}
	#endregion

	#region ScrollRect
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;

		public RectTransform content { get => m_Content; set => m_Content = value; }
		RectTransform ViewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

		/// <summary>Per axis, 0 shows the content's left/bottom edge in the view and 1 its right/top edge.</summary>
		public Vector2 normalizedPosition
		{
			get => new Vector2(GetNormalized(0), GetNormalized(1));
			set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
		}
		public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

		float GetNormalized(int inAxis)
		{
			Rect view = ViewRect.rect, c = m_Content.rect;
			float hidden = c.size[inAxis] - view.size[inAxis], contentMin = m_Content.localPosition[inAxis] + c.position[inAxis];
			if (hidden <= 0f) return view.position[inAxis] > contentMin ? 1f : 0f;
			return (view.position[inAxis] - contentMin) / hidden;
		}

		/// <summary>Moves the content; as with clamped movement it never leaves the view's bounds, and content smaller than the view does not move.</summary>
		void SetNormalized(int inAxis, float inValue)
		{
			Rect view = ViewRect.rect, c = m_Content.rect;
			float hidden = c.size[inAxis] - view.size[inAxis];
			if (hidden <= 0f) return;
			Vector2 p = m_Content.anchoredPosition;
			p[inAxis] = view.position[inAxis] - Mathf.Clamp01(inValue) * hidden - c.position[inAxis];
			m_Content.anchoredPosition = p;
		}
	}
	#endregion
}
