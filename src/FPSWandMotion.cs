/*
 * Copies the camera's position and rotation onto this object after each frame's movement, so the
 * wand stays locked to the view.
 */
using UnityEngine;

public class FPSWandMotion : MonoBehaviour {
	
	public Transform cameraTransform;

	public float yawBlendTime = 1.01f;
	public float yawSpeed = 5f;
	public float yawDeltaLimit = 5f;
	
	Vector3 finalAngles;
	
	public float yawVel;

	void LateUpdate () {

		transform.position = cameraTransform.position;
		transform.rotation = cameraTransform.rotation;
	}
	
}
