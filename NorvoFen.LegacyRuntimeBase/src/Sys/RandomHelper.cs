using System;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	/// <summary>
	/// Random numbers for new object IDs and random picks; one shared generator, locked.
	/// </summary>
	public static class RandomHelper
	{
		private static readonly Random Random = new Random();

		/// <summary>
		/// 0 to int.MaxValue minus one.
		/// </summary>
		public static int GetNextRandomNumber()
		{
			lock (Random)
			{
				return Random.Next();
			}
		}

		/// <summary>
		/// minValue inclusive, maxValue exclusive.
		/// </summary>
		public static int GetNextRandomNumber(int minValue, int maxValue)
		{
			lock (Random)
			{
				return Random.Next(minValue, maxValue);
			}
		}
	}
}
