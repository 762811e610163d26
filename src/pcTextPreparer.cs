/*
 * Singleton that turns raw strings into display text. Prepare localizes through pcLocalizer when
 * it is ready, then PrepareNoLocalize applies each _ReplaceStrings entry and fills the
 * {PlayerUserName} token with the player's user name. The array and list overloads rewrite their
 * argument in place and return it. AdjustArabicMultilineText separately re-breaks wrapped
 * TextMeshPro text into explicit lines.
 */
using K;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Runs before pcSubtitleLinesLibrary (-790) in Unity's script execution order.
/// </summary>
[DefaultExecutionOrder(-795)]
public class pcTextPreparer : MonoBehaviour
{

    public static pcTextPreparer sInstance;
    public static pcTextPreparer Get()
    {
        if (sInstance == null)
        {
            sInstance = FindObjectOfType<pcTextPreparer>();
        }
        return sInstance;
    }

    public bool _DontDestroyOnLoad = true;

    [Header("General Settings")]

    public Dictionary<string, string> _ReplaceStrings = new Dictionary<string, string>();
    
    public virtual void Awake()
    {
        if (sInstance != null && sInstance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        sInstance = this;
        if (_DontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
        Debug.Log("CTextPreparer Awakes!");
    }

    public void ReplaceStrings(ref string ioStr)
    {
        // Replacements run one after another in dictionary order, so a later key can also match
        // text produced by an earlier replacement.
        foreach (string key in _ReplaceStrings.Keys)
        {
            ioStr = ioStr.Replace(key, _ReplaceStrings[key]);
        }
    }

    public virtual void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
    

    public virtual string Prepare(string inText, string inLocalizationGroup)
    {
        if (pcLocalizer.IsReady())
        {
            inText = pcLocalizer.GetLine(inLocalizationGroup, inText);
        }
        else
        {
            Debug.LogError("Trying to preapre string but localizer is not ready: " + inText);
        }
        return PrepareNoLocalize(inText);
    }

    public virtual string PrepareNoLocalize(string inText)
    {
        ReplaceStrings( ref inText );

        inText = inText.Replace("{PlayerUserName}", pcEngineObject.Instance.GetPlayerUserName());

        if (pcLocalizer.Instance)
        {
            pcLocalizer.Instance.IsArabic();
        }

        return inText;
    }

    public string[] Prepare(string[] inText, string inLocalizationGroup)
    {
        for (int i = 0; i < inText.Length; ++i)
        {
            inText[i] = Prepare(inText[i], inLocalizationGroup);
        }
        return inText;
    }

    public List<string> Prepare(List<string> inText, string inLocalizationGroup)
    {
        for (int i = 0; i < inText.Count; ++i)
        {
            inText[i] = Prepare(inText[i], inLocalizationGroup);
        }
        return inText;
    }

    public List<string> PrepareNoLocalize(List<string> inText)
    {
        for (int i = 0; i < inText.Count; ++i)
        {
            inText[i] = PrepareNoLocalize(inText[i]);
        }
        return inText;
    }

    protected string Capitalize(string inStr, bool inUppercase)
    {
        if (string.IsNullOrEmpty(inStr))
        {
            return string.Empty;
        }
        // Only the first character changes; for example, Capitalize("hello", true) gives Hello.
        // Null or empty input returns an empty string.
        return (inUppercase ? char.ToUpper(inStr[0]) : char.ToLower(inStr[0])) + inStr.Substring(1);
    }

    public static void AdjustArabicMultilineText(TMP_Text inTMPro, bool inForceEvenIfNotWrapping = false)
    {
        // Short tooltip or other such text that doesn't need to be multiline
        if( ! inForceEvenIfNotWrapping && inTMPro.enableWordWrapping == false)
        {
            // Unwrapped text is treated as single-line and kept unless the caller forces the
            // adjustment.
            return;
        }

        inTMPro.enableWordWrapping = true;

        // Wrapping is switched on and the mesh rebuilt so that textInfo.lineCount reflects how
        // TextMeshPro wraps the text.
        inTMPro.ForceMeshUpdate(false, false);
        if( inTMPro.textInfo == null )
        {
            return;
        }
        int count = inTMPro.textInfo.lineCount;
        if( count <= 1)
        {
            return;
        }
        inTMPro.enableWordWrapping = false;

        // Try a simple estimation
        int charsPerLine = Mathf.FloorToInt(inTMPro.text.Length / count);

        List<string> lines = new List<string>();
        int currentLineLen = 0;
        bool lookForSpace = false;
        int lastLineEnd = inTMPro.text.Length;
        // Scans from the end. Once charsPerLine characters have passed, it splits at the next
        // space found going backwards, and that space stays at the start of the piece. The counter
        // restarts at the threshold rather than at the split.
        for (int i = inTMPro.text.Length - 1; i >= 0; --i)
        {
            if (currentLineLen >= charsPerLine)
            {
                lookForSpace = true;
                currentLineLen = 0;
            }

            if (lookForSpace && inTMPro.text[i] == ' ')
            {

                lookForSpace = false;
                lines.Add(inTMPro.text.Substring(i, lastLineEnd - i));
                lastLineEnd = i;
            }

            ++currentLineLen;
        }
        // Whatever remains at the start of the text becomes the last piece.
        if (lastLineEnd > 0)
        {
            lines.Add(inTMPro.text.Substring(0, lastLineEnd));
        }

        // Pieces were collected from the end backwards, so the joined text puts the text's ending
        // on the first line and its beginning on the last.
        inTMPro.text = string.Join("\n", lines.ToArray());
    }
}
