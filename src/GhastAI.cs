/*
 * Drives a flying ghast through idle, patrol, aggro and end states. GhastAI builds the state
 * machine, refreshes the closest target every frame and ticks the machine, while the states read
 * and write its movement target, facing, look-at and breath attack. Deploy places the ghast and
 * enters idle. Return enters the end state, which climbs toward GHAST_HEIGHT and deactivates the
 * parent object. Idle and patrol alternate until a target appears; aggro then chases it and
 * breathes fire within range, and losing sight for over a second sends the ghast to the last seen
 * spot.
 */
using UnityEngine;
using System.Collections;

public class GhastIdle : State {
	public GhastAI ai;
	
	float time_in_state;
	
	private TerrainManager terrain;

	float random_idle_time = 2.0f;
	
	public GhastIdle() {
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}
	
	public override void Initialize() {
		ai = (GhastAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;

		// Each idle lasts a random 1 to 4 seconds before a new wander point is picked.
		random_idle_time = Random.Range(1f, 4f);

		ai.animator.SetTrigger("idle");
	}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}
		
		if (time_in_state > random_idle_time) {
			Vector3 rand = Random.insideUnitSphere * 25.0f;

			ai.voxelMovement.target = ai.gameObject.transform.position + rand;

			// clamp height
			float groundHeight = terrain.GetGroundHeight(ai.transform.position);

			// The height comes from the ground below the current position, not below the chosen
			// point, so the random y from the sphere is discarded.
			ai.voxelMovement.target.y = groundHeight + 5f; // always 5 units above ground

			parent.TransitionTo (StateLabel.Patrol);
		}
	}
}

public class GhastPatrol : State {
	public GhastAI ai;
	
	float time_in_state;

	public GhastPatrol() {
		label = StateLabel.Patrol;
	}
	
	public override void Initialize() {
		ai = (GhastAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;

		ai.animator.SetTrigger("idle");
	}
	
	public override void ExitState() {}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}
		
		// Patrol runs at least 2 seconds and then waits for movement to halt before idling again.
		if (time_in_state > 2 && ai.voxelMovement.halted) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}

public class GhastAggro : State {
	public GhastAI ai;

	private Vector3 lastTargetLocation;
	private Vector3 lastDestination;

	/// <summary>
	/// This is not reset on entry. It is zeroed on any frame the target is visible, so only
	/// consecutive unseen frames count toward the one-second loss.
	/// </summary>
	private float timeSinceTargetVisible = 0f;

	private bool attacking = false;

	public GhastAggro() {
		label = StateLabel.Aggro;
	}
	
	public override void Initialize() {
		ai = (GhastAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		ai.voxelMovement.orientToPath = false;
		lastDestination = ai.transform.position;

		ai.aiAudio.PlayAggroSound();
		ai.aiAudio.PlayAmbientLoop();

		attacking = false;
	}

	public override void ExitState() {
		ai.voxelMovement.orientToPath = true;

		ai.spineLookAt.lookAt = false;
		ai.StartCoroutine(ai.TurnBreathOff());

		ai.aiAudio.StopAmbientLoop();
	}
	
	public override void Update() {
		// check visibility
		if (ai.currentTarget == null) {
			timeSinceTargetVisible += Time.deltaTime;

			if (timeSinceTargetVisible > 1f) {
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo (StateLabel.Patrol);
				return;
			}
			return;
		}
		else {
			timeSinceTargetVisible = 0f;
		}

		// get data
		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
		Vector3 diff = lastTargetLocation - ai.transform.position;

		Vector3 facing = diff.normalized;
		facing.y = 0f;

		ai.voxelMovement.targetFacing = facing;

		ai.spineLookAt.target = ai.currentTarget.target.targetTransform;

		// set our target position if it deviates too much from last pos
		float dist = (lastDestination - lastTargetLocation).magnitude;
		// The destination moves only when the target drifts more than 10 units from the last one.
		// For example, a target 12 units from the previous hover point triggers a new one, while 8
		// units does not.
		if (dist > 10f) {
			// The hover point is 3 units short of the target on the ghast's side, along the flat
			// facing, and 3 units above it.
			Vector3 hoverPos = lastTargetLocation + facing * -3.0f;
			hoverPos.y += 3f;

			ai.voxelMovement.target = hoverPos;

			lastDestination = ai.voxelMovement.target;
		}

		float flameDist = diff.magnitude;
		// Range uses the full 3D distance to the target, not the flat facing.
		bool attackDistance = (flameDist < 10f);

		// if we're attacking but not in range anymore
		if (attacking && !attackDistance) {
			attacking = false;
			ai.spineLookAt.lookAt = false;
			ai.animator.SetTrigger("idle");
			ai.StartCoroutine(ai.TurnBreathOff());
		}
		// if we're not attacking but are in range
		else if (!attacking && attackDistance) {
			attacking = true;
			ai.spineLookAt.lookAt = true;
			ai.animator.SetTrigger("attack");

			ai.aiAudio.PlayAggroSound();

			ai.TurnBreathOn();
		}

		if (attacking) {
			// put breathing point below
			Vector3 floor = lastTargetLocation;
			// The breath aim point follows the target each frame, 1.5 units below its position.
			floor.y -= 1.5f;
			ai.breathAttackTarget.transform.position = floor;
		}
	}
}

public class GhastEnd : State {
	public GhastAI ai;
	
