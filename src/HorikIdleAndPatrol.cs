/*
 * Idle and patrol states for Horik. Idle waits a random 1 to 4 seconds, picks a wander point and
 * hands off to patrol. Patrol returns to idle once it has run over 2 seconds and movement has
 * halted. Both go to aggro as soon as a target is seen.
 */
using UnityEngine;

public class HorikIdle : State {
	public HorikAI ai;
	
	float timeInState;
	
	private TerrainManager terrain;
	
	float randIdleTime = 2.0f;
	
	public HorikIdle() {
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}
	
	public override void Initialize() {
		ai = (HorikAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		timeInState = 0;
		
		randIdleTime = Random.Range(1f, 4f);
		
		ai.animator.SetTrigger("idle");
	}
	
	public override void ExitState() {
		
	}
	
	public override void Update() {
		timeInState += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}
		
		if (timeInState > randIdleTime) {

			Vector3 rand = Random.insideUnitSphere * 25.0f;
			// The vertical offset is cut to a fifth, at most 5 units, and the point is then
			// clamped inside the shield before it becomes the movement target.
			rand.y *= 0.2f;

			rand = ai.transform.position + rand;


			ai.voxelMovement.target = ShieldManager.instance.ClampToWithinShield(rand);
			
			parent.TransitionTo (StateLabel.Patrol);
			return;
		}
	}
}

public class HorikPatrol : State {
	public HorikAI ai;
	
	float time_in_state;
	
	public HorikPatrol() {
		label = StateLabel.Patrol;
	}
	
	public override void Initialize() {
		ai = (HorikAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;

		ai.animator.SetTrigger("idle");
	}
	
	public override void ExitState() {

	}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}

		// With no target, idle and patrol keep alternating; patrol waits for movement to stop so
		// each wander point is reached first.
		if (time_in_state > 2 && ai.voxelMovement.halted) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}
