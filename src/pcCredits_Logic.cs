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
		// Holds both cases so Contains matches either, e.g. "WOM" becomes "womWOM".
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
		while (this._LettersContainer.transform.childCount > 0)
		{
			// DestroyImmediate is needed so childCount drops inside the loop; also usable from the
			// context menu in the editor.
			Object.DestroyImmediate(this._LettersContainer.transform.GetChild(0).gameObject);
		}
	}

	[ContextMenu("Generate Letters ")]
	protected void GenerateLetters()
	{
		this.ClearLetters();
		string text = this._CreditsFile.text;
		int num = 0;
		int num2 = 0;
		// Splits on '\n' only; a trailing '\r' from CRLF is skipped per character below.
		string[] array = text.Split('\n', System.StringSplitOptions.None);
		for (int i = 0; i < array.Length; i++)
		{
			string text2 = array[i];
			// Removes a "(http...)" part up to the next ')'. Only when it is not at index 0. A
			// missing ')' gives -1 and makes Remove throw.
			int num3 = text2.IndexOf("(http");
			if (num3 > 0)
			{
				int num4 = text2.IndexOf(")", num3);
				text2 = text2.Remove(num3, num4 - num3 + 1);
			}
			Debug.Log("Processing line: " + text2);
			// Checked longest prefix first; "###" is the largest heading, H1, drawn at 3x size.
			if (text2.StartsWith("###"))
			{
				this._LineSizeMultiplier = 3f;
				this._LineHeader = 1;
				text2 = text2.Substring(3);
			}
			else if (text2.StartsWith("##"))
			{
				this._LineSizeMultiplier = 2.25f;
				this._LineHeader = 2;
				text2 = text2.Substring(2);
			}
			else if (text2.StartsWith("#"))
			{
				this._LineSizeMultiplier = 1.5f;
				this._LineHeader = 3;
				text2 = text2.Substring(1);
			}
			else
			{
				this._LineHeader = 0;
				this._LineSizeMultiplier = 1f;
			}
			text2 = text2.TrimStart();
			this._LineLength = text2.Length;
			string text3 = text2;
			for (int j = 0; j < text3.Length; j++)
			{
				char inChar = text3[j];
				switch (inChar)
				{
				case '\n':
				case '\r':
					break;
				case '\t':
					break;
				default:
					this.SpawnLetter(inChar, num, num2);
					break;
				}
				// The column advances even for skipped characters and ones with no prefab, so
				// spaces and tabs leave gaps; a tab counts as one column, not _TabSpacing.
				num++;
			}
			num = 0;
			num2++;
		}
	}

	protected void SpawnLetter(char inChar, int inX, int inY)
	{
		GameObject gameObject = null;
		foreach (GameObject gameObject2 in this._LetterPrefabs)
		{
			if (gameObject2.name == "alp_" + inChar.ToString().ToUpper())
			{
				gameObject = gameObject2;
				break;
			}
			if (gameObject2.name == "num_" + inChar.ToString())
			{
				gameObject = gameObject2;
				break;
			}
			if (gameObject2.name == "!" && inChar == '!')
			{
				gameObject = gameObject2;
				break;
			}
		}
		if (gameObject)
		{
			// Centres the line: with length 10, column 0 moves to -5. Integer division pulls odd
			// lengths left.
			inX -= this._LineLength / 2;
			float num = this._StartPoint.transform.position.x + (float)inX * this._LetterSpacingX * this._LineSizeMultiplier;
			// Rows go along -Z. Row spacing does not grow with heading size, so big headings can
			// overlap the rows next to them.
			float num2 = this._StartPoint.transform.position.z - (float)inY * this._LetterSpacingY;
			float y = this._StartPoint.transform.position.y;
			if (inChar == 'i' || inChar == 'I')
			{
				// Narrow 'I' is nudged right and wide 'W' left, to even out the visual spacing.
				num += this._LineSizeMultiplier * this._LetterSpacingX * 0.2f;
			}
			if (inChar == 'w' || inChar == 'W')
			{
				num -= this._LineSizeMultiplier * this._LetterSpacingX * 0.3f;
			}
			GameObject gameObject3 = Object.Instantiate<GameObject>(gameObject, new Vector3(num, y, num2), Quaternion.identity);
			gameObject3.transform.SetParent(this._LettersContainer.transform);
			Vector3 localScale = gameObject3.transform.localScale * this._LetterScale * this._LineSizeMultiplier;
			gameObject3.transform.localScale = localScale;
			// Rotated 180° around Y so the letters face the other way.
			gameObject3.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			MeshRenderer component = gameObject3.GetComponent<MeshRenderer>();
			if (component)
			{
				if (this._LineHeader == 1)
				{
					component.material = this._LetterMaterialH1;
				}
				else if (this._LineHeader == 2)
				{
					component.material = this._LetterMaterialH2;
				}
				else if (this._LineHeader == 3)
				{
					component.material = this._LetterMaterialH3;
				}
				else
				{
					component.material = this._LetterMaterial;
				}
			}
			if (this._OverrideLetterMass)
			{
				Rigidbody component2 = gameObject3.GetComponent<Rigidbody>();
				if (component2)
				{
					switch (this._LineHeader)
					{
					case 3:
						component2.mass = this._LetterMass_H3;
						break;
					case 2:
						component2.mass = this._LetterMass_H2;
						break;
					default:
						if (this._LineHeader == 1)
						{
							component2.mass = this._LetterMass_H1;
						}
						else
						{
							component2.mass = this._LetterMass;
						}
						break;
					}
				}
			}
			// Only H1 and H2 letters in _SprayableLetters become sprayable.
			if (this._AddSprayableToBigLetters && this._SprayableLetters.Contains(inChar) && (this._LineHeader == 1 || this._LineHeader == 2))
			{
				pcSprayable pcSprayable = gameObject3.AddComponent<pcSprayable>();
				pcSprayable._BlobsNeededToClean = this._SprayableBlobsNeeded;
			}
		}
	}

	public void ShowFontLicenseScreen()
	{
		this._FontLicenseScreen.gameObject.SetActive(true);
	}
}
