/*
 * Idle state: waits a random 0.5 to 2 seconds at low swim speed and switches to aggro as soon as a
 * target appears. Otherwise it sends movement to a random point within 25 units and hands over to
 * patrol.
 */
using UnityEngine;

public class SpinefishIdle : State {
	public SpinefishAI ai;
	float timeInState;
	float randIdleTime = 2;

	public SpinefishIdle() {
		label = StateLabel.Idle;
	}

	public override void Initialize() {
		ai = (SpinefishAI)parent.monoBehavior;
	}

	public override void EnterState() {
		timeInState = 0;
		randIdleTime = Random.Range(0.5f, 2);
		ai.animator.SetTrigger("idle");
		ai.targetSwimSpeed = 0.2f;
		ai.voxelMovement.movementSpeed = 5.0f;
	}

	public override void Update() {
		timeInState += Time.deltaTime;

		if(ai.currentTarget != null) {
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		if(timeInState > randIdleTime) {
			Vector3 randDir = Random.insideUnitSphere * 25.0f;
			ai.voxelMovement.target = ai.gameObject.transform.position + randDir;
			parent.TransitionTo(StateLabel.Patrol);
		}
	}
}
