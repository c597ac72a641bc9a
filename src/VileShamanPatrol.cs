/*
 * Patrol state for the vile shaman: it switches to aggro whenever a target appears, and otherwise
 * returns to idle once more than two seconds have passed and movement has halted.
 */
using UnityEngine;
using radium;

public class VileShamanPatrol : State {
	public VileShamanAI ai;
	float time_in_state;

	public VileShamanPatrol() {
		label = StateLabel.Patrol;
	}
	
	public override void Initialize() {
		ai = (VileShamanAI)parent.monoBehavior;
	}

	public override void EnterState() {
		time_in_state = 0.0f;
		ai.animator.SetTrigger("idle");
	}

	public override void ExitState() {
	
	}

	public override void Update() {
		time_in_state += Time.deltaTime;

		if(ai.current_target != null) {
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		if(time_in_state > 2.0f && ai.voxelMovement.halted) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}
