using UnityEngine;

/// <summary>
/// Scene-wide record of the local player and its inventory, filled in by FPSPlayer.Start.
/// </summary>
public class LocalPlayerRegistry : MonoBehaviour
{
	public static LocalPlayerRegistry instance;

	public FPSPlayer player;
	public PlayerInventory inventory;

	void Awake()
	{
		instance = this;
	}
}
