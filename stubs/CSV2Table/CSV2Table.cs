// Stand-in for the CSV2Table asset: the CSV parser (handed to CsvHelper) and the table class code generator of its demo.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;

/// <summary>RFC 4180 CSV: quoted fields, doubled quotes, commas and line breaks inside quotes, CRLF or LF line ends. Blank lines are skipped; bad data is read as it stands.</summary>
public class CsvParser2
{
	static readonly CsvConfiguration sConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
	{
		HasHeaderRecord = false,
		Mode = CsvMode.RFC4180,
		BadDataFound = null,
		MissingFieldFound = null,
	};

	public static string[][] Parse(string inText)
	{
		List<string[]> rows = new List<string[]>();
		using (CsvParser parser = new CsvParser(new StringReader(inText), sConfig))
			while (parser.Read()) rows.Add(parser.Record);
		return rows.ToArray();
	}
}

/// <summary>Writes the C# source of a table class for a CSV: a Row class with one string field per header column, and a Load that fills the rows.</summary>
public class TableCodeGen
{
	public static string Generate(string inCsvText, string inClassName)
	{
		string[][] grid = CsvParser2.Parse(inCsvText);
		string[] header = grid.Length > 0 ? grid[0] : new string[0];
		string[] fields = new string[header.Length];
		for (int i = 0; i < header.Length; i++) fields[i] = FieldName(header[i], i);

		StringBuilder sb = new StringBuilder();
		sb.Append("using System.Collections.Generic;\n\n");
		sb.Append("public class ").Append(inClassName).Append("\n{\n");
		sb.Append("\tpublic class Row\n\t{\n");
		foreach (string f in fields) sb.Append("\t\tpublic string ").Append(f).Append(";\n");
		sb.Append("\t}\n\n");
		sb.Append("\tpublic List<Row> rows = new List<Row>();\n\n");
		sb.Append("\tpublic void Load(string inCsvText)\n\t{\n");
		sb.Append("\t\trows.Clear();\n");
		sb.Append("\t\tstring[][] grid = CsvParser2.Parse(inCsvText);\n");
		sb.Append("\t\tfor (int i = 1; i < grid.Length; i++)\n\t\t{\n");
		sb.Append("\t\t\tRow row = new Row();\n");
		for (int i = 0; i < fields.Length; i++)
			sb.Append("\t\t\tif (grid[i].Length > ").Append(i).Append(") row.").Append(fields[i]).Append(" = grid[i][").Append(i).Append("];\n");
		sb.Append("\t\t\trows.Add(row);\n");
		sb.Append("\t\t}\n\t}\n}\n");
		return sb.ToString();
	}

	/// <summary>The header made an identifier: letters, digits and underscores; a leading digit gets an underscore; an empty one becomes ColumnN.</summary>
	static string FieldName(string inHeader, int inIndex)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in inHeader.Trim()) sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
		if (sb.Length == 0) return "Column" + inIndex;
		if (char.IsDigit(sb[0])) sb.Insert(0, '_');
		return sb.ToString();
	}
}
