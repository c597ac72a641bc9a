/*
 * Third-person chase camera with five framing presets chosen from the directional select inputs.
 * Update switches camState and eases the look-at point's local offset and the follow distance
 * toward the preset. LateUpdate swings a desired transform around the look-at point with damped
 * yaw and height. It then casts a ray from the look-at point toward that transform and moves the
 * real camera in front of any hit, so terrain or colliders do not block the view. Both transforms
 * finally face the look-at point.
 */
using UnityEngine;

public class ThirdPersonCam : MonoBehaviour{
	public TerrainManager terrain;
	public Transform lookAt;
	public Transform desired;
	public LayerMask collisionMask = 1;
	
	public float distance = 10f;
	public float height = 5f;
	public float heightDamping = 2f;
	public float rotationDamping = 3f; 
	private float correctionSmooth = 20;
	private float camStateDamping = 10;
	
	private Transform xform;
	
	private TotalRayCastHit ray_hit = new TotalRayCastHit();
	
	float base_distance;
	float base_height;
	
	float timeSinceClear;
	
	Vector3 base_lookat;
	
	QuadJetCameraState camState;
	float lookAngle;
	
	InputControl input;
	
	void Start(){
		base_distance = distance;
		base_height = height;
		base_lookat = lookAt.localPosition;
		xform = GetComponent<Transform>();
		terrain = TerrainManager.instance;
		input = InputControl.instance;
		camState = QuadJetCameraState.CENTER;
	}
	
	void Update(){
		// Pressing the direction opposite the current preset returns to CENTER; otherwise the
		// camera switches to that preset. For example, ABOVE plus select down gives CENTER, while
		// CENTER plus select down gives BELOW.
		if(input.selectDownPress){
			if(camState == QuadJetCameraState.ABOVE){
				camState = QuadJetCameraState.CENTER;
			}else{
				camState = QuadJetCameraState.BELOW;
			}
		}
		if(input.selectUpPress){
			if(camState == QuadJetCameraState.BELOW){
				camState = QuadJetCameraState.CENTER;
			}else{
				camState = QuadJetCameraState.ABOVE;
			}
		}
		
		if(input.selectLeftPress){
			if(camState == QuadJetCameraState.RIGHT){
				camState = QuadJetCameraState.CENTER;
			}else{
				camState = QuadJetCameraState.LEFT;
			}
		}
		if(input.selectRightPress){
			if(camState == QuadJetCameraState.LEFT){
				camState = QuadJetCameraState.CENTER;
			}else{
				camState = QuadJetCameraState.RIGHT;
			}
		}
		
		// Height changes at once, while distance and the look-at offset ease in. CENTER keeps the
		// base look offset's z.
		float distance_to = 0;
		Vector3 look = base_lookat;
		if(camState == QuadJetCameraState.ABOVE){
			height = 6;
			distance_to = 3;
			lookAngle = 0;
			look.z = 1.5f;
		}else if(camState == QuadJetCameraState.BELOW){
			height = -6;
			distance_to = 3;
			lookAngle = 0;
			look.z = -1;
		}else if(camState == QuadJetCameraState.LEFT){
			height = base_height;
			distance_to = base_distance;
			lookAngle = 130;
			look.z = 0;
		}else if(camState == QuadJetCameraState.RIGHT){
			height = base_height;
			distance_to = base_distance;
			lookAngle = -130;
			look.z = 0;
		}else if(camState == QuadJetCameraState.CENTER){
			height = base_height;
			distance_to = base_distance;
			lookAngle = 0;
		}
		
		lookAt.localPosition = Vector3.Lerp(lookAt.localPosition, look, 5 * Time.deltaTime);
		// With camStateDamping 10, at 60 fps about a sixth of the remaining gap closes each frame.
		distance = Mathf.Lerp(distance, distance_to, camStateDamping * Time.deltaTime);
	}
	
	void LateUpdate(){
		// lookAngle adds ±130 degrees of yaw for the side presets, swinging the camera that far
		// around the target from its usual place behind.
		float wantedAngle = lookAt.eulerAngles.y + lookAngle;
		float wantedHeight = lookAt.position.y + height;
		
		float currentAngle = desired.eulerAngles.y;
		float currentHeight = desired.position.y;
		
		// LerpAngle goes the short way around 360, so crossing 0 degrees does not make the camera
		// spin.
		currentAngle = Mathf.LerpAngle(currentAngle, wantedAngle, rotationDamping*Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping*Time.deltaTime);

		Quaternion currentRotation = Quaternion.Euler(0, currentAngle, 0);
		
		Vector3 pos = lookAt.position;
		pos -= currentRotation * Vector3.forward * distance;
		pos.y = currentHeight;
		desired.position = pos;

		Vector3 look_dir = (desired.position - lookAt.position).normalized;
		
		// The wall check runs only as far as the desired point, so walls beyond it are ignored.
		terrain.TotalRayCast(lookAt.position, look_dir, Vector3.Distance(lookAt.position, desired.position), out ray_hit, collisionMask);
		
		// On a hit, the camera eases toward a point 0.25 units short of the hit along the ray, and
		// the clear timer restarts.
		if(ray_hit.touchedVoxel || ray_hit.touchedPhysx){
			timeSinceClear = 0;
			xform.position = Vector3.Lerp(xform.position, ray_hit.point - look_dir * 0.25f, Time.deltaTime * correctionSmooth);
		}else{
			timeSinceClear += Time.deltaTime;
			// After a full second with a clear view, the camera snaps to desired; before that it
			// eases back so it does not jump.
			if(timeSinceClear > 1){
				xform.position = desired.position;
			}else{
				xform.position = Vector3.Lerp(xform.position, desired.position, Time.deltaTime * correctionSmooth);
			}
		}
		
		desired.LookAt(lookAt);
		xform.LookAt(lookAt);
	}
}
