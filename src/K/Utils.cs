using System.Collections.Generic;

namespace K
{
	public static class Utils
	{
		/// <summary>
		/// A random element of the list, or default(T) when it is empty.
		/// </summary>
		public static T ArrayRandomElement<T>(this IList<T> inList)
		{
			if (inList == null || inList.Count == 0)
				return default(T);
			return inList[UnityEngine.Random.Range(0, inList.Count)];
		}
	}
}
