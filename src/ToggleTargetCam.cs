using UnityEngine;

/// <summary>
/// On the main camera: each frame it takes the position and rotation of the camera object chosen by
/// target (the player's view, the ship camera or the level-done camera).
/// </summary>
public class ToggleTargetCam : MonoBehaviour
{
	public enum TargetCameraEnum
	{
		FPS,
		SHIP,
		LEVELDONE
	}

	public TargetCameraEnum target;
	public GameObject fpsCam;
	public GameObject shipCam;
	public GameObject levelDoneCam;

	void LateUpdate()
	{
		GameObject cam = fpsCam;
		if (target == TargetCameraEnum.SHIP)
		{
			cam = shipCam;
		}
		else if (target == TargetCameraEnum.LEVELDONE)
		{
			cam = levelDoneCam;
		}
		// The player's view is only set once the player has spawned.
		if (cam == null)
		{
			return;
		}
		transform.position = cam.transform.position;
		transform.rotation = cam.transform.rotation;
	}
}
