/*
 * Controls a boss with bite, bat-swarm and acid attacks chosen by distance and facing. Components
 * and a five-state machine are set up in Start, not Awake, so stateMachine can only be used after
 * Start. While alive, Update plays gibberish, turns drained damage into a hit animation and
 * refreshes the nearest target; otherwise it forces Die, and then it ticks the machine.
 * AttackTarget picks an attack each frame it is called, and each attack coroutine resets the
 * shared attack timer before its wind-up, sets its own cooldown, then strikes. OnDie arrives as a
 * message and starts the Die coroutine, which counts the kill and may complete a quest.
 */
using UnityEngine;
using System.Collections;
using radium;
using System.Collections.Generic;

public class SilkenMotherAI : MonoBehaviour {
	public Animator animator;

	private float timeSinceAcidSpit;
	private float timeSinceBite;
	private float timeSinceBatSpit;

	private float timeTillAcidSpit;
	private float timeTillBite;
	private float timeTillBatSpit;

	private float timeSinceAttack;

	public Transform spitPoint;

	public SmoothLookAt lookAt;

	public GameObject deathEffect;

	[Header("Bite Attack")]
	public AudioClip biteClip;
	private float biteVolume = 1;
	private Damage biteDamage = new Damage(30, DamageType.BLUDGEON);
	private LayerMask biteLayers;

	[Header("Acid Attack")]
	public AudioClip spitClip;
	private float spitVolume = 1;

	[Header("Bat Swarm Attack")]
	public GameObject swarm;
	public GameObject lastSpawnedSwarm;
	public AudioClip spawnSwarmClip;
	private float spawnSwarmVolume = 1;

	private float attackDelay = 2;

	[Header("Generic Audio")]
	public AudioClip dieClip;
	private float dieVolume = 1;
	public AudioClip spawnClip;
	private float spawnVolume = 1;
	private AudioSource source;

	[Header("Gibberish Audio")]
	public AudioClip[] gibberClips;
	private RandomAudioPlayer gibberishPlayer;

	[HideInInspector]
	public Vector3 spawnHome;

	[HideInInspector]
	public VoxelMovement voxelMovement;
	Damageable damageable;
	AIVision vision;
	AITarget target;
	AIProjectileLauncher projectileLauncher;

	public PotentialTarget currentTarget;

	public StateMachine stateMachine;

	private void Awake () {
		source = SoundUtils.AddAudioSource(gameObject, true);
		source.maxDistance = 80;

		gibberishPlayer = new RandomAudioPlayer(gameObject, true, gibberClips);

		// Bitmask of the Player, NPCs and NPCGhosts layers, joined with | so the bite hits any of
		// them.
		biteLayers = 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("NPCs") | 1 << LayerMask.NameToLayer("NPCGhosts");
	}

	private void Start() {
		voxelMovement = GetComponent<VoxelMovement>();
		damageable = GetComponent<Damageable>();
		vision = GetComponent<AIVision>();
		target = GetComponent<AITarget>();
		projectileLauncher = GetComponent<AIProjectileLauncher>();

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new SilkenMotherIdle());
		stateMachine.AddState(new SilkenMotherPatrol());
		stateMachine.AddState(new SilkenMotherAggro());
		stateMachine.AddState(new SilkenMotherAttack());
		stateMachine.AddState(new SilkenMotherDie());

		source.PlayOneShot(spawnClip, spawnVolume);

