using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "startup": the singletons every scene of the game expects.
		/// </summary>
		static void Startup()
		{
			Make("InputControl").AddComponent<InputControl>();
			Make("SaveLoad").AddComponent<SaveLoadSeeder>();
			Make("Settings").AddComponent<ArgonSettingsSeeder>();
		}
	}
}
