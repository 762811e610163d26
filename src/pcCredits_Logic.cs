/*
 * Builds the credits as physical 3D letters from a text file. An inline "(http…)" link is cut from
 * each line. A leading "###", "##" or "#" sets the line's header level, size and material. Each
 * character with a matching prefab is instantiated under a container on a grid that is centred per
 * line. Letters can get a mass per header level, and chosen letters on the two largest header
 * levels get a sprayable component.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcCredits_Logic : MonoBehaviour
{
	public bool _GenerateLettersOnStart;

	public TextAsset _CreditsFile;

	public TextAsset _CreditsFile_NintendoSwitch;

	public GameObject _StartPoint;

	public GameObject _LettersContainer;

	public float _LetterSpacingX = 0.5f;

	public float _LetterSpacingY = 0.5f;

	public int _TabSpacing = 3;

	public float _LetterScale = 1f;

	public float _LetterMass = 5f;

	public float _LetterMass_H3 = 10f;

	public float _LetterMass_H2 = 12f;

	public float _LetterMass_H1 = 15f;

	[Header("LEtter Prefabs")]
	public List<GameObject> _LetterPrefabs;

	public Material _LetterMaterial;

	public Material _LetterMaterialH1;

	public Material _LetterMaterialH2;

	public Material _LetterMaterialH3;

	[Header("Letter Mass")]
	public bool _OverrideLetterMass;

	[Header("Letter Sprayables")]
	public bool _AddSprayableToBigLetters = true;

	public string _SprayableLetters = "WOM";

	public int _SprayableBlobsNeeded = 7;

	protected int _LineHeader;

	protected int _LineLength;

	protected float _LineSizeMultiplier = 1f;

	[Header("Font License Screen")]
	public GameObject _FontLicenseScreen;

	private void Awake()
	{
		if (_FontLicenseScreen)
		{
			_FontLicenseScreen.gameObject.SetActive(false);
		}
		// Holding both cases lets the Contains test in SpawnLetter match either case; for example,
		// "WOM" becomes "womWOM".
		this._SprayableLetters = this._SprayableLetters.ToLower() + this._SprayableLetters.ToUpper();
		if (this._GenerateLettersOnStart)
		{
			this.GenerateLetters();
		}
	}

	protected void OnDestroy()
	{
	}

	private void Start()
	{
	}

	[ContextMenu("ClearLetters ")]
	protected void ClearLetters()
	{
		// DestroyImmediate removes the child at once, so index 0 is a new child on each pass. With
		// a deferred Destroy, childCount would not drop and the loop would never end.
		while (this._LettersContainer.transform.childCount > 0)
		{
			Object.DestroyImmediate(this._LettersContainer.transform.GetChild(0).gameObject);
		}
	}

	[ContextMenu("Generate Letters ")]
	protected void GenerateLetters()
	{
		this.ClearLetters();
		string creditsText = this._CreditsFile.text;
		int column = 0;
		int row = 0;
		// Splitting on '\n' alone leaves a trailing '\r' on CRLF text, which the character loop
		// skips.
		string[] lines = creditsText.Split('\n', System.StringSplitOptions.None);
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			int urlStart = line.IndexOf("(http");
			// Everything from "(http" to the next ")" is removed, including both brackets. A link
			// that starts at column 0 is kept, because the test is > 0.
			if (urlStart > 0)
			{
				int urlEnd = line.IndexOf(")", urlStart);
				line = line.Remove(urlStart, urlEnd - urlStart + 1);
			}
			Debug.Log("Processing line: " + line);
			// "###" is tested before "##" and "#" because the shorter prefixes would also match
			// the longer ones.
			if (line.StartsWith("###"))
			{
				this._LineSizeMultiplier = 3f;
				this._LineHeader = 1;
				line = line.Substring(3);
			}
			else if (line.StartsWith("##"))
			{
				this._LineSizeMultiplier = 2.25f;
				this._LineHeader = 2;
				line = line.Substring(2);
			}
			else if (line.StartsWith("#"))
			{
				this._LineSizeMultiplier = 1.5f;
				this._LineHeader = 3;
				line = line.Substring(1);
			}
			else
			{
				this._LineHeader = 0;
				this._LineSizeMultiplier = 1f;
			}
			line = line.TrimStart();
			this._LineLength = line.Length;
			// The column advances for every character, including skipped tabs and spaces that have
			// no prefab, so gaps keep their width.
			for (int j = 0; j < line.Length; j++)
			{
				char inChar = line[j];
				switch (inChar)
				{
				case '\n':
				case '\r':
					break;
				case '\t':
					break;
				default:
					this.SpawnLetter(inChar, column, row);
					break;
				}
				column++;
			}
			column = 0;
			row++;
		}
	}

	protected void SpawnLetter(char inChar, int inX, int inY)
	{
		GameObject letterPrefab = null;
		foreach (GameObject prefab in this._LetterPrefabs)
		{
			// Letters match either case through "alp_" plus the upper-case character, digits
			// through "num_" plus the digit, and '!' through a prefab named "!". Any other
			// character spawns nothing.
			if (prefab.name == "alp_" + inChar.ToString().ToUpper())
			{
				letterPrefab = prefab;
				break;
			}
			if (prefab.name == "num_" + inChar.ToString())
			{
				letterPrefab = prefab;
				break;
			}
			if (prefab.name == "!" && inChar == '!')
			{
				letterPrefab = prefab;
				break;
			}
		}
		if (letterPrefab)
		{
			// Centres the line on the start point: with _LineLength 10, column 0 becomes -5 and
			// column 9 becomes 4 (integer division).
			inX -= this._LineLength / 2;
			float x = this._StartPoint.transform.position.x + inX * this._LetterSpacingX * this._LineSizeMultiplier;
			// Rows step along -z without the size multiplier, so header rows are spaced like body
			// rows.
			float z = this._StartPoint.transform.position.z - inY * this._LetterSpacingY;
			float y = this._StartPoint.transform.position.y;
			// Nudges the narrow 'i' right and the wide 'w' left by a fraction of the scaled
			// spacing.
			if (inChar == 'i' || inChar == 'I')
			{
				x += this._LineSizeMultiplier * this._LetterSpacingX * 0.2f;
			}
			if (inChar == 'w' || inChar == 'W')
			{
				x -= this._LineSizeMultiplier * this._LetterSpacingX * 0.3f;
			}
			GameObject letter = Object.Instantiate<GameObject>(letterPrefab, new Vector3(x, y, z), Quaternion.identity);
			letter.transform.SetParent(this._LettersContainer.transform);
			Vector3 localScale = letter.transform.localScale * this._LetterScale * this._LineSizeMultiplier;
			letter.transform.localScale = localScale;
			letter.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			MeshRenderer letterRenderer = letter.GetComponent<MeshRenderer>();
			if (letterRenderer)
			{
				if (this._LineHeader == 1)
				{
					letterRenderer.material = this._LetterMaterialH1;
				}
				else if (this._LineHeader == 2)
				{
					letterRenderer.material = this._LetterMaterialH2;
				}
				else if (this._LineHeader == 3)
				{
					letterRenderer.material = this._LetterMaterialH3;
				}
				else
				{
					letterRenderer.material = this._LetterMaterial;
				}
			}
			if (this._OverrideLetterMass)
			{
				Rigidbody letterBody = letter.GetComponent<Rigidbody>();
				if (letterBody)
				{
					switch (this._LineHeader)
					{
					case 3:
						letterBody.mass = this._LetterMass_H3;
						break;
					case 2:
						letterBody.mass = this._LetterMass_H2;
						break;
					default:
						if (this._LineHeader == 1)
						{
							letterBody.mass = this._LetterMass_H1;
						}
						else
						{
							letterBody.mass = this._LetterMass;
						}
						break;
					}
				}
			}
			// Only "###" and "##" lines qualify. An 'O' on a "###" line gets a pcSprayable that
			// needs _SprayableBlobsNeeded blobs, but the same 'O' on a "#" line does not.
			if (this._AddSprayableToBigLetters && this._SprayableLetters.Contains(inChar) && (this._LineHeader == 1 || this._LineHeader == 2))
			{
				pcSprayable sprayable = letter.AddComponent<pcSprayable>();
				sprayable._BlobsNeededToClean = this._SprayableBlobsNeeded;
			}
		}
	}

	public void ShowFontLicenseScreen()
	{
		this._FontLicenseScreen.gameObject.SetActive(true);
	}
}
