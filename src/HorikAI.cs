using SSAA;
using UnityEngine;

#if HORIK_SHORT_COPY // HorikIdle and HorikPatrol are built from HorikIdleAndPatrol.cs, the fuller copy
public class HorikIdle : State
{
	private HorikAI ai;
	float timeInState = 0f;
	TerrainManager terrain;

	public HorikIdle()
	{
		label = StateLabel.Idle;
		terrain = TerrainManager.instance;
	}

	public override void Initialize()
	{
		ai = (HorikAI)parent.monoBehavior;
	}

	public override void EnterState()
	{
		timeInState = 0f;
		ai.voxelMovement.halted = true;
	}

	public override void Update()
	{
		timeInState += Time.deltaTime;

		if (ai.currentTarget != null)
		{
			// A visible target overrides the idle timer, so aggro is checked before the wander
			// timeout.
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		// Idle only hands off to patrol once movement has stopped, so an idle that begins mid-move
		// waits for the halt.
		if (timeInState > 2.0f && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Patrol);
			return;
		}
	}
}

public class HorikPatrol : State
{
	private HorikAI ai;
	float timeInState = 0f;

	public HorikPatrol()
	{
		label = StateLabel.Patrol;
	}

	public override void Initialize()
	{
		ai = (HorikAI)parent.monoBehavior;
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
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		// Patrol and idle each switch to the other after 2 seconds once movement has halted, so
		// with no target the creature cycles between them.
		if (timeInState > 2.0f && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}
#endif

public class HorikAggro : State
{
	public HorikAI ai;
	Vector3 lastTargetLocation;
	float timeSinceDodge = 0f;
	float randomDodgeTime = 0f;
	float timeSinceTargetVisible = 0f;

	float timeInState;
	float timeTillAttack;

	public HorikAggro()
	{
		label = StateLabel.Aggro;
	}

	public override void Initialize()
	{
		ai = (HorikAI)parent.monoBehavior;
	}

	public override void EnterState()
	{
		ai.voxelMovement.orientToPath = false;
		timeInState = 0f;
		// Attack waits a random 0.5 to 2 seconds after aggro starts, and only fires once movement
		// has halted.
		timeTillAttack = Random.Range( 0.5f, 2f );
		randomDodgeTime = Random.Range(0.5f, 3f);
		ai.animator.SetTrigger("attack");
		ai.aiAudio.PlayAggroSound();
	}

	public override void ExitState()
	{
		ai.voxelMovement.orientToPath = true;
		ai.smoothLookAt.lookAt = false;
	}

	public override void Update()
	{
		timeInState += Time.deltaTime;

		// If we don't have a target, revert back to our last known location and cautiously investigate
		if (ai.currentTarget == null)
		{
			// The target has to stay out of sight for more than one second before the chase is
			// dropped; brief losses of sight keep the aggro state.
			timeSinceTargetVisible += Time.deltaTime;
			if (timeSinceTargetVisible > 1.0f)
			{
				// Patrol gets the last seen position as its movement target, so the creature heads
				// there to investigate.
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo(StateLabel.Patrol);
			}
			return;
		}

		// Any frame with a target resets the lost-sight timer, so the one-second grace period
		// counts only consecutive frames without one.
		timeSinceTargetVisible = 0f;

		// Attack state
		if (timeInState > timeTillAttack && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}

		MusicManager.instance.PlayerIsInDanger();

		// Track target
		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
		Vector3 pos = lastTargetLocation;

		Vector3 forward = (pos - ai.transform.position);
		forward.Normalize();
		// The vertical part is cleared after normalizing, so the facing vector is shorter than
		// unit length when the target is above or below.
		forward.y = 0f;
		
		ai.voxelMovement.targetFacing = forward;
		ai.smoothLookAt.target = ai.currentTarget.target.targetTransform;
		ai.smoothLookAt.lookAt = true;

		// Dodge the target
		if (timeSinceDodge > randomDodgeTime && ai.voxelMovement.halted)
		{
			randomDodgeTime = Random.Range(0.5f, 2f);
			timeSinceDodge = 0f;
			
			// The dodge point is 20 units past the target along the flat facing, 4 units higher,
			// then clamped inside the shield so the creature never leaves it.
			Vector3 newPosition = lastTargetLocation + (forward * 20f);
			newPosition.y = newPosition.y + 4f;
			
			ai.voxelMovement.target = ShieldManager.instance.ClampToWithinShield(newPosition);
		}
		timeSinceDodge += Time.deltaTime;
	}
}

public class HorikAttack : State
{
	public HorikAI ai;
	float timeInState;
	TerrainManager terrain;
	
	public HorikAttack()
	{
		label = StateLabel.Attack;
	}
	
	public override void Initialize()
	{
		ai = (HorikAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		ai.voxelMovement.moveToTarget = false;
		timeInState = 0f;
		// The spell fires once on entry; the state then only keeps facing the target until the
		// 2.5-second timeout sends it back to aggro.
		ai.Attack();
	}
	
	public override void ExitState()
	{
		ai.voxelMovement.moveToTarget = true;
		ai.smoothLookAt.lookAt = false;
	}
	
	public override void Update()
	{
		timeInState += Time.deltaTime;

		// Aggro state
		if (timeInState > 2.5f)
		{
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		// A target lost mid-attack is not acted on here; the timeout still returns to aggro, which
		// handles the lost target.
		if (ai.currentTarget == null)
			return;

		MusicManager.instance.PlayerIsInDanger();
		
		Vector3 pos = ai.currentTarget.target.targetTransform.position;

		Vector3 forward = (pos - ai.transform.position);
		forward.Normalize();
		forward.y = 0f;

		ai.voxelMovement.targetFacing = forward;
		ai.smoothLookAt.target = ai.currentTarget.target.targetTransform;
		ai.smoothLookAt.lookAt = true;
	}
}

public class HorikDie : State
{
	public HorikAI ai;
	float time;
	
	public HorikDie()
	{
		label = StateLabel.Die;
	}

	public override void Initialize()
	{
		ai = (HorikAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		// OnDie is broadcast from the parent so every component under the creature's root gets the
		// death message, including this one.
		ai.transform.parent.BroadcastMessage("OnDie");
		time = 0f;
	}

	public override void Update()
	{
		time += Time.deltaTime;
		// The root object is destroyed 20 seconds after death, leaving time for the death effect
		// and sound.
		if (time > 20f)
			GameObject.Destroy(ai.transform.parent.gameObject);
	}
}

public class HorikAI : MonoBehaviour 
{
	[Header("Other Components")]
	public Animator animator;
	public GameObject headLight;
	public SkinnedMeshRenderer skinMesh;
	public GameObject deathEffect;
	public BlockAOE blockSpell;
	public SmoothLookAt smoothLookAt;

	[HideInInspector]
	public VoxelMovement voxelMovement;
	AIVision vision;
	[HideInInspector]
	public AIAudio aiAudio;
	Damageable damageable;
	SprayLoot sprayLoot;
	StateMachine stateMachine;

	[HideInInspector]
	public Vector3 homePosition;
	[HideInInspector]
	public PotentialTarget currentTarget;

	void Awake()
	{
		damageable = GetComponent<Damageable>();
		voxelMovement = GetComponent<VoxelMovement>();
		vision = GetComponent<AIVision>();
		aiAudio = GetComponent<AIAudio>();
		sprayLoot = GetComponent<SprayLoot>();

		stateMachine = new StateMachine(this);
		stateMachine.AddState(new HorikIdle());
		stateMachine.AddState(new HorikPatrol());
		stateMachine.AddState(new HorikAggro());
		stateMachine.AddState(new HorikAttack());
		stateMachine.AddState(new HorikDie());
	}

	void Start()
	{
		homePosition = transform.position;

		// The loot entry ignores probability, so this drop is added unconditionally.
		LootDrop l = new LootDrop(PooledType.CHARRED_SWITCH, 1, 100);
		l.ignoreProbability = true;
		sprayLoot.AddLoot(l);
	}
	
	void Update() 
	{
		// While alive, damage is applied before the target refresh; once hit points reach zero the
		// machine is forced into the die state every frame.
		if (damageable.hitPoints > 0f)
		{
			TakeDamage();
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
		if (damageable.TakeAllDamage() > 0f)
		{
			animator.SetTrigger("hit");
		}
	}

	public void Attack()
	{
		blockSpell.Fire(currentTarget.target.targetTransform.position);
		animator.SetTrigger("attack");
		aiAudio.PlayAttackSound();
	}

	public void OnDie()
	{
		headLight.SetActive(false);
		voxelMovement.enabled = false;
		vision.enabled = false;
		// Turning off the AI target stops others from picking the corpse as a target.
		GetComponent<AITarget>().targetActive = false;
		deathEffect.SetActive(true);
		animator.enabled = false;
		skinMesh.updateWhenOffscreen = true;
		skinMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		aiAudio.PlayDeathSound();
		QuestManager.instance.CompleteQuest(Quest.KILL_HORIK);
		ArgonMain.instance.enemiesKilled++;
	}
}
