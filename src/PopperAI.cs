/*
 * Runs a small flying enemy and the egg it hatches from. Each frame PopperAI.Update refreshes the
 * tether point and the nearest target. If hit points are down to zero or the tether transform is
 * gone, it forces the Die state instead, and then it ticks a state machine whose states steer
 * VoxelMovement. Idle waits 1–4 s and then flies to a point near the tether, Patrol returns to
 * Idle once movement halts, and both switch to Attack as soon as currentTarget is set. Die
 * broadcasts OnDie through the parent hierarchy, which PopperAI handles, and destroys the parent
 * 10 s later; PopperEgg settles, rights itself, spawns a pooled object and removes itself.
 */
using System.Collections.Generic;
using SSAA;
using UnityEngine;
using System.Collections;

public class PopperIdle : State
{
	public PopperAI ai;
	float timeInState = 0f;
	TerrainManager terrain;
	float randIdleTime = 2f;
	
	public PopperIdle()
	{
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}
	
	public override void Initialize()
	{
		// The cast needs the machine's owner to be a PopperAI, as built in PopperAI.Awake.
		ai = (PopperAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeInState = 0f;
		randIdleTime = Random.Range(1f, 4f);
		ai.animator.SetTrigger("idle");
		ai.voxelMovement.halted = true;
	}

	public override void Update()
	{
		timeInState += Time.deltaTime;

		// A target takes priority over wandering, so the timer check below is skipped on that
		// frame.
		if (ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}

		// Time to wander
		if (timeInState > randIdleTime)
		{
			// Patrol points are drawn around the tether point rather than the current position,
			// which keeps wandering anchored to tetherLocation.
			Vector3 randPatrolPoint = AIUtils.GetRandFlightPatrolPoint( terrain, ai.tetherPoint, 30f, 50f );
			ai.voxelMovement.target = randPatrolPoint;
			parent.TransitionTo(StateLabel.Patrol);
			return;
		}
	}
}

public class PopperAttack : State
{
	public PopperAI ai;
	float randomeSwoopTime = 0f;
	float timeSinceSwooped = 0f;
	float timeSinceAttack = 0f;
	Vector3 lastTargetLocation;

	public PopperAttack()
	{
		label = StateLabel.Attack;
	}
	
	public override void Initialize()
	{
		ai = (PopperAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		randomeSwoopTime = Random.Range(0.5f, 3f);
		timeSinceAttack = 0f;
		// Idle and Patrol enter Attack only after seeing a non-null currentTarget, which this
		// dereference relies on.
		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
		// With path orientation off, the targetFacing set in Update controls rotation; ExitState
		// turns it back on.
		ai.voxelMovement.orientToPath = false;
	}
	
	public override void ExitState()
	{
		ai.voxelMovement.orientToPath = true;
	}
	
	public override void Update()
	{
		// If we don't have a target, revert back to our last known location and cautiously investigate
		if (ai.currentTarget == null)
		{
			// Time without a target adds up across frames, and past 1 s the popper flies to where
			// the target stood when Attack was entered.
			timeSinceAttack += Time.deltaTime;
			if (timeSinceAttack > 1.0f)
			{
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo(StateLabel.Patrol);
			}
			return;
		}

		Vector3 forward = (ai.currentTarget.target.targetTransform.position - ai.transform.position);
		forward.Normalize();
		// Zeroing y after normalizing keeps the facing horizontal, so the vector is shorter than 1
		// when the target is above or below: direction (0.6, 0.8, 0) becomes (0.6, 0, 0).
		forward.y = 0f;
		
		ai.voxelMovement.targetFacing = forward;
		
		if (timeSinceSwooped > randomeSwoopTime)
		{
			randomeSwoopTime = Random.Range(1f, 3f);
			timeSinceSwooped = 0f;

			// The offset is up to 20–30 units in any direction, and its y is replaced by 2–10, so
			// each swoop point sits 2–10 units above tether height.
			Vector3 newPosition = Random.insideUnitSphere * Random.Range(20f, 30f);
			newPosition.y = Random.Range(2f, 10f);

			ai.voxelMovement.target = ai.tetherPoint + newPosition;
		}
		timeSinceSwooped += Time.deltaTime;

		// ShootAtTarget dereferences currentTarget, which the early return above keeps non-null
		// here.
		ai.ShootAtTarget();
		MusicManager.instance.PlayerIsInDanger();
	}
}

public class PopperPatrol : State
{
	public PopperAI ai;
	float timeInState = 0f;

