/*
 * Idle state for the swarm: it records targetToAttack and switches to attack when the current
 * target is within 30 units of home. Otherwise, once halted more than 5 units from home, it sends
 * movement to a point 5 units along home's forward direction.
 */
using UnityEngine;
using radium;

public class SwarmIdle : State {
	SwarmAI ai;

	public SwarmIdle() {
		label = StateLabel.Idle;
	}
	
	public override void Initialize() {
		ai = (SwarmAI)parent.monoBehavior;
	}

	public override void EnterState() {
	}

	public override void ExitState() {
		
	}
	
	public override void Update() {
		if(ai.currentTarget != null) {
			float distToHome = (ai.home.position - ai.currentTarget.target.transform.position).magnitude;
			if(distToHome < 30) {
				ai.targetToAttack = ai.currentTarget;
				parent.TransitionTo(StateLabel.Attack);
				return;
			}
		}

		if(ai.voxelMovement.halted) {
			float dist = Vector3.Distance(ai.home.position, ai.transform.position);
			if(dist > 5) {
				ai.voxelMovement.target = GetHomeLocation();
			}
		}
	}

	Vector3 GetHomeLocation() {
		return ai.home.position + ai.home.forward * 5;
	}
}
