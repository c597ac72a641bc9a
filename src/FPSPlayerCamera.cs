/*
 * Eases the camera rig toward a point above the target each frame, using SmoothDamp with a 0.075 s
 * smoothing time. The offset drops from 0.65 to 0.25 while crouched.
 */
using UnityEngine;

public class FPSPlayerCamera : MonoBehaviour {
	
	public FPSMovement fpsMovement;
	
	public Transform camTranslation;
	public Transform target;
	
	Vector3 dampVel;
	
	void LateUpdate () {
		
		Vector3 camTargetPos = target.position;
		camTargetPos.y += fpsMovement.crouched ? 0.25f : 0.65f;
		
		camTranslation.position = Vector3.SmoothDamp(transform.position, camTargetPos, 
			ref dampVel, 0.075f, Mathf.Infinity, Time.deltaTime);
		
	}
	
	public void PainKick () {
		
	}
	
}
