/*
 * Turns CSV text, either raw or from a TextAsset, into a header list and an array of row
 * dictionaries keyed by those headers. IsReady turns true only after a parse finishes without
 * throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace K
{

	[Serializable]
	public class CCsvLoader
	{
		[UnityEngine.SerializeField]
		protected bool _IsReady;

		public bool IsReady { get { return _IsReady; } }

		// Result/data, array of key -> value structs for your table!
		[UnityEngine.SerializeField]
		public List<string> _Headers = new List<string>();

		[UnityEngine.SerializeField]
		public Dictionary<string, string>[] _Data;

		// Load from plaintext
		public void LoadFromText(string inText)
		{
			ParseCSV(inText);
			_IsReady = true;
		}

		// Load from Unity Asset
		public void LoadFromTextAsset(TextAsset inTextAsset)
		{
			ParseCSV(inTextAsset.text);
			_IsReady = true;
		}

		protected void ParseCSV(string inText)
		{
			string[][] grid = CsvParser2.Parse(inText);

			// First grab the headers!
			_Headers.Clear();
			for (int i = 0; i < grid[0].Length; i++)
			{
				_Headers.Add(grid[0][i]);
			}

			// Then create dataset
			_Data = new Dictionary<string, string>[grid.Length - 1];
			// Grid row 0 holds the headers, so grid row i lands in _Data[i - 1], and a header-only
			// text gives an empty array.
			for (int i = 1; i < grid.Length; i++)
			{
				Dictionary<string, string> data = new Dictionary<string, string>();
				for (int j = 0; j < _Headers.Count; j++)
				{
					// Each row needs at least as many cells as there are headers, because extra
					// cells are ignored and a repeated header makes Add throw.
					data.Add(_Headers[j], grid[i][j]);
				}
				_Data[i - 1] = data;
			}
		}
	}

}
