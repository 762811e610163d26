// Stand-in for TextMesh Pro: text components that keep their text and style and lay lines out by a simple word wrap.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	#region Enums
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260,
		Left = 513, Center = 514, Right = 516,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
	}
	#endregion

	#region Assets and layout results
	public class TMP_FontAsset : ScriptableObject { }

	/// <summary>The result of the last layout pass.</summary>
	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
	}
	#endregion

	#region Text components
	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex sTags = new Regex(@"<[^<>]*>");

		[SerializeField] protected string m_text = "";
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField] protected bool m_isRightToLeft;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;
		[NonSerialized] TMP_TextInfo _TextInfo;
		[NonSerialized] bool _LayoutDirty = true;

		public virtual string text { get => m_text; set { if (m_text == value) return; m_text = value ?? ""; _LayoutDirty = true; } }
		public TMP_FontAsset font { get => m_fontAsset; set { m_fontAsset = value; _LayoutDirty = true; } }
		public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
		public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
		public bool isRightToLeftText { get => m_isRightToLeft; set => m_isRightToLeft = value; }
		public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; _LayoutDirty = true; } }
		public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
		/// <summary>The layout of the last pass: the end of the frame the text changed in, or ForceMeshUpdate.</summary>
		public TMP_TextInfo textInfo => _TextInfo ??= new TMP_TextInfo();

		internal string GetParsedText() => m_isRichText ? sTags.Replace(m_text, "") : m_text;

		public void ForceMeshUpdate(bool inIgnoreActiveState = false, bool inForceTextReparsing = false) => Layout();

		void LateUpdate() { if (_LayoutDirty) Layout(); }

		/// <summary>Word-wraps the parsed text against the RectTransform's width, with an average character width of half the font size.</summary>
		void Layout()
		{
			_LayoutDirty = false;
			string parsed = GetParsedText();
			int perLine = Math.Max(1, (int)(rectTransform.rect.width / (m_fontSize * 0.5f)));
			int lines = 0;
			foreach (string paragraph in parsed.Split('\n'))
				lines += m_enableWordWrapping ? WrapLines(paragraph, perLine) : 1;
			textInfo.characterCount = parsed.Length;
			textInfo.lineCount = parsed.Length == 0 ? 0 : lines;
		}

		/// <summary>Greedy wrap: words go on a line while they fit; a word longer than a line is broken.</summary>
		static int WrapLines(string inParagraph, int inPerLine)
		{
			int lines = 1, used = 0;
			foreach (string word in inParagraph.Split(' '))
			{
				int len = word.Length;
				int need = used == 0 ? len : used + 1 + len;
				if (need <= inPerLine) { used = need; continue; }
				if (used > 0) { lines++; used = 0; }
				while (len > inPerLine) { lines++; len -= inPerLine; }
				used = len;
			}
			return lines;
		}
	}

	public class TextMeshProUGUI : TMP_Text { }

	/// <summary>World-space text; in TextMesh Pro it too is laid out against a RectTransform.</summary>
	public class TextMeshPro : TMP_Text { }
	#endregion
}
