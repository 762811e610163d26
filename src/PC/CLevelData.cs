using System;

namespace PC
{
	/// <summary>
	/// The per-level save record, kept in pcPersistentData._Levels and looked up by _LevelID.
	/// </summary>
	[Serializable]
	public class CLevelData
	{
		public string _LevelID;
		public bool _IsBeaten;
		public bool _IsTutorial;
		public int _PlayedTimesCount;
		public int _StarsEarned;
		public int _StarsAvailable;
	}
}
