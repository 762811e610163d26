// Stand-in for Febucci Text Animator: the effects component (state only) and a typewriter that reveals the TMP text over time.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI
{
	/// <summary>Animates the letters of the TMP text on its object; here only its enabled state exists.</summary>
	public class TextAnimator : MonoBehaviour { }

	/// <summary>
	/// Typewriter over the TMP text on the same object: ShowText sets the text and reveals it through
	/// maxVisibleCharacters at a fixed speed in scaled time while the component is enabled.
	/// </summary>
	[RequireComponent(typeof(TextAnimator))]
	public class TextAnimatorPlayer : MonoBehaviour
	{
		const int kAllVisible = 99999;
		[SerializeField] float m_CharactersPerSecond = 30f;
		public UnityEvent onTypewriterStart = new UnityEvent();
		public UnityEvent onTextShowed = new UnityEvent();
		[System.NonSerialized] bool _Typing;
		[System.NonSerialized] float _Shown;
		[System.NonSerialized] int _Total;

		TMP_Text Text => GetComponent<TMP_Text>();

		/// <summary>Sets the text and starts typing it; an empty text only clears, and raises no events.</summary>
		public void ShowText(string inText)
		{
			TMP_Text t = Text;
			t.text = inText ?? "";
			_Total = t.GetParsedText().Length;
			_Shown = 0f;
			_Typing = _Total > 0;
			t.maxVisibleCharacters = _Typing ? 0 : kAllVisible;
			if (_Typing) onTypewriterStart.Invoke();
		}

		/// <summary>Shows every character at once; raises onTextShowed if text was still being typed.</summary>
		public void SkipTypewriter()
		{
			if (!_Typing) return;
			Finish();
		}

		/// <summary>Stops revealing; the characters shown so far stay shown.</summary>
		public void StopShowingText() => _Typing = false;

		void Finish()
		{
			_Typing = false;
			Text.maxVisibleCharacters = kAllVisible;
			onTextShowed.Invoke();
		}

		void Update()
		{
			if (!_Typing) return;
			_Shown += m_CharactersPerSecond * Time.deltaTime;
			if (_Shown >= _Total) { Finish(); return; }
			Text.maxVisibleCharacters = (int)_Shown;
		}
	}
}
