/*
 * Final bat state. On entry it broadcasts OnDie to every component under the AI's parent, plays
 * the death sound once after one second, and destroys the whole parent object after ten seconds.
 */
using UnityEngine;

public class HellBatDie : State {

    public HellBatAI ai;
   
    private float time;
    private bool screamed;

    public HellBatDie(){
        this.label = StateLabel.Die;
    }

    public override void Initialize(){
        this.ai = (HellBatAI)this.parent.monoBehavior;
    }

	public override void EnterState(){
        this.ai.transform.parent.BroadcastMessage("OnDie");
        this.time = 0.0f;
        this.screamed = false;
	}

	public override void Update(){
        time += Time.deltaTime;
        
        // screamed keeps the sound to a single play even though Update keeps running past one
        // second.
        if( this.time > 1f && !this.screamed ){
            this.screamed = true;
            this.ai.aiAudio.PlayDeathSound();
        }

        if( this.time > 10.0f){
            Object.Destroy( this.ai.transform.parent.gameObject );
        }
	}

}
