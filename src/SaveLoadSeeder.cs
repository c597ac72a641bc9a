using UnityEngine;

public class SaveLoadSeeder : MonoBehaviour 
{
	/// <summary>
	/// Makes sure one SaveLoad exists; the new component persists across scenes and this seeder
	/// removes itself.
	/// </summary>
	void Awake()
	{
		// If I don't exist
		if (SaveLoad.instance == null)
		{
			// Create a SaveLoad and then delete myself
			// This will ensure there can only ever be 1
			gameObject.AddComponent<SaveLoad>();
			Destroy(this);
		}
	}
}
