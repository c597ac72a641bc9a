/*
 * Final waspet state. It broadcasts OnDie under the AI's parent on entry and destroys the parent
 * object once five seconds have passed.
 */
using UnityEngine;

public class WaspetDie : State {

    public WaspetAI ai;
    private float time;

    public WaspetDie(){
        this.label = StateLabel.Die;
    }

    public override void Initialize(){
        this.ai = (WaspetAI)this.parent.monoBehavior;
    }

	public override void EnterState(){
        this.ai.transform.parent.BroadcastMessage("OnDie");
        this.time = 0.0f;
	}

	public override void Update(){
        time += Time.deltaTime;
        
        if( this.time > 5.0f){
            Object.Destroy( this.ai.transform.parent.gameObject );
        }
	}

}
