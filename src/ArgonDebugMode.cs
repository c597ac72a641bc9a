using UnityEngine;

/// <summary>
/// Developer switches, both off in a normal game: developing unlocks the ship door and silences the
/// music in the editor; godMode lets the time of day be scrubbed and keeps the wand from firing.
/// </summary>
public class ArgonDebugMode : MonoBehaviour
{
	public static ArgonDebugMode instance;

	public bool developing;
	public bool godMode;

	void Awake()
	{
		instance = this;
	}
}
