/*
 * Holds per-language font and layout settings and applies them to the text components under a
 * given object whenever the localizer's current language is not English. SwapForObject finds the
 * section whose trimmed, lower-cased name matches the current language. It then sets the legacy
 * font on Text components and the TMP font on both UI and world TextMeshPro components, optionally
 * clearing styles, enabling right-to-left and forcing right alignment, while skipping anything
 * inside an ignored subtree. One component serves as the shared instance, set in an early Awake
 * and cleared on destroy, and the static swap and the two current-language queries read their
 * settings through it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// A negative order runs this Awake ahead of scripts left at the default order of 0.
/// </summary>
[DefaultExecutionOrder(-780)]
public class pcFontSwapLibrary : MonoBehaviour
{
	public bool						_DoSwap					= true;

	/// <summary>
	/// Sections are matched by trimmed, case-insensitive name; when two share a name, the first one
	/// in the list wins.
	/// </summary>
	public List< CLanguageSection >	_LangaugeInfo			= new List<CLanguageSection>();


	public bool						_DebugLog;


	public static pcFontSwapLibrary	sInstance				= null;
	/// <summary>
	/// Set on the first missing-language error and never reset, so that error is logged once per
	/// run, even if other languages turn out to be missing later.
	/// </summary>
	private static bool				sLoggerLanguageError	= false;

	
	[System.Serializable]
	public class CLanguageSection
	{
		public string				_Language				= "";
		public Font					_NewFont				= null;
		public TMP_FontAsset		_NewTMPFont				= null;
		public bool					_UnBold					= false;
		public bool					_SetRTL					= false;
		public bool					_SetTextAlignRight		= false;
	}


	//======================================
	//------ Helper methods
	//======================================
	public bool						IsCurrentLanguageRTL()
	{
		// Both current-language queries read the list on sInstance rather than on this component,
		// and return false for English or for a language with no section.
		if (pcLocalizer.Instance.IsEnglish())
		{
			return false;
		}

		string tLang = pcLocalizer.Instance.CurrentLanguage.ToLower().Trim();
		for (int i = 0; i < sInstance._LangaugeInfo.Count; i++)
		{
			if (sInstance._LangaugeInfo[i]._Language.ToLower().Trim() == tLang)
			{
				return sInstance._LangaugeInfo[i]._SetRTL;
			}
		}
		return false;
	}

	public bool						IsCurrentLanguageRightAlign()
	{
		if (pcLocalizer.Instance.IsEnglish())
		{
			return false;
		}

		string tLang = pcLocalizer.Instance.CurrentLanguage.ToLower().Trim();
		for (int i = 0; i < sInstance._LangaugeInfo.Count; i++)
		{
			if (sInstance._LangaugeInfo[i]._Language.ToLower().Trim() == tLang)
			{
				return sInstance._LangaugeInfo[i]._SetTextAlignRight;
			}
		}
		return false;
	}

	//Returns null if no match found
	public TMP_FontAsset			GetTMPFontForLang(string inLanguage)
	{
		// Unlike the two queries above, this searches this component's own list and does not
		// consult the localizer.
		inLanguage = inLanguage.ToLower().Trim();
		for (int i = 0; i < _LangaugeInfo.Count; i++)
		{
			if (_LangaugeInfo[i]._Language.ToLower().Trim() == inLanguage)
			{
				return _LangaugeInfo[i]._NewTMPFont;
			}
		}
		return null;
	}

	public static void				SwapForObject(GameObject inGO, List<GameObject> inIgnoreList = null)
	{
		// These checks come first because everything below dereferences both sInstance and the
		// localizer.
		if (sInstance == null || pcLocalizer.Instance == null)
		{
			Debug.LogError("pcFontSwapLibrary: Trying to font swap [" + K.Unity.GetHierarchicalName(inGO) + "] but FontSwapper or Localzier is NULL!");
			return;
		}

		if (sInstance._DoSwap == false)
		{
			return;
		}
		// English text needs no swap here, so it keeps the fonts it was authored with.
		if (pcLocalizer.Instance.IsEnglish() == true)
		{
			return;
		}

		string tLang = pcLocalizer.Instance.CurrentLanguage.ToLower().Trim();
		CLanguageSection tCurLangSection = null;

		if (sInstance._DebugLog == true)
		{
			Debug.Log("pcFontSwapLibrary: Obj[" + K.Unity.GetHierarchicalName(inGO.gameObject) + "] Swapping " + K.Unity.GetHierarchicalName(inGO.gameObject) +
				" with language " + tLang);
		}

		//Find the language we are using
		for (int i = 0; i < sInstance._LangaugeInfo.Count; i++)
		{
			if (sInstance._LangaugeInfo[i]._Language.ToLower().Trim() == tLang)
			{
				tCurLangSection = sInstance._LangaugeInfo[i];
				break;
			}
		}

		if (tCurLangSection == null)
		{
			if (sLoggerLanguageError == false)
			{
				sLoggerLanguageError = true;
				Debug.LogError("pcFontSwapLibrary has no language section for language: " + tLang);
			}
			return;
		}

		//----- Legacy Text
		if (tCurLangSection._NewFont != null)
		{
			// Passing true includes inactive children, so text that is hidden now already has the
			// new font when it is shown.
			List< Text > tTextInfo	= new List<Text>(inGO.gameObject.GetComponentsInChildren< Text >(true));
			Text tRootText			= inGO.GetComponent< Text >();
			if (tRootText != null)//very important bug fix
			{
				tTextInfo.Add(tRootText);
			}

			foreach(Text txt in tTextInfo)
			{
				if (sInstance._DebugLog == true)
				{
					Debug.Log("pcFontSwapLibrary: Obj[" + K.Unity.GetHierarchicalName(inGO.gameObject) + "] Checking [" + txt.text + "]");
				}

				//-- Check Ignore list
				if (sInstance.ShouldIgnore(txt.gameObject, inIgnoreList) == true)
				{
					if (sInstance._DebugLog == true)
					{
						Debug.Log("> Skipping, is ignored!");
					}
					continue;
				}

				txt.font = tCurLangSection._NewFont;
				// Setting Normal clears every style flag, so italic text loses its italic as well
				// as its bold.
				if (tCurLangSection._UnBold == true)
				{
					txt.fontStyle = FontStyle.Normal;
				}
				if (sInstance._DebugLog == true)
				{
					Debug.Log("> Swapped! to: " + tCurLangSection._NewFont.name);
				}
			}
		}
		
		//----- TMP
		if (tCurLangSection._NewTMPFont != null)
		{
			//Step 1, swap TMP
			TextMeshProUGUI[] tTMPInfo = inGO.gameObject.GetComponentsInChildren< TextMeshProUGUI >(true);
			foreach(TextMeshProUGUI txt in tTMPInfo)
			{
				if (sInstance._DebugLog == true)
				{
					Debug.Log("pcFontSwapLibrary: Obj[" + K.Unity.GetHierarchicalName(inGO.gameObject) + "] Checking [" + txt.text + "]");
				}

				//-- Check Ignore list
				if (sInstance.ShouldIgnore(txt.gameObject, inIgnoreList) == true)
				{
					if (sInstance._DebugLog == true)
					{
						Debug.Log("> Skipping, is ignored!");
					}
					continue;
				}

				txt.font = tCurLangSection._NewTMPFont;

				if (tCurLangSection._UnBold == true)
				{
					txt.fontStyle = FontStyles.Normal;
				}

				if (tCurLangSection._SetRTL == true)
				{
					// Right-to-left is only ever switched on here; a component already set that
					// way stays right-to-left even under a section without SetRTL.
					txt.isRightToLeftText = true;
				}

				//Fix: should set alignment to something that supports right align since we are setting isRightToLeftText to TRUE
				if (tCurLangSection._SetTextAlignRight == true)
				{
					// This keeps the vertical band and moves the text to the right edge. TopLeft,
					// Top and TopRight become TopRight, the three bottom values become
					// BottomRight, and every other value, including middle, baseline and justified
					// ones such as TopJustified, becomes Right.
					if (txt.alignment == TextAlignmentOptions.TopLeft || txt.alignment == TextAlignmentOptions.Top || txt.alignment == TextAlignmentOptions.TopRight)
					{
						txt.alignment = TextAlignmentOptions.TopRight;
					}
					else if (txt.alignment == TextAlignmentOptions.BottomLeft || txt.alignment == TextAlignmentOptions.Bottom || txt.alignment == TextAlignmentOptions.BottomRight)
					{
						txt.alignment = TextAlignmentOptions.BottomRight;
					}
					else
					{
						txt.alignment = TextAlignmentOptions.Right;
					}
				}


				if (sInstance._DebugLog == true)
				{
					Debug.Log("> Swapped to: " + tCurLangSection._NewTMPFont.name);
				}
			}

			//----- Step 2, TMP no UI
			TextMeshPro[] tTMPWorldInfo = inGO.GetComponentsInChildren< TextMeshPro >(true);
			foreach(TextMeshPro txt in tTMPWorldInfo)
			{
				if (sInstance._DebugLog == true)
				{
					Debug.Log("pcFontSwapLibrary: Obj[" + K.Unity.GetHierarchicalName(inGO.gameObject) + "] Checking [" + txt.text + "]");
				}

				//-- Check Ignore list
				if (sInstance.ShouldIgnore(txt.gameObject, inIgnoreList) == true)
				{
					if (sInstance._DebugLog == true)
					{
						Debug.Log("> Skipping, is ignored!");
					}
					continue;
				}

				txt.font = tCurLangSection._NewTMPFont;

				if (tCurLangSection._UnBold == true)
				{
					txt.fontStyle = FontStyles.Normal;
				}

				if (tCurLangSection._SetRTL == true)
				{
					txt.isRightToLeftText = true;
				}

				//Fix: should set alignment to something that supports right align since we are setting isRightToLeftText to TRUE
				if (tCurLangSection._SetTextAlignRight == true)
				{
					if (txt.alignment == TextAlignmentOptions.TopLeft || txt.alignment == TextAlignmentOptions.Top || txt.alignment == TextAlignmentOptions.TopRight)
					{
						txt.alignment = TextAlignmentOptions.TopRight;
					}
					else if (txt.alignment == TextAlignmentOptions.BottomLeft || txt.alignment == TextAlignmentOptions.Bottom || txt.alignment == TextAlignmentOptions.BottomRight)
					{
						txt.alignment = TextAlignmentOptions.BottomRight;
					}
					else
					{
						txt.alignment = TextAlignmentOptions.Right;
					}
				}

				
				if (sInstance._DebugLog == true)
				{
					Debug.Log("> Swapped to: " + tCurLangSection._NewTMPFont.name);
				}
			}
		}

	}
	//======================================
	//------ Unity methods
	//======================================
	void							Awake()
	{
		// The first instance to awake wins; a later copy stays in the scene but is disabled and
		// leaves sInstance untouched.
		if (sInstance != null)
		{
			enabled = false;
			Debug.LogError("Duplicate pcFontSwapLibrary object " + K.Unity.GetHierarchicalName(gameObject) + ", diabling");
			return;
		}

		Debug.Log("pcFontSwapLibrary Created! " + K.Unity.GetHierarchicalName(gameObject));
		sInstance = this;
	}

	void							OnDestroy()
	{
		// Only the owning instance clears the field, so destroying a disabled duplicate does not
		// drop the live one.
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	//======================================
	//------ Internal
	//======================================
	protected bool					ShouldIgnore(GameObject inObj, List < GameObject > inIgnoreList)
	{
		if (inIgnoreList == null || inIgnoreList.Count == 0)
		{
			return false;
		}

		for (int i = 0; i < inIgnoreList.Count; i++)
		{
			GameObject tCurIngoreGO = inIgnoreList[i];
			// Null entries are skipped; Unity's equality also treats destroyed objects as null
			// here.
			if (tCurIngoreGO == null)
			{
				continue;
			}

			//Check skip self
			if (inObj == tCurIngoreGO)
			{
				return true;
			}

			//---- Go up parents, should match object heirarchy
			GameObject tCurParent = inObj.transform.parent ? inObj.transform.parent.gameObject : null;
			// Example: with an ignore list of [Panel] and a label at Panel/Row/Label, the label
			// itself is not Panel and its parent Row does not match, but the next parent, Panel,
			// does, so the method returns true. Reaching the root without a match moves on to the
			// next entry.
			while (tCurParent != null)
			{
				if (tCurParent == tCurIngoreGO)
				{
					return true;
				}
				tCurParent = tCurParent.transform.parent ? tCurParent.transform.parent.gameObject : null;
			}
		}

		return false;
	}
}
