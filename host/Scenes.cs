using System;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The scenes' part: builds the objects each scene held and wires their fields and events.
	/// </summary>
	public static partial class Scenes
	{
		public static void Install()
		{
			Engine.SceneBuilder = Build;
		}

		public static void Build(string scene)
		{
			switch (scene)
			{
				case "startup": Engine.Build(Startup); break;
				case "level_select": Engine.Build(LevelSelect); break;
				case "procedural_level": Engine.Build(ProceduralLevel); break;
				case "end_cutscene": Engine.Build(EndCutscene); break;
				default: Engine.Log("no scene named " + scene); break;
			}
		}

		/// <summary>
		/// Creates a GameObject under parent with the given components.
		/// </summary>
		public static GameObject Make(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			return go;
		}

		/// <summary>
		/// Creates a UI object (with a RectTransform, so `look` shows it) under parent.
		/// </summary>
		public static GameObject UI(string name, Transform parent)
		{
			GameObject go = Make(name, parent);
			go.AddComponent<RectTransform>();
			return go;
		}

		/// <summary>
		/// Creates a UI text under parent.
		/// </summary>
		public static TMPro.TextMeshProUGUI Text(string name, Transform parent)
		{
			return UI(name, parent).AddComponent<TMPro.TextMeshProUGUI>();
		}
	}
}
