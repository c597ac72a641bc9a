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
				default: Engine.Log("scene " + scene + " is not built by the host yet"); break;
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
	}
}
