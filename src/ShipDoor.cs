/*
 * Gates leaving the level: TryLeaveLevel fails with a notice while the door is locked or the
 * ship's furnace is off, otherwise disables the door interactable and marks the level complete.
 */
using UnityEngine;

public class ShipDoor : MonoBehaviour 
{
	public static ShipDoor instance;
	public Ship ship;
	private InteractableItem interactable;
	private bool doorLocked = true;

	void Awake()
	{
		instance = this;
		doorLocked = true;
	}

	void Start()
	{
		interactable = gameObject.GetComponent<InteractableItem>();
		// Development mode starts with the door unlocked.
		if(ArgonDebugMode.instance.developing)
		{
			UnlockDoor();
		}
	}

	public void TryLeaveLevel()
	{
		if(doorLocked)
		{
			HUDNotifications.instance.AddMessage("Cannot leave. You have unfinished business here.", false);
			return;
		}
		
		if(!ship.furnaceOn)
		{
			HUDNotifications.instance.AddMessage("Ship not powered. Add 1 Ship Fuel to furnace.", false);
			return;
		}
		interactable.enabled = false;
		ArgonMain.instance.levelComplete = true;
	}

	public void LockDoor()
	{
		doorLocked = true;
	}

	public void UnlockDoor()
	{
		doorLocked = false;
	}
}
