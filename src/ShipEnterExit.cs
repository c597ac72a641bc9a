using UnityEngine;

public class ShipEnterExit : MonoBehaviour {

	// Script hooked up to the helm trigger volume. Handles transitioning FPS player to ship, and back
	private GameObject fps_camera_obj;
	private GameObject fps_player_obj;
	private GameObject fps_weapons_obj;
	private FPSMovement fpsMovement;
	public GameObject mainCamera;
	public GameObject jetCamera; // The FX wave cam

	public GameObject shipMain;
	public GameObject accessories; // GameObject that holds display for UI/cockpit/overlay
	public bool shipOccupied;
	public bool canEnterShip;
	private Transform camTransform;
	
	// Use this for initialization
	void Start () {
		camTransform = Camera.main.transform;
		fps_camera_obj = GameObject.Find("!!!FPS Camera");
		fps_player_obj = GameObject.Find("!!!FPS Player");
		fps_weapons_obj = GameObject.Find("!!!FPS Weapons");
		fpsMovement = fps_player_obj.GetComponent<FPSMovement>();
	}
	
	// Detect if player can enter the ship
	// Toggle ship stuff
	void OnTriggerEnter (Collider other) {
    if (!shipOccupied && other.gameObject.tag == "Player")
			canEnterShip = true;
	}
	
	void OnTriggerExit (Collider other) {
		if (other.gameObject.tag == "Player")
			canEnterShip = false;
	}

	/// <summary>
	/// Entry is allowed only while the camera faces the helm within about 37 degrees (dot above
	/// 0.8).
	/// </summary>
	void OnTriggerStay (Collider other) {
		Vector3 targetDir = gameObject.transform.position - camTransform.position;
		float dot = Vector3.Dot(camTransform.forward, targetDir.normalized);
		canEnterShip = (!shipOccupied && dot > 0.8f);
	}

	// Determines whether to disable or enable fps player/camera/weaponcam
	public void TogglePlayer(bool active) {

		if (active) {
			// Get position of where we want to move the fps player prefab to
			Vector3 playerPos = transform.position;
			playerPos += new Vector3 (0, 3, 0);
			playerPos += transform.forward * -2f;

			// Move to new position
			fps_player_obj.transform.position = playerPos;

			Vector3 x = Vector3.forward;
			Vector3 y = transform.position - playerPos;
			
			// Ignore elevation when turning
			x.y = 0;
			y.y = 0;

			ToggleTargetCam targetCam = mainCamera.GetComponent<ToggleTargetCam>();
			targetCam.target = ToggleTargetCam.TargetCameraEnum.FPS;

			fps_player_obj.transform.parent = null;
		} else {
			// While piloting, the player is parented to the ship at its origin, made kinematic and
			// loses terrain collision.
			fps_player_obj.transform.parent = shipMain.transform;
			fps_player_obj.transform.localPosition = new Vector3(0, 0, 0);
			fps_player_obj.transform.localRotation = Quaternion.identity;
			canEnterShip = false;
		}
		
		fps_camera_obj.SetActive(active);
		fps_weapons_obj.SetActive(active);
		fpsMovement.inVehicle = !active;
		// The exit delay is reset on every toggle, both entering and leaving.
		fpsMovement.exitVehicleDelay = 1f;

		// Toggle fps player collide scripts
		Rigidbody fps_rigidbody = fps_player_obj.GetComponent<Rigidbody>();
		fps_rigidbody.isKinematic = (!active);
		TerrainCollisionGenerator fps_terraincollider = fps_player_obj.GetComponent<TerrainCollisionGenerator>();
		fps_terraincollider.enabled = (active);
	}

	public void ToggleShip(bool active) {
		if (active) {
			ToggleTargetCam targetCam = mainCamera.GetComponent<ToggleTargetCam>();
			targetCam.target = ToggleTargetCam.TargetCameraEnum.SHIP;
		} 
		
		// The helm must sit under an AITarget object; the ship is a target only while occupied.
		AITarget seaMonsterTarget = gameObject.GetComponentInParent(typeof(AITarget)) as AITarget;
		seaMonsterTarget.targetActive = active;

		accessories.SetActive(active);

		// Gravity is off while piloting, so lift input alone holds altitude.
		shipMain.GetComponent<Rigidbody>().useGravity = !(active); // Sub can float
		shipMain.GetComponent<ShipGyro>().flying = active;
		shipMain.GetComponent<ShipController>().enabled = active;		
		shipOccupied = active;
		jetCamera.transform.position = transform.position;
		jetCamera.transform.rotation = transform.rotation;
		jetCamera.SetActive(active);
	}

	// Custom SignedAngle function
	float SignedAngle(Vector3 from, Vector3 to) {
		float angle = Vector3.Angle(from, to);
		// The sign comes from the y of the cross product, so the angle is signed about the world
		// up axis.
		return (angle * Mathf.Sign(Vector3.Cross(from, to).y));
	}
}
