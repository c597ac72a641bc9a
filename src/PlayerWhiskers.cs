/*
 * Each physics step, turns this object toward the player's input direction. When the player stands
 * on ground and is moving, it probes ahead for a blocking voxel with an empty voxel above it. If
 * it finds one, it adds an upward velocity change of stepForce to help the body climb the step.
 */
using UnityEngine;
using radium;

public class PlayerWhiskers : MonoBehaviour {
	public Rigidbody playerBody;
	public LayerMask clipMask;

	public float stepForce = 0.4f;

	InputControl input;

	Vector3 moveDirection;
	float moveMagnitude;

	TotalRayCastHit ray_hit;
	float inv_voxel_size;
	Vector3 half_voxel;
	Vector3 feet;
	Vector3 enter_block;
	Vector3 force;
	IntVec3 enter_coord;
	byte enter_voxel;

	TerrainManager terrain;
	ArgonMain main; 

	void Start() {
		input = InputControl.instance;
		terrain = TerrainManager.instance;
		main = ArgonMain.instance;

		force = new Vector3(0, stepForce, 0);

		float half_vox = terrain.data.voxelSize * 0.5f;
		half_voxel = new Vector3(half_vox, half_vox, half_vox);

		inv_voxel_size = 1.0f / terrain.data.voxelSize;
	}

	void FixedUpdate() {
		if (main.forceStationary) return;

		moveDirection.Set(input.moveX, 0.0f, input.moveY);
		moveMagnitude = moveDirection.magnitude;
		moveDirection = playerBody.transform.TransformDirection(moveDirection);

		if (moveMagnitude > 0.1f) {
			Quaternion rot = Quaternion.LookRotation(moveDirection);
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 10.0f);
		}

		feet = playerBody.transform.position;

		// player feet, voxel coordinate space
		feet.x = Mathf.Floor(feet.x * inv_voxel_size) * terrain.data.voxelSize;
		// Snaps the position to the center of the voxel one below the one the body is in, e.g.
		// with voxelSize 1 and y 3.7 this gives 2.5 once the half voxel is added.
		feet.y = (Mathf.Floor(feet.y * inv_voxel_size) * terrain.data.voxelSize) - terrain.data.voxelSize;
		feet.z = Mathf.Floor(feet.z * inv_voxel_size) * terrain.data.voxelSize;	
		feet += half_voxel;

		float downward_range = terrain.data.voxelSize *0.5f;
		// downward raycast, where are we standing
		if(!terrain.TotalRayCast(feet, Vector3.down, downward_range, out ray_hit, clipMask)) {
			Debug.DrawRay(feet, Vector3.down * downward_range, Color.green);
			return;
		}

		Debug.DrawRay(feet, Vector3.down * downward_range, Color.red);
		// The probe length grows with input: 1 unit when idle and 7.5 at full input magnitude 1.
		float forward_range = 1.0f + 6.5f * moveMagnitude;

		// player's step detection
		if(terrain.TotalRayCast(feet, transform.forward, forward_range, out ray_hit, clipMask)) {
			// Steps half a unit into the hit surface to land inside the blocking voxel, then one
			// voxel up to test the cell the player would step into.
			enter_block = ray_hit.point - ray_hit.normal * 0.5f;
			enter_block.y += terrain.data.voxelSize;
			enter_coord = terrain.WorldSpaceToWorldVoxel(enter_block);
			enter_voxel = terrain.GetWorldVoxel(enter_coord);
			if(enter_voxel == 0 && moveMagnitude > 0.1f) {
				playerBody.AddForce(force, ForceMode.VelocityChange);
			}
		}
	}
}