	public PopperPatrol()
	{
		label = StateLabel.Patrol;
	}

	public override void Initialize()
	{
		ai = (PopperAI)parent.monoBehavior;
	}

	public override void EnterState()
	{
		timeInState = 0f;
	}

	public override void Update()
	{
		timeInState += Time.deltaTime;

		if (ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}

		if (timeInState > 2.0f && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}

public class PopperDie : State
{
	public PopperAI ai;
	float time;
	
	public PopperDie()
	{
		label = StateLabel.Die;
	}

	public override void Initialize()
	{
		ai = (PopperAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		// OnDie reaches every component under the parent that defines it, including
		// PopperAI.OnDie.
		ai.transform.parent.BroadcastMessage("OnDie");
		time = 0f;
	}

	public override void Update()
	{
		time += Time.deltaTime;
		if (time > 10f)
			GameObject.Destroy(ai.transform.parent.gameObject);
	}
}

public class PopperAI : MonoBehaviour 
{
	[Header("Components")]
	public Transform tetherLocation;
	/// <summary>
	/// Centre for wandering and swoops: set to the spawn position on enable, then overwritten from
	/// tetherLocation on each living frame.
	/// </summary>
	public Vector3 tetherPoint;
	public Animator animator;
	[HideInInspector]
	public VoxelMovement voxelMovement;
	[HideInInspector]
	public AIVision vision;
	[HideInInspector]
	public Rigidbody body;
	Damageable damageable;
	[HideInInspector]
	public PotentialTarget currentTarget;
	[HideInInspector]
	public StateMachine stateMachine;

	[Header("Attack")]
	public AIProjectileLauncher launcher;
	/// <summary>
	/// Counts down only while ShootAtTarget is called and starts at 0, so the first call fires at
	/// once.
	/// </summary>
	float timeTillShot;

	[Header("Visuals / Effects")]
	public GameObject explosion;
	public GameObject mesh;

	[Header("Audio")]
	AudioSource source;
	public AudioClip attackClip;
	public AudioClip dieClip;
	public AudioClip aggroClip;
	public AudioClip ambientLoop;

	AudioSource loopSource;

	float attackVolume = 1f;
	float dieVolume = 1f;
	float aggroVolume = 1f;
	float ambientVolume = 1f;

	void Awake()
	{
		// Two sources let the ambient loop keep playing while the one-shot clips share the other.
		source = SoundUtils.AddAudioSource(gameObject, true);
		loopSource = SoundUtils.AddAudioSource(gameObject, true);
		loopSource.loop = true;
		loopSource.maxDistance = 20f;
		loopSource.clip = ambientLoop;
		loopSource.volume = ambientVolume;

		voxelMovement = GetComponent<VoxelMovement>();
		vision = GetComponent<AIVision>();
		damageable = GetComponent<Damageable>();
		body = GetComponent<Rigidbody>();

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new PopperIdle());
		stateMachine.AddState(new PopperPatrol());
		stateMachine.AddState(new PopperAttack());
		stateMachine.AddState(new PopperDie());
	}

	void OnEnable()
	{
		// Each enable restarts the popper in Idle and adds it to EnemyManager.poppers, whose count
		// PrimeTormentAI uses to cap egg drops.
		stateMachine.TransitionTo(StateLabel.Idle);
		loopSource.Play();

		if (EnemyManager.instance != null)
			EnemyManager.instance.poppers.Add(this);

		tetherPoint = transform.position;
	}
	
	void Update()
	{
		// A missing tetherLocation sends the popper to Die in the same way as zero hit points.
		if (damageable.hitPoints > 0f && tetherLocation != null)
		{
			tetherPoint = tetherLocation.position;
			currentTarget = vision.GetClosestActiveTarget();
		}
		else
		{
			stateMachine.TransitionTo(StateLabel.Die);
		}

		// Runs after the target refresh, so the states see this frame's currentTarget.
		stateMachine.Update();
	}

	public void PlayAggroSound()
	{
		source.PlayOneShot(aggroClip, aggroVolume);
	}

	public void PlayAttackSound()
	{
		source.PlayOneShot(attackClip, attackVolume);
	}

	public void ShootAtTarget()
	{
		// Example: after a shot sets 1.5 s, about 90 frames pass at 60 fps before the next
		// FireAtTarget.
		timeTillShot -= Time.deltaTime;
		if (timeTillShot <= 0f)
		{
			launcher.FireAtTarget(currentTarget.target.targetTransform);
			timeTillShot = Random.Range(1f, 2f);
		}
	}

	void OnDie()
	{
		source.PlayOneShot(dieClip, dieVolume);
		loopSource.Stop();
		voxelMovement.enabled = false;
		mesh.SetActive(false);
		explosion.SetActive(true);

		// Matches the Add in OnEnable, so the poppers count only holds living poppers.
		EnemyManager.instance.poppers.Remove(this);

		ArgonMain.instance.enemiesKilled++;
	}

	/// <summary>
	/// Undoes OnDie's visual and movement changes and returns the rigidbody to kinematic,
	/// gravity-free control.
	/// </summary>
	public void ResetPoolState()
	{
		voxelMovement.enabled = true;
		mesh.SetActive(true);
		body.isKinematic = true;
		body.useGravity = false;
		explosion.SetActive(false);
		damageable.ResetPoolState();
	}
}

public class PopperEgg : MonoBehaviour
{
	public Animator animator;
	public PooledType spawnType;
	public GameObject deathEffect;
	public bool crack;

	bool cracked = false;
	Rigidbody body;
	/// <summary>
	/// Not reset in OnEnable; ResetPoolState zeroes it along with both crack flags.
	/// </summary>
	float timeAlive = 0f;

	public AudioClip spawnClip;
	public AudioClip crackClip;
	AudioSource source;
	float spawnVolume = 0.5f;
	float crackVolume = 1f;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		source = SoundUtils.AddAudioSource(gameObject, true);
	}

	void OnEnable()
	{
		source.pitch = Random.Range(0.5f, 2f);
		source.PlayOneShot( spawnClip, spawnVolume );
	}

	void Update()
	{
		timeAlive += Time.deltaTime;

		// The 1 s grace lets the egg fall before its speed is tested, and cracked stops a second
		// coroutine from starting.
		if (!cracked && timeAlive > 1f)
		{
			// Cracks once speed drops under 0.25, or straight away if crack was set from outside.
			if (body.velocity.magnitude < 0.25f || crack)
				StartCoroutine(Crack());
		}
	}

	IEnumerator Crack()
	{
		cracked = true;
		// Kinematic mode stops physics, so collisions don't fight the rotation below.
		body.isKinematic = true;

		float blendTime = 1.5f;
		while (blendTime > 0d)
		{
			// Turns toward upright at 150°/s for 1.5 s, up to 225°, which covers any tilt since a
			// tilt is at most 180°.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.identity, 
				Time.deltaTime * 150f);
			blendTime -= Time.deltaTime;
			yield return null;
		}

		animator.SetTrigger("crack");

		source.pitch = Random.Range(0.5f, 2f);
		source.PlayOneShot( crackClip, crackVolume );

		// Spawns the pooled spawnType where the egg rests, before the shell's death effect and
		// removal.
		ObjectPool.instance.GetObjectFromPool(spawnType, transform.position, true);

		yield return new WaitForSeconds( 0.5f );
		deathEffect.SetActive(true);

		yield return new WaitForSeconds( 2.5f );
		GameObject.Destroy( gameObject );
	}

	public void ResetPoolState()
	{
		timeAlive = 0f;
		body.isKinematic = false;
		cracked = false;
		crack = false;
		deathEffect.SetActive(false);
	}
}
