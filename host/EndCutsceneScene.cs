using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "end_cutscene": the closing movie, then back to the title.
		/// </summary>
		static void EndCutscene()
		{
			Make("InputControl").AddComponent<InputControl>();
			GameObject movie = Make("EndCutscene");
			movie.AddComponent<RectTransform>();
			movie.AddComponent<RawImage>();
			ArgonCutscene cutscene = movie.AddComponent<ArgonCutscene>();
			cutscene.movie = new MovieTexture();
			cutscene.levelToLoad = "startup";
		}
	}
}
