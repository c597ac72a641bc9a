/*
 * Runs a Warden enemy: Awake builds an idle, patrol, attack and die state machine, Start records
 * the spawn point as homeLocation, and each frame it applies pending damage and refreshes the
 * closest target while alive, or forces the die state otherwise, before ticking the machine. OnDie
 * broadcasts TurnOff, plays the death sound, hides the head light, shows the death effect and
 * counts the kill.
 */
using UnityEngine;

public class WardenAI : MonoBehaviour 
{
	[Header("AI Components")]
	public Animator animator;
	public VoxelMovement voxelMovement;
	public Transform root;
	public AIVision vision;
	public Damageable damageable;

	public AIAudio aiAudio;
	public AISpellLauncher spellLauncher;

	[HideInInspector]
	public Vector3 homeLocation;

	[Header("Xtra Stuff")]
	public SmoothLookAt headLook;
	public Transform eyeOrigin;
	public GameObject headLight;
	public GameObject deathEffect;

	public StateMachine stateMachine;

	[HideInInspector]
	public PotentialTarget currentTarget;

	void Awake()
	{
		stateMachine = new StateMachine(this);
		stateMachine.AddState(new WardenIdle());
		stateMachine.AddState(new WardenPatrol());
		stateMachine.AddState(new WardenAttack());
		stateMachine.AddState(new WardenDie());
	}

	void Start()
	{
		homeLocation = transform.position;
	}

	void Update()
	{
		if(damageable.hitPoints > 0)
		{
			if(damageable.TakeAllDamage() > 0)
			{
				animator.SetTrigger("hit");
			}
			currentTarget = vision.GetClosestActiveTarget();
		}
		else
		{
			stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	public void OnDie()
	{
		BroadcastMessage("TurnOff");
		aiAudio.PlayDeathSound();
		headLight.SetActive(false);
		deathEffect.SetActive(true);
		GetComponent<AITarget>().targetActive = false;
		GetComponent<PathSpring>().enabled = false;

		ArgonMain.instance.enemiesKilled += 1;
	}
}
