/*
 * Leaves for Attack when a target appears, or for Idle once movement is halted after at least two
 * seconds.
 */
using UnityEngine;

public class WaspetPatrol : State {

    public WaspetAI ai;

    float time_in_state;

    public WaspetPatrol(){
        label = StateLabel.Patrol;
    }

    override public void Initialize(){
        this.ai = (WaspetAI)this.parent.monoBehavior;
    }

    override public void EnterState(){
        this.time_in_state = 0.0f;
    }

    override public void Update(){
        this.time_in_state += Time.deltaTime;
        if( this.ai.currentTarget != null){
            this.parent.TransitionTo(StateLabel.Attack);
            return;
        }

        // The delay lets VoxelMovement clear the halted flag Idle set before the new path starts.
        // Without it, Patrol could return to Idle at once.
        if (this.time_in_state > 2.0f && this.ai.voxelMovement.halted) {
            this.parent.TransitionTo(StateLabel.Idle);
	        return;
        }
    
    }


}
