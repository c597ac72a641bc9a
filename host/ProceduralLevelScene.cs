using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "procedural_level": not built yet.
		/// </summary>
		static void ProceduralLevel()
		{
		}
	}
}
