using System.Collections.Generic;

namespace radium
{
	/// <summary>
	/// Helpers for lists.
	/// </summary>
	public static class ListTools
	{
		/// <summary>
		/// Shuffles the list in place (Fisher-Yates). The same seed always gives the same order.
		/// </summary>
		public static void Shuffle<T>(List<T> list, int seed)
		{
			System.Random rand = new System.Random(seed);
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = rand.Next(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
