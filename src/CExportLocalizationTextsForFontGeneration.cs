/*
 * Holds inspector settings for building a font's character set: a localizer prefab, the source
 * text files, the languages left out of the combined European text, and extra symbols to include.
 */
using System.Collections.Generic;
using UnityEngine;

public class CExportLocalizationTextsForFontGeneration : MonoBehaviour
{
    public  pcLocalizer      _LocalizerPrefab;
    public  List<TextAsset> _SourceFiles;

    [Header("Euro Texts")]
    public bool _ExportCombinedEuroTexts = true;
    public List<string> _EuroTextsExclude = new List<string> { "simplifiedchinese", "traditionalchinese", "japanese", "korean"};

    [Multiline]
    public       string       _AddExtraCharacters = "1234567890!@#$%^&*()-_=+,.<>/?'\":;{}[]`~";

    string _Characters = "";
}
