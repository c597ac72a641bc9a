/*
 * Patrol state: swims at a moderate speed toward the point set before entry, and returns to idle
 * once more than two seconds have passed and movement has halted.
 */
using UnityEngine;
using radium;

public class SpinefishPatrol : State {
	public SpinefishAI ai;
	float time_in_state;
	
	public SpinefishPatrol() {
		label = StateLabel.Patrol;
	}
	
	public override void Initialize() {
		ai = (SpinefishAI)parent.monoBehavior;
	}

	public override void EnterState() {
		time_in_state = 0.0f;
		ai.animator.SetTrigger("idle");

		ai.targetSwimSpeed = 1.5f;
	}

	public override void ExitState() {
	
	}

	public override void Update() {
		time_in_state += Time.deltaTime;

		if(time_in_state > 2.0f && ai.voxelMovement.halted) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}
