// Stand-in for UnityEngine.UI (uGUI): Graphic, MaskableGraphic, Image and the legacy Text; they keep their state, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		/// <summary>
		/// An unset material reads as null in this stub, while uGUI's Graphic returns its default
		/// UI material instead.
		/// </summary>
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public RectTransform rectTransform => (RectTransform)transform;
		/// <summary>The nearest enabled Canvas on this object or above it.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] FontStyle m_FontStyle;
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get => m_Font; set => m_Font = value; }
		public FontStyle fontStyle { get => m_FontStyle; set => m_FontStyle = value; }
	}
}