		spawnHome = transform.position;
	}

	private void Update() {
		if(damageable.hitPoints > 0) {
			gibberishPlayer.Update();
			TakeDamage();

			currentTarget = vision.GetClosestActiveTarget();
		} else {
			this.stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	private void TakeDamage() {
		if(damageable.TakeAllDamage() > 0) {
			animator.SetTrigger("hit");
		}
	}

	private void OnDie() {
		StartCoroutine(Die());
	}
	
	private IEnumerator Die() {
		// Stops movement and later clears targetActive on this boss's own AITarget.
		voxelMovement.moveToTarget = false;
		animator.SetTrigger("die");
		source.PlayOneShot(dieClip, dieVolume);

		target.targetActive = false;
		deathEffect.SetActive(true);

		//Notification stuff
		ArgonMain.instance.enemiesKilled++;
		//end of notification stuff

		yield return new WaitForSeconds(3);

		// The quest is completed only in the FLORID_PEAKS biome; in other biomes the coroutine
		// just ends after the 3 s wait.
		BiomeEnum level = TerrainManager.instance.biome;
		switch(level) {
			case BiomeEnum.FLORID_PEAKS:
				QuestManager.instance.CompleteQuest(Quest.KILL_SILKEN_MOTHER);
				break;
		}
	}

	public void AttackTarget(PotentialTarget target) {
		Transform t = target.target.targetTransform;

		Vector3 toTarget = (t.position - transform.position);
		float distance = toTarget.magnitude;
		float viewAngle = Vector3.Angle(transform.forward, toTarget.normalized);

		timeSinceAttack += Time.deltaTime;
		timeSinceAcidSpit += Time.deltaTime;
		timeSinceBite += Time.deltaTime;
		timeSinceBatSpit += Time.deltaTime;

		// Checks run in priority order and each launch returns. At distance 20 and angle 10, bats
		// win over acid; at distance 10 and angle 60 nothing fires, since bite needs under 45° and
		// bats need 15 or more. Cooldowns start at 0, so each attack is ready once attackDelay (2
		// s) has passed.
		if(distance <= 15 && viewAngle < 45 && timeSinceBite > timeTillBite && timeSinceAttack > attackDelay && target.isVisible) {
			StartCoroutine(this.BiteAttack(t));
			return;
		}
		
		// A new swarm waits until the last one is destroyed, which Unity's null comparison reports
		// as null.
		if(distance < 40 && distance >= 15 && timeSinceBatSpit > timeTillBatSpit && timeSinceAttack > attackDelay && lastSpawnedSwarm == null) {
			StartCoroutine(this.SpitBats(t));
			return;
		}

		if(distance < 70 && viewAngle < 35 && timeSinceAcidSpit > timeTillAcidSpit && timeSinceAttack > attackDelay && target.isVisible) {
			StartCoroutine(this.SpitAcid(t));
			return;
		}
	}

	public IEnumerator SpitAcid(Transform target) {
		// Resetting timeSinceAttack before the 0.55 s wind-up blocks another attack during it,
		// since attackDelay is 2 s.
		timeSinceAttack = 0;
		timeSinceAcidSpit = 0;
		timeTillAcidSpit = Random.Range(2f, 5f);

		animator.SetTrigger("acid_spit");
		yield return new WaitForSeconds(0.55f);

		source.PlayOneShot(spitClip, spitVolume);
		projectileLauncher.FireAtTarget(target);
	}

	public IEnumerator SpitBats(Transform target) {
		timeSinceAttack = 0;
		timeSinceBatSpit = 0;
		timeTillBatSpit = Random.Range(15f, 20f);

		animator.SetTrigger("bat_spit");
		yield return new WaitForSeconds(1.0f);

		source.PlayOneShot(spawnSwarmClip, spawnSwarmVolume);
		GameObject bats = Instantiate(swarm, spitPoint.position, Quaternion.identity) as GameObject;
		bats.SetActive(true);
		// Kept so AttackTarget spawns no second swarm while this one exists.
		this.lastSpawnedSwarm = bats;
	}
								
	public IEnumerator BiteAttack(Transform target) {
		timeSinceAttack = 0;
		timeSinceBite = 0;
		timeTillBite = Random.Range(1f, 3f);
		
		animator.SetTrigger("bite");
		yield return new WaitForSeconds(0.2f);
		
		source.PlayOneShot(biteClip, biteVolume);

		// Deals 30 bludgeon damage in a sphere at spitPoint to objects on the bite layers.
		AreaDamage.DamageSphere(spitPoint.position, biteLayers, biteDamage, 10.0f, false);
	}
}
