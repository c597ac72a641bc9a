/*
 * Waits 1 to 4 seconds with movement halted, then sets a random flight patrol point as the
 * movement target and switches to Patrol. A visible target switches to Attack at once.
 */
using UnityEngine;

public class WaspetIdle : State {

    public WaspetAI ai;

    private float timeInState;
    private TerrainManager terrain;

    private float randIdleTime = 2.0f;

    public WaspetIdle(){
        this.label = StateLabel.Idle;
        // Read in the constructor, so TerrainManager.instance must exist when the owning AI's
        // Awake builds the states.
        terrain = TerrainManager.instance;
    }

    public override void Initialize(){
        this.ai = (WaspetAI)this.parent.monoBehavior;
    }

    public override void EnterState(){
        timeInState = 0f;
        randIdleTime = Random.Range(1.0f, 4.0f);
        this.ai.voxelMovement.halted = true;
    }

    public override void Update(){
	    this.timeInState += Time.deltaTime;
	    if( this.ai.currentTarget != null ){
            this.parent.TransitionTo(StateLabel.Attack);
            return;
        }

	    if( this.timeInState > randIdleTime ){
            Vector3 target = AIUtils.GetRandFlightPatrolPoint(terrain, this.ai.gameObject.transform.position, 30.0f, 50.0f);
            // Changing target makes VoxelMovement request a path and clear halted on its next
            // throttled run.
            this.ai.voxelMovement.target = target;
            this.parent.TransitionTo(StateLabel.Patrol);
            return;
        }
	}

}
