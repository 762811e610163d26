using System.IO;

namespace K
{
	/// <summary>
	/// Thin wrappers over the file API, used for the save slots.
	/// </summary>
	public static class IO
	{
		public static string ReadFromFile(string inPath)
		{
			return File.ReadAllText(inPath);
		}

		public static void SaveToFile(string inPath, string inContents)
		{
			string lFolder = Path.GetDirectoryName(inPath);
			if (!string.IsNullOrEmpty(lFolder))
				Directory.CreateDirectory(lFolder);
			File.WriteAllText(inPath, inContents);
		}

		public static void DeleteFile(string inPath)
		{
			File.Delete(inPath);
		}
	}
}
