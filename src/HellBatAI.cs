/*
 * Drives a bat enemy through a four-state machine. Each frame while hit points remain, it drains
 * pending damage, playing a hit animation if any arrived, and refreshes the closest visible target
 * for the states to read. Once hit points reach zero it forces the Die state, whose entry
 * broadcasts OnDie back here to stop movement, vision, attacks and shadows and to count the kill.
 */
using UnityEngine;

public class HellBatAI : MonoBehaviour {

    public Animator animator;
    public VoxelMovement voxelMovement;
    public Transform root;
    public Transform bodyAim;
    public AIVision vision;
    public AISpellLauncher spellLauncher;
    public GameObject headLight;
    public GameObject drool;
    public SkinnedMeshRenderer skinMesh;
    public GameObject deathEffect;
    public AIAudio aiAudio;
    public SmoothLookAt headLookAt;
    
    [HideInInspector]
    public PotentialTarget currentTarget;

    public StateMachine state_machine;

    private Damageable damageable;

	private void Awake(){
        damageable = GetComponent<Damageable>();

        // States are added in this order because the first one added, Idle, becomes the current
        // state and is entered at once.
        state_machine = new StateMachine( this );
        state_machine.AddState( new HellBatIdle() );
        state_machine.AddState( new HellBatPatrol() );
        state_machine.AddState( new HellBatAttack() );
        state_machine.AddState( new HellBatDie() );
	}

    private void Update()
    {
        if (damageable.hitPoints > 0f)
        {
            TakeDamage();
            currentTarget = vision.GetClosestActiveTarget();
        }
        else
        {
            // This runs every frame after death, but TransitionTo returns early once Die is
            // current, so Die is entered only once.
            state_machine.TransitionTo(StateLabel.Die);
        }

        state_machine.Update();
    }

    private void TakeDamage()
    {
        float dmg = damageable.TakeAllDamage();
        if (dmg  > 0)
        {
            animator.SetTrigger("trigger_hit");
        }
    }

    public void OnDie()
    {
        // prevent movement
        this.voxelMovement.moveToTarget = false;
        //enter die state
        this.animator.SetTrigger("trigger_die");
        // deactivate vision and attack
        this.headLight.SetActive(false);
        this.drool.SetActive(false);
        this.vision.enabled = false;
        this.GetComponent<AITarget>().targetActive = false;
        this.spellLauncher.enabled = false;

        this.deathEffect.SetActive(true);
        
        this.skinMesh.updateWhenOffscreen = true;
        this.skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        // The shared kill counter rises once per death because OnDie is broadcast from Die's
        // entry.
        ArgonMain.instance.enemiesKilled = ArgonMain.instance.enemiesKilled + 1;
    }

    /// <summary>
    /// Only plays the attack sound; no projectile is created here.
    /// </summary>
    public void TriggerProjectile()
    {
        this.aiAudio.PlayAttackSound();
    }
}
