/*
 * Drives a boss whose health is the sum of its eyes' hit points. Each frame PrimeTormentAI.Update
 * drains damage from the first three eyes and plays a hit animation and sound for each eye that
 * was hit. It then picks the nearest target, or forces Die once no eye has a whole hit point left,
 * and ticks the state machine. The Attack state aims the eyes, plays gibberish, drops eggs and
 * swoops near the target's position at entry, staying within 35 units of the start point. Die
 * starts DeathSequence, which reaches the end cutscene at 9.5 s, and the state destroys the parent
 * at 13 s.
 */
using System.Collections.Generic;
using SSAA;
using UnityEngine;
using System.Collections;

public class PrimeTormentIdle : State
{
	PrimeTormentAI ai;
	float timeInState = 0f;
	TerrainManager terrain;
	float randIdleTime = 2f;
	
	public PrimeTormentIdle()
	{
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}
	
	public override void Initialize()
	{
		ai = (PrimeTormentAI)parent.monoBehavior;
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
		
		if (ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}
		
		// Time to wander
		if (timeInState > randIdleTime)
		{
			// Patrol points are picked around the current position, so repeated wandering can
			// drift; only the Attack swoop is held near tetherOrigin.
			Vector3 randPatrolPoint = AIUtils.GetRandFlightPatrolPoint(terrain, ai.gameObject.transform.position, 30f, 50f);
			ai.voxelMovement.target = randPatrolPoint;
			parent.TransitionTo(StateLabel.Patrol);
			return;
		}
	}
}

public class PrimeTormentAttack : State
{
	public PrimeTormentAI ai;
	float randomeSwoopTime = 0f;
	float timeSinceSwooped = 0f;
	float timeSinceAttack = 0f;
	Vector3 lastTargetLocation;

	public PrimeTormentAttack()
	{
		label = StateLabel.Attack;
	}
	
	public override void Initialize()
	{
		ai = (PrimeTormentAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		randomeSwoopTime = Random.Range(0.5f, 3f);
		timeSinceAttack = 0f;
		// Recorded once on entry, and every swoop point in this attack is built around it.
		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
	}
	
	public override void ExitState()
	{

	}
	
	public override void Update()
	{
		// If we don't have a target, revert back to our last known location and cautiously investigate
		if (ai.currentTarget == null)
		{
			timeSinceAttack += Time.deltaTime;
			if (timeSinceAttack > 1.0f)
			{
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo(StateLabel.Patrol);
			}
			return;
		}

		// Faces the target only while it is visible; otherwise orientation follows the movement
		// path.
		if (ai.currentTarget != null && ai.currentTarget.isVisible)
		{
			Vector3 forward = ai.currentTarget.direction;
			forward.Normalize();
			forward.y = 0f;
			
			ai.voxelMovement.targetFacing = forward;
			ai.voxelMovement.orientToPath = false;
		}
		else
		{
			ai.voxelMovement.orientToPath = true;
		}	

		ai.LookAtTarget();
		ai.PlayGibberish();
		ai.DropEggsFromBottomMouth();
		
		// A new swoop waits for the previous move to finish (halted) and for a 2–5 s timer.
		if (ai.voxelMovement.halted && timeSinceSwooped > randomeSwoopTime)
		{
			randomeSwoopTime = Random.Range(2f, 5f);
			timeSinceSwooped = 0f;

			Vector3 newPosition = Random.insideUnitSphere * Random.Range(20f, 30f);
			newPosition.y = Random.Range(2f, 10f);
			newPosition += lastTargetLocation;
			// Clamps the offset from tetherOrigin to 35 units: with tetherOrigin (0,0,0), a
			// candidate at (50,0,0) becomes (35,0,0).
			newPosition = ai.tetherOrigin + Vector3.ClampMagnitude(newPosition - ai.tetherOrigin, 35f);
			ai.voxelMovement.target = newPosition;
		}
		timeSinceSwooped += Time.deltaTime;

		MusicManager.instance.PlayerIsInDanger();
	}
}

public class PrimeTormentPatrol : State
{
	public PrimeTormentAI ai;
	float timeInState = 0f;

	public PrimeTormentPatrol()
	{
		label = StateLabel.Patrol;
	}
	
