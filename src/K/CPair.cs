using System;

namespace K
{
	/// <summary>
	/// A pair kept as public fields, so JsonUtility saves both.
	/// </summary>
	[Serializable]
	public class CPair<T1, T2>
	{
		public T1 First;
		public T2 Second;

		public CPair() { }

		public CPair(T1 inFirst, T2 inSecond)
		{
			First = inFirst;
			Second = inSecond;
		}
	}
}
