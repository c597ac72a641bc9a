/*
 * Chase state: each frame it faces the target horizontally and picks a slow or fast swim speed
 * depending on whether movement is halted. Every half second it retargets movement near the
 * target, and it bites at most once per second within 2 units. It returns to idle when the target
 * is lost.
 */
using UnityEngine;
using radium;

public class SpinefishAggro : State {
	public SpinefishAI ai;
	float timeSinceNewTarget;
	float timeSinceAttack;
	Vector3 lastTargetLocation;

	public SpinefishAggro() {
		label = StateLabel.Aggro;
	}

	public override void Initialize() {
		ai = (SpinefishAI)parent.monoBehavior;
	}

	public override void EnterState() {
		timeSinceNewTarget = 0;
		ai.animator.SetTrigger("idle");
		ai.voxelMovement.movementSpeed = 8.0f;

		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
	}

	public override void Update() {
		if(ai.currentTarget == null) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}

		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
		Vector3 toTarget = lastTargetLocation - ai.transform.position;
		float distance = toTarget.magnitude;
		toTarget.Normalize();
		toTarget.y = 0;
		ai.voxelMovement.targetFacing = toTarget;
		if(ai.voxelMovement.halted) { ai.targetSwimSpeed = 0.2f; }
		 else { ai.targetSwimSpeed = 2.5f; }

		timeSinceNewTarget += Time.deltaTime;
		if(timeSinceNewTarget > 0.5f) {
			// toTarget had y zeroed after normalizing, so this stand-off point sits horizontally
			// at most half a unit short of the target.
			ai.voxelMovement.target = lastTargetLocation - toTarget * 0.5f;
			timeSinceNewTarget = 0;
		}

		timeSinceAttack += Time.deltaTime;
		if(timeSinceAttack > 1.0f && distance < 2.0f) {
			ai.Attack();
			timeSinceAttack = 0;
		}
	}
}
