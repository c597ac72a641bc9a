/*
 * Attack state for the silken mother: each frame with a target it aims the look-at and horizontal
 * facing at the target and calls the AI's attack. After the mover has been halted for long enough,
 * it picks a new spot within 5 units of the target, clamped inside the shield. Entry and exit swap
 * path orientation for look-at, so only this state faces the target.
 */
using UnityEngine;
using radium;

public class SilkenMotherAttack : State {
	public SilkenMotherAI ai;
	float timeInState;
	float timeStill;
	/// <summary>
	/// Starts at zero, so the first halted frame already triggers a reposition; later waits are
	/// drawn between 1.5 and 3.5 seconds, and timeStill is not reset on entry.
	/// </summary>
	float timeTillMove;

	public SilkenMotherAttack() {
		label = StateLabel.Attack;
	}

	public override void Initialize() {
		ai = (SilkenMotherAI)parent.monoBehavior;
	}

	public override void EnterState() {
		ai.voxelMovement.orientToPath = false;
		ai.lookAt.lookAt = true;
		timeInState = 0;
	}

	public override void ExitState() {
		ai.voxelMovement.orientToPath = true;
		ai.lookAt.lookAt = false;
	}

	public override void Update() {
		timeInState += Time.deltaTime;
		if(ai.currentTarget == null) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}

		ai.lookAt.target = ai.currentTarget.target.targetTransform; 

		Vector3 toTarget = (ai.currentTarget.target.targetTransform.position - ai.transform.position);
		toTarget.Normalize();
		toTarget.y = 0;
		ai.voxelMovement.targetFacing = toTarget;

		ai.AttackTarget(ai.currentTarget);

		// if we're standing still for some reason, pick a new location to move to
		if(ai.voxelMovement.halted) {
			timeStill += Time.deltaTime;
		}

		if(timeStill > timeTillMove) {
			timeTillMove = Random.Range(1.5f, 3.5f);
			timeStill = 0;
			Vector3 newTarget = Random.insideUnitSphere * 5;
			newTarget = ai.currentTarget.target.targetTransform.position + newTarget;
			newTarget = ShieldManager.instance.ClampToWithinShield(newTarget);
			ai.voxelMovement.target = newTarget;
		}
	}
}