	float time_in_state;

	public GhastEnd() {
		label = StateLabel.End;
	}
	
	public override void Initialize() {
		ai = (GhastAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;
		
		ai.animator.SetTrigger("ascend");
	}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		// target a position right up in the sky
		if (ai.voxelMovement.halted) {
			Vector3 pos = ai.springTarget.position;
			pos.y = GhastAI.GHAST_HEIGHT;

			ai.voxelMovement.target = pos;
		}

		// deactivate after 10 seconds
		// deactivate if we are high enough in the sky/out of terrain
		if (time_in_state > 10 || ai.transform.position.y >= GhastAI.GHAST_HEIGHT - 10f) {
			// This deactivates the same parent object that Deploy activates.
			ai.transform.parent.gameObject.SetActive(false);
		}
	}
}

public class GhastAI : MonoBehaviour {

	/// <summary>
	/// Static and shared by all ghasts. EnemyManager deploys them at the same height of 220,
	/// written there as a literal.
	/// </summary>
	public static float GHAST_HEIGHT = 220f;

	public Animator animator;
	public VoxelMovement voxelMovement;
	public AIVision vision;

	public Transform springTarget;

	public AIAudio aiAudio;

	public SmoothLookAt spineLookAt;

	[Header("Breath Attack")]
	public AudioLoopFader breathLoopFader;

	public GameObject breathAttackTarget;
	public ParticleSystem breathAttackParticles;

	[HideInInspector]
	public Vector3 startPosition;

	[HideInInspector]
	public PotentialTarget currentTarget;

	// state stuff
	private StateMachine stateMachine;

	void Awake () {
		// instantiate state machine
		stateMachine = new StateMachine(this);

		// add states
		stateMachine.AddState(new GhastIdle());
		stateMachine.AddState(new GhastPatrol());
		stateMachine.AddState(new GhastAggro());
		stateMachine.AddState(new GhastEnd());

		// The breath aim object starts hidden and is shown only while attacking.
		breathAttackTarget.SetActive(false);
	}

	void Update () {
		currentTarget = vision.GetClosestActiveTarget();
		stateMachine.Update();
	}

	public void Deploy(Vector3 pos) {

		startPosition = pos;
		transform.position = startPosition;
		springTarget.position = startPosition;
		// Position and spring target are set before the parent is activated, so the ghast appears
		// at the new spot.
		transform.parent.gameObject.SetActive(true);

		stateMachine.TransitionTo(StateLabel.Idle);
	}

	public void Return() {
		stateMachine.TransitionTo(StateLabel.End);
	}

	public void TurnBreathOn() {
		breathAttackTarget.SetActive(true);
		breathLoopFader.play = true;
		breathAttackParticles.enableEmission = true;
	}

	public IEnumerator TurnBreathOff() {
		breathAttackParticles.enableEmission = false;
		breathLoopFader.play = false;
		// Emission and the loop stop at once, but the aim object stays active for another half
		// second.
		yield return new WaitForSeconds(0.5f);
		breathAttackTarget.SetActive(false);
	}
}
