/*
 * Idle state for the vile shaman: after a random 1 to 4 seconds it asks AIUtils for a flight
 * patrol point around its position, passing 30 and 50, and moves to patrol. It switches to aggro
 * first whenever a target is present.
 */
using UnityEngine;
using AI;
using radium;

public class VileShamanIdle : State {
	public VileShamanAI ai;
	float timeInState;
	float randIdleTime = 2;
	TerrainManager terrain;

	public VileShamanIdle() {
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}
	
	public override void Initialize() {
		ai = (VileShamanAI)parent.monoBehavior;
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

		if(ai.current_target != null) {
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		if(timeInState > randIdleTime) {
			Vector3 newTarget = AIUtils.GetRandFlightPatrolPoint(terrain, ai.gameObject.transform.position, 30, 50);
			ai.voxelMovement.target = newTarget;
			parent.TransitionTo(StateLabel.Patrol);
			return;
		}
	}
}
