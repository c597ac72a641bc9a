/*
 * Moves every FPSPlayer in the scene onto the ship's spawn point and turns its view toward +X.
 * Start reads Ship.instance, so the Ship must be set up first.
 */
using UnityEngine;

public class PlayerTeleporter : MonoBehaviour 
{
	public static PlayerTeleporter instance;
	private GameObject spawnPointOnShip;

	void Awake() 
	{
		instance = this;
	}

	void Start()
	{
		spawnPointOnShip = Ship.instance.spawnPoint;
	}

	public void TeleportPlayerToShip()
	{
		FPSPlayer[] players = GameObject.FindObjectsOfType(typeof(FPSPlayer)) as FPSPlayer[];
		foreach (FPSPlayer p in players) {
			p.transform.position = spawnPointOnShip.transform.position;
			p.mouseLook.ForceFaceDirection(new Vector3(1, 0, 0));
		}
	}
}
