/*
 * Float helpers: a ground-plane distance that ignores height, and the mean of a slice of an array.
 */
using UnityEngine;

namespace K
{
	public static class Math
	{
		/// <summary>
		/// The distance on the ground plane, ignoring height.
		/// </summary>
		public static float DistanceXZ(Vector3 inA, Vector3 inB)
		{
			float lX = inA.x - inB.x;
			float lZ = inA.z - inB.z;
			return Mathf.Sqrt(lX * lX + lZ * lZ);
		}

		public static float Average(float[] inValues, int inStart, int inCount)
		{
			// A zero or negative count gives 0, so the division below never divides by zero.
			if (inCount <= 0)
				return 0f;

			float lSum = 0f;
			// Sums inValues[inStart] through inValues[inStart + inCount - 1]; for example
			// {1,2,3,4} with start 1 and count 2 gives (2+3)/2 = 2.5.
			for (int i = inStart; i < inStart + inCount; i++)
				lSum += inValues[i];
			return lSum / inCount;
		}
	}
}
