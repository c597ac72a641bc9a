using UnityEngine;

public class ShipGun : MonoBehaviour {

	public GameObject gunMount;
	public F3DFXController fxController;
	private bool isFiring;
    private InputControl input;
	Vector3 aimTarget;

	// Use this for initialization
	void Start () {
        input = InputControl.instance;
	}
	
	// Update is called once per frame
	void Update () {
		// The gun aims 20 units along the mount parent's forward at the mount's own height, so it
		// stays level.
		aimTarget = gunMount.transform.position + (gunMount.transform.parent.forward * 20);
		aimTarget.y = gunMount.transform.position.y;
		gunMount.transform.LookAt(aimTarget);

		// Toggle between fire particle on/off
		if (!isFiring && input.fireHold) {
			isFiring = true;
			fxController.Fire();
		}
		if (isFiring && !input.fireHold) {
			isFiring = false;
			fxController.Stop();
		}

	}
}
