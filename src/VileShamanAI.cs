/*
 * Runs a Vile Shaman enemy: Awake builds its state machine with idle, patrol, aggro, attack and
 * die states, and every frame it either applies pending damage and picks the closest visible
 * target or, once hit points reach zero, forces the die state before ticking the machine. OnDie
 * shuts down movement, vision, targeting and animation, plays the death sound and counts the kill.
 */
using UnityEngine;

public class VileShamanAI : MonoBehaviour 
{
	public Animator animator;
	public VoxelMovement voxelMovement;
	public AIVision vision;
	public GameObject headLight;
	public Transform spineAim;
	public SkinnedMeshRenderer skinMesh;
	public GameObject deathEffect;

	public BlockAOE blockSpell;
	public AISpellLauncher spellLauncher;

	public AIAudio aiAudio;

	public StateMachine stateMachine;

	[HideInInspector]
	public PotentialTarget current_target;

	Damageable damageable;

	void Awake()
	{
		damageable = GetComponent<Damageable>();

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new VileShamanIdle());
		stateMachine.AddState(new VileShamanPatrol());
		stateMachine.AddState(new VileShamanAggro());
		stateMachine.AddState(new VileShamanAttack());
		stateMachine.AddState(new VileShamanDie());
	}

	void Update()
	{
		if(damageable.hitPoints > 0)
		{
			TakeDamage();
			// Null when nothing is visible; the aggro and attack states read it every frame.
			current_target = vision.GetClosestActiveTarget();
		}
		else
		{
			stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	void TakeDamage()
	{
		if(damageable.TakeAllDamage() > 0) // if we still have damage left, play hit animation
		{
			animator.SetTrigger("trigger_hit");
		}
	}

	public void OnDie()
	{
		headLight.SetActive(false);
		voxelMovement.enabled = false;
		vision.enabled = false;
		GetComponent<AITarget>().targetActive = false;
		deathEffect.SetActive(true);
		animator.enabled = false;
		skinMesh.updateWhenOffscreen = true;
		skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		aiAudio.PlayDeathSound();
		ArgonMain.instance.enemiesKilled += 1;
	}
}
