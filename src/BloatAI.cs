/*
 * Runs an enemy that attacks with two vine attacks and spawned poppers. Awake gathers components,
 * builds a state machine with idle, patrol, attack and die states, and sets up gibberish and
 * one-shot audio. Each Update first applies pending damage. It then either refreshes the closest
 * visible target or, at zero hit points, forces the die state, and finally ticks the state
 * machine. AttackPlayer and the two coroutines are public entry points for attacks and the death
 * sequence, and they share the target, the timers and the reused block list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using radium;

public class BloatAI : MonoBehaviour {

	public Animator animator;
	public Transform root;
	public Damageable damageable;

	[Header("Visuals")]
	public SkinnedMeshRenderer skinMesh;
	public GameObject deathEffect;

	[Header("Gibberish Audio")]
	public AudioClip[] gibberClips;

	private RandomAudioPlayer gibberishPlayer;

	[Header("Other Audio")]
	public AudioClip spawnClip;

	public AudioClip dieClip;
	public AudioClip hitClip;

	private AudioSource mainSource;
	private float spawnVolume = 1f;
	private float dieVolume = 1f;
	private float hitVolume = 1f;

	[Header("Tentacle Attack")]
	public VineAttack vineAttackA;

	public VineAttack vineAttackB;

	private float timeSinceTentacleAttack;
	private float tentacleAttackDelay = 3f;

	[Header("Spawn Poppers")]
	public PooledType popperPrefab;

	public Transform popperSpawnPoint;

	private float timeSincePopperSpawn;

	// other stuff
	[HideInInspector]
	public PotentialTarget currentTarget;

	private AIVision vision;

	[HideInInspector]
	public VoxelMovement voxelMovement;

	[HideInInspector]
	public StateMachine stateMachine;

	[HideInInspector]
	public Vector3 tetherOrigin;

	private TerrainManager terrain;

	void Awake() {
		// find stuff
		vision = GetComponent<AIVision>();
		voxelMovement = GetComponent<VoxelMovement>();

		terrain = TerrainManager.instance;

		// create lists
		blocks = new List<IntVec3>();

		// instantiate state machine
		stateMachine = new StateMachine(this);

		// add states
		stateMachine.AddState(new BloatIdle());
		stateMachine.AddState(new BloatPatrol());
		stateMachine.AddState(new BloatAttack());
		stateMachine.AddState(new BloatDie());

		// setup other things
		gibberishPlayer = new RandomAudioPlayer(gameObject, true, gibberClips);

		mainSource = SoundUtils.AddAudioSource(gameObject, true);
		mainSource.maxDistance = 80.0f;
	}

	void Start() {
		// The spawn position is stored as the tether origin before any movement happens.
		tetherOrigin = transform.position;

		mainSource.PlayOneShot(spawnClip, spawnVolume);
	}

	void Update() {
		// handle damage
		TakeDamage();

		// get target and update state machine
		if (damageable.hitPoints > 0) {
			currentTarget = vision.GetClosestActiveTarget();
		}
		else {
			stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	private void TakeDamage() {
		if (damageable.TakeAllDamage() > 0) {
			// play anim
			animator.SetTrigger("hit");

			mainSource.PlayOneShot(hitClip, hitVolume);
		}
	}

	public void PlayGibberish() {
		gibberishPlayer.Update();
	}

	/// <summary>
	/// Scratch list that GetTopBlocks fills on each AttackPlayer call. It is created once in Awake
	/// and reused across calls rather than reallocated.
	/// </summary>
	private List<IntVec3> blocks;

	public void AttackPlayer() {
		if (currentTarget == null) {
			return;
		}

		// The vine timer advances only on calls that have a target, so time spent without a target
		// does not count toward the next attack.
		timeSinceTentacleAttack += Time.deltaTime;

		Vector3 playerPos = currentTarget.target.targetTransform.position;

		terrain.GetTopBlocks(terrain.WorldSpaceToWorldVoxel(playerPos), 2, ref blocks);

		if (blocks.Count > 0) {
			// Vines launch only when the first top block at the target's voxel column is above y
			// 10 and the delay has passed. The delay starts at 3 seconds and is redrawn between 1
			// and 3 after each launch.
			if (blocks[0].y > 10 && timeSinceTentacleAttack > tentacleAttackDelay) {
				VineAttack vine = null;

				if (vineAttackA.activeVines <= 0) {
					vine = vineAttackA;
				}

				// When both vine attacks are idle, B is used because its check comes second. If
				// both are busy, nothing launches and the timer keeps running.
				if (vineAttackB.activeVines <= 0) {
					vine = vineAttackB;
				}

				if (vine != null) {
					timeSinceTentacleAttack = 0f;
					tentacleAttackDelay = UnityEngine.Random.Range(1f, 3f);
					vine.AttackPosition(playerPos);
				}
			}
		}

		timeSincePopperSpawn += Time.deltaTime;

		// SpawnPopper resets the popper timer at once, so this check cannot start a second spit
		// during the half-second wait.
		if (timeSincePopperSpawn > 4f && EnemyManager.instance.poppers.Count < 3) {
			StartCoroutine(SpawnPopper());
		}
	}

	public IEnumerator SpawnPopper() {
		timeSincePopperSpawn = 0f;

		animator.SetTrigger("spit");

		yield return new WaitForSeconds(0.5f);

		// spawn popper
		GameObject popper = ObjectPool.instance.GetObjectFromPool(popperPrefab, popperSpawnPoint.position, true);
		// Each spawned popper is tethered to this bloat's transform.
		popper.GetComponentInChildren<PopperAI>().tetherLocation = transform;
	}

	public IEnumerator DeathSequence() {
		mainSource.PlayOneShot(dieClip, dieVolume);

		GetComponent<AITarget>().targetActive = false;

		// The kill quest completes only when the terrain biome is this one.
		if (TerrainManager.instance.biome == BiomeEnum.MOTTLED_SLAG) {
			QuestManager.instance.CompleteQuest(Quest.KILL_BLOAT);
		}

		yield return new WaitForSeconds(2.5f);

		vision.enabled = false;
		deathEffect.SetActive(true);

		// make sure renderer stays active and has no shadows as it gets smaller
		skinMesh.updateWhenOffscreen = true;
		skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		ArgonMain.instance.enemiesKilled++;
	}
}
