using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "end_cutscene": not built yet.
		/// </summary>
		static void EndCutscene()
		{
		}
	}
}
