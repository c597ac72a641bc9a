using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "level_select": not built yet.
		/// </summary>
		static void LevelSelect()
		{
		}
	}
}
