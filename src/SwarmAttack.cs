/*
 * Attack state for the swarm: on entry it heads for the chosen target. Each frame it returns to
 * idle if the target is gone, inactive or more than 30 units from home. Otherwise, whenever
 * movement has halted more than 5 units away, it re-aims at the target's current position.
 */
using UnityEngine;
using radium;

public class SwarmAttack : State {
	SwarmAI ai;

	public SwarmAttack() {
		label = StateLabel.Attack;
	}
	
	public override void Initialize() {
		ai = (SwarmAI)parent.monoBehavior;
	}

	public override void EnterState() {
		ai.voxelMovement.target = ai.targetToAttack.target.transform.position;
	}

	public override void ExitState() {
		
	}
	
	public override void Update() {
		float distToHome = float.PositiveInfinity;
		if(ai.targetToAttack != null) {
			distToHome = (ai.home.position - ai.targetToAttack.target.transform.position).magnitude;
		}

		if(ai.targetToAttack == null || !ai.targetToAttack.target.targetActive || distToHome > 30) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}

		if(ai.voxelMovement.halted) {
			float dist = Vector3.Distance(ai.targetToAttack.target.targetTransform.position, ai.transform.position);
			if(dist > 5) {
				ai.voxelMovement.target = ai.targetToAttack.target.targetTransform.position;
			}
		}
	}
}
