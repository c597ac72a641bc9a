/*
 * Chase state. It speeds the waspet up to 10, follows the target, and enters Die on getting within
 * 4 units; ExitState restores the saved speed.
 */
using UnityEngine;

public class WaspetAttack : State {

    public WaspetAI ai;

    Vector3 lastTargetLocation;

    private float origSpeed;

    public WaspetAttack(){
        this.label = StateLabel.Attack;
    }

    public override void Initialize(){
        this.ai = (WaspetAI)this.parent.monoBehavior;
    }

    public override void EnterState(){
        // Requires a current target; Idle and Patrol only enter this state when one exists.
        lastTargetLocation = this.ai.currentTarget.target.targetTransform.position;
        this.ai.voxelMovement.target = this.lastTargetLocation;

        this.origSpeed = this.ai.voxelMovement.movementSpeed;
        this.ai.voxelMovement.orientToPath = true;
        this.ai.voxelMovement.movementSpeed = 10f;
        
        this.ai.aiAudio.PlayAggroSound();
        MusicManager.instance.PlayerIsInDanger();
    }
    public override void ExitState(){
        this.ai.voxelMovement.orientToPath = true;
        this.ai.voxelMovement.movementSpeed = this.origSpeed;
    }


    public override void Update(){

        if (this.ai.currentTarget == null) {
            // Heads to the last seen position before patrolling.
            this.ai.voxelMovement.target = this.lastTargetLocation;
            this.parent.TransitionTo(StateLabel.Patrol);
            return;
        }

        this.lastTargetLocation = this.ai.currentTarget.target.targetTransform.position;

        float dTarget = (this.lastTargetLocation - this.ai.voxelMovement.target).magnitude;
        // Target moves only retarget VoxelMovement after drifting more than 3 units, which limits
        // path requests.
        if (dTarget > 3.0f) {
            this.ai.voxelMovement.target = this.lastTargetLocation;
        }

        float d = (this.lastTargetLocation - ai.transform.position).magnitude;
        if (d <= 4.0f) {
            // The child SprayLoot is disabled before the switch to Die.
            this.ai.GetComponentInChildren<SprayLoot>().enabled = false;
            this.parent.TransitionTo(StateLabel.Die);
            return;
        }
	}
}