	public override void Initialize()
	{
		ai = (PrimeTormentAI)parent.monoBehavior;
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

public class PrimeTormentDie : State
{
	public PrimeTormentAI ai;
	private float time;
	private bool screamed;

	public PrimeTormentDie()
	{
		label = StateLabel.Die;
	}
	
	public override void Initialize()
	{
		ai = (PrimeTormentAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		ai.animator.SetTrigger("die");
		ai.transform.parent.BroadcastMessage("OnDie");
		// The coroutine runs on the MonoBehaviour, apart from state updates, and its 9.5 s of
		// waits end before the 13 s destroy below.
		ai.StartCoroutine(ai.DeathSequence());
		time = 0f;
		screamed = false;
	}

	public override void Update()
	{
		time += Time.deltaTime;

		if (time > 1f && !screamed)
		{
			screamed = true;
		}

		// Leaves DeathSequence time to trigger the end cutscene before the parent object is
		// destroyed.
		if (time > 13f)
			GameObject.Destroy(ai.transform.parent.gameObject);
	}
}

[System.Serializable]
public class DestructableEye
{
	public bool dead;
	public Damageable damageable;
	public GameObject intactGeo;
	public GameObject destroyedGeo;
	public SmoothLookAt lookAt;
	public AITarget target;
	public GameObject bloodSplat;

	public void Die()
	{
		// The dead flag makes repeated calls do nothing, leaving the swapped geometry and disabled
		// look-at as they are.
		if (dead)
			return;

		dead = true;
		intactGeo.SetActive(false);
		destroyedGeo.SetActive(true);
		lookAt.enabled = false;
		// Clears targetActive on the eye's AITarget.
		target.targetActive = false;
		bloodSplat.SetActive(true);
	}

	public void LookAt(Transform point)
	{
		lookAt.target = point;
		lookAt.lookAt = true;
	}
}

public class PrimeTormentAI : MonoBehaviour 
{
	public Animator animator;
	public Transform root;

	[Header("Damageable Eyes")]
	public DestructableEye[] eyes;

	[Header("Visuals")]
	public SkinnedMeshRenderer skinMesh;
	public GameObject deathEffect;

	[Header("Gibberish Audio")]
	public AudioClip[] gibberClips;
	RandomAudioPlayer gibberishPlayer;

	[Header("Other Audio")]
	public AudioClip spawnClip;
	public AudioClip dieClip;
	public AudioClip eyeDieClip;
	public AudioClip eyeHitClip;
	AudioSource mainSource;

	[Header("Bottom Mouth Attack")]
	public Transform eggDropPoint;
	public PooledType eggType;
	float timeSinceDroppedEgg = 0f;
	float spawnVolume = 1f;
	float dieVolume = 1f;
	float eyeDieVolume = 1f;
	float eyeHitVolume = 1f;

	[HideInInspector]
	public PotentialTarget currentTarget;
	AIVision vision;
	[HideInInspector]
	public VoxelMovement voxelMovement;
	float timeTillDropEgg = 3f;

	[HideInInspector]
	public StateMachine stateMachine;
	[HideInInspector]
	public Vector3 tetherOrigin;

	void Awake()
	{
		vision = GetComponent<AIVision>();
		voxelMovement = GetComponent<VoxelMovement>();

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new PrimeTormentIdle());
		stateMachine.AddState(new PrimeTormentPatrol());
		stateMachine.AddState(new PrimeTormentAttack());
		stateMachine.AddState(new PrimeTormentDie());

		gibberishPlayer = new RandomAudioPlayer( gameObject, true, gibberClips );
		mainSource = SoundUtils.AddAudioSource(gameObject, true);
		mainSource.maxDistance = 80f;

		// Every eye starts at 15, so three eyes give the boss 45 hit points in total.
		int hp = 15;
		for (int i = 0; i < eyes.Length; i++)
		{
			eyes[i].damageable.hitPoints = hp;
			eyes[i].damageable.maxHitPoints = hp;
		}
	}

	void Start()
	{
		// Recorded once in Start; Attack keeps swoop targets within 35 units of this point.
		tetherOrigin = transform.position;
		mainSource.PlayOneShot( spawnClip, spawnVolume );
	}

	void Update()
	{
		// Damage is drained before the total is read, so the death check sees this frame's hits.
		TakeDamage();
		if (GetTotalHitPointsLeft() > 0)
		{
			currentTarget = vision.GetClosestActiveTarget();
		}
		else
		{
			stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	void TakeDamage() 
	{
		// Indices 0, 1 and 2 act as the top, left and bottom eyes here and in the Kill methods, so
		// eyes needs at least three entries.
		if (eyes[0].damageable.TakeAllDamage() > 0f)
		{
			animator.SetTrigger("topeye_hit");
			mainSource.PlayOneShot( eyeHitClip, eyeHitVolume );
		}
		
		if (eyes[1].damageable.TakeAllDamage() > 0f)
		{
			animator.SetTrigger("lefteye_hit");
			mainSource.PlayOneShot( eyeHitClip, eyeHitVolume );
		}
		
		if (eyes[2].damageable.TakeAllDamage() > 0f)
		{
			animator.SetTrigger("bottomeye_hit");
			mainSource.PlayOneShot( eyeHitClip, eyeHitVolume );
		}
	}

	public void LookAtTarget()
	{
		if (currentTarget != null)
		{
			Transform t = currentTarget.target.transform;
			for (int i = 0; i < eyes.Length; i++)
			{
				eyes[i].LookAt(t);
			}
		}
		else
		{
			// With no target the eyes stop tracking but keep their last target reference.
			for (int i = 0; i < eyes.Length; i++)
			{
				eyes[i].lookAt.lookAt = false;
			}
		}
	}

	public void PlayGibberish()
	{
		gibberishPlayer.Update();
	}

	public void DropEggsFromBottomMouth()
	{
		if (currentTarget == null)
			return;

		timeSinceDroppedEgg += Time.deltaTime;

		// The first drop comes 3 s after a target appears and later ones every 1–3 s, with none
		// while ten or more poppers are registered.
		if (timeSinceDroppedEgg > timeTillDropEgg && EnemyManager.instance.poppers.Count < 10 )
		{
			timeSinceDroppedEgg = 0f;
			timeTillDropEgg = Random.Range(1f, 3f);

			GameObject go = ObjectPool.instance.GetObjectFromPool(eggType, eggDropPoint.position, true);
			float r = 200f;
			// A random spin of up to 200 on each axis plus a downward push makes eggs tumble out;
			// the pooled egg needs a Rigidbody in its children.
			Vector3 torque = new Vector3( Random.Range(-r, r), Random.Range(-r, r), Random.Range(-r, r));

			Rigidbody b = go.GetComponentInChildren<Rigidbody>();
			b.AddTorque(torque);
			b.AddForce( Vector3.down * 25f);
		}
	}

	public void KillTopEye()
	{
		// Each Kill method plays the eye death sound even when the eye was already dead.
		eyes[0].Die();
		PlayEyeDie();
	}

	public void KillLeftEye()
	{
		eyes[1].Die();
		PlayEyeDie();
	}

	public void KillBottomEye()
	{
		eyes[2].Die();
		PlayEyeDie();
	}

	void PlayEyeDie()
	{
		mainSource.PlayOneShot( eyeDieClip, eyeDieVolume );
	}

	public int GetTotalHitPointsLeft()
	{
		int total = 0;
		for (int i = 0; i < eyes.Length; i++)
		{
			// Truncates and clamps at 0 so an overkilled eye doesn't cancel the others: hit points
			// 15, -5 and 0.7 total 15, and the boss counts as dead once every eye is below 1.
			int hp = (int)eyes[i].damageable.hitPoints;
			total += hp < 0 ? 0 : hp;
		}
		return total;
	}

	public IEnumerator DeathSequence()
	{
		mainSource.PlayOneShot( dieClip, dieVolume );

		yield return new WaitForSeconds( 4.5f );

		for (int i = 0; i < eyes.Length; i++)
		{
			// Hides the wrecked eyes as the death effect takes over.
			eyes[i].destroyedGeo.SetActive(false);
		}

		vision.enabled = false;
		deathEffect.SetActive(true);
		skinMesh.updateWhenOffscreen = true;
		skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		yield return new WaitForSeconds( 5f );

		// The kill is counted 9.5 s after death starts, just before the end cutscene is triggered.
		ArgonMain.instance.enemiesKilled++;
		ArgonMain.instance.TriggerEndCutscene();
	}
}
