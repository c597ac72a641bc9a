/*
 * Controls a spinefish. Each frame it eases the animator's swimSpeed toward a value set by its
 * states and refreshes currentTarget from vision. It then ticks a state machine of idle, patrol
 * and aggro states that read currentTarget and drive voxelMovement. A seen target only counts
 * while it is no higher than one unit above the terrain's water level. Attack plays the bite
 * animation and sound and deals sphere damage at the bite point.
 */
using UnityEngine;
using radium;

public class SpinefishAI : MonoBehaviour {
	public Animator animator;
	
	public VoxelMovement voxelMovement;
	public AIVision vision;

	[Header("Bite Attack")]
	public LayerMask layersToDamage;
	public Damage damage;
	public float dmgRadius;
	public bool dmgFalloff;
	public Transform bitePosition;
	public AudioClip biteClip;

	AudioSource source;

	public float targetSwimSpeed;
	float swimSpeed;

	private TerrainManager terrain;

	public StateMachine state_machine;
	[HideInInspector]
	public PotentialTarget currentTarget;

	void Awake() {
		terrain = TerrainManager.instance;
		source = gameObject.AddComponent<AudioSource>();
		source.loop = false;
		source.maxDistance = 25;

		// The collision footprint is a flat 3 by 3 block of voxel offsets around the centre in the
		// x-z plane, one voxel tall.
		voxelMovement.pathSettings.collision = new IntVec3[9];
		voxelMovement.pathSettings.collision[0] = new IntVec3(-1, 0, -1);
		voxelMovement.pathSettings.collision[1] = new IntVec3(0, 0, -1);
		voxelMovement.pathSettings.collision[2] = new IntVec3(1, 0, -1);

		voxelMovement.pathSettings.collision[3] = new IntVec3(-1, 0, 0);
		voxelMovement.pathSettings.collision[4] = new IntVec3(0, 0, 0);
		voxelMovement.pathSettings.collision[5] = new IntVec3(1, 0, 0);

		voxelMovement.pathSettings.collision[6] = new IntVec3(-1, 0, 1);
		voxelMovement.pathSettings.collision[7] = new IntVec3(0, 0, 1);
		voxelMovement.pathSettings.collision[8] = new IntVec3(1, 0, 1);

		state_machine = new StateMachine(this);
		state_machine.AddState(new SpinefishIdle());
		state_machine.AddState(new SpinefishPatrol());
		state_machine.AddState(new SpinefishAggro());
	}

	void Update () {
		// Changes by at most 5 per second, so going from 0.2 to 2.5 takes about 0.46 seconds.
		swimSpeed = Mathf.MoveTowards(swimSpeed, targetSwimSpeed, 5.0f * Time.deltaTime);
		animator.SetFloat("swimSpeed", swimSpeed);
		
		UpdateCurrentTarget();
		state_machine.Update();
	}
	
	public void Attack() {
		animator.SetTrigger("attack");
		source.PlayOneShot(biteClip);
		AreaDamage.DamageSphere(bitePosition.position, layersToDamage, damage, dmgRadius, dmgFalloff);
	}

	public void UpdateCurrentTarget() {
		currentTarget = null;
		PotentialTarget target = vision.GetClosestActiveTarget();
		if(target != null) {
			if(target.target.transform.position.y <= terrain.waterLevel + 1) {
				currentTarget = target;
			}
		}
	}
}
