/*
 * Drives a small flying enemy through idle, patrol, attack and die states. Each frame while alive
 * it drains damage and refreshes the closest visible target; once hit points are gone it forces
 * Die. Die's entry broadcasts OnDie here, which stops path springs, movement, animation, light and
 * vision and plays the death sound.
 */
using UnityEngine;

public class WaspetAI : MonoBehaviour {

    public Animator animator;
    public AISpellLauncher spellLauncher;
    public VoxelMovement voxelMovement;
    public AIVision vision;
    public GameObject headLight;
    public SkinnedMeshRenderer skinMesh;
    public GameObject deathEffect;
    public AIAudio aiAudio;
    public LayerMask impactMask;
    
    [HideInInspector]
    public PotentialTarget currentTarget;
    
    public StateMachine stateMachine;

    private Damageable damageable;
    private LayerMask layersToDmg;


    private void Awake(){
        this.damageable = GetComponent<Damageable>();

        // Each named layer contributes one bit, and the bits are combined into a single mask.
        this.layersToDmg = (1 << LayerMask.NameToLayer("NPCs"))
                          | ( 1 << LayerMask.NameToLayer("NPCGhosts"))
                          | ( 1 << LayerMask.NameToLayer("Player"));

        this.stateMachine = new StateMachine(this);
        this.stateMachine.AddState(new WaspetIdle());
        this.stateMachine.AddState(new WaspetPatrol());
        this.stateMachine.AddState(new WaspetAttack());
        this.stateMachine.AddState(new WaspetDie());
    }

    private void OnEnable(){
        // Idle is already current after Awake on the first enable, so this call does nothing then.
        // On a later enable it resets the machine from whichever state it was in.
        this.stateMachine.TransitionTo(StateLabel.Idle);
        this.aiAudio.PlayAmbientLoop();
	}

    private void Update(){
	    if( this.damageable.hitPoints > 0f ){
            this.damageable.TakeAllDamage();
            this.currentTarget = this.vision.GetClosestActiveTarget();
        }else{
            this.stateMachine.TransitionTo(StateLabel.Die);
        }

        this.stateMachine.Update();
    }

	
	public void OnDie(){
        this.GetComponent<PathSpring>().enabled = false;

        this.voxelMovement.moveToTarget = false;

        // The animator is switched off entirely rather than playing a death animation.
        this.animator.enabled = false;
        this.headLight.SetActive(false);
        this.vision.enabled = false;
        this.GetComponent<AITarget>().targetActive = false;
        this.deathEffect.SetActive(true);
        this.aiAudio.StopAmbientLoop();
        this.aiAudio.PlayDeathSound();
    }

}
