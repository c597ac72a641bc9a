/*
 * Runs a walking knight enemy through idle, patrol, aggro, attack and die states. While alive,
 * HellKnightAI applies damage, runs the attack picker and refreshes the target each frame before
 * ticking the machine; at zero hit points it forces the die state. The attack state and the knight
 * share two flags. Entering the state sets doAttack, AttackTarget starts one attack coroutine that
 * clears it, and the coroutine later sets attackDone so the state returns to aggro. Death
 * broadcasts OnDie from the parent to shut down the knight's parts, and the parent is destroyed
 * ten seconds later.
 */
using UnityEngine;
using System.Collections;

public class HellKnightIdle : State {
	public HellKnightAI ai;
	
	float time_in_state;

	float random_idle_time = 2f;
	
	public HellKnightIdle() {
		label = StateLabel.Idle;
	}
	
	public override void Initialize() {
		ai = (HellKnightAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;

		// Idle lasts a random 1 to 4 seconds before the knight wanders.
		random_idle_time = Random.Range(1f, 4f);
	}
	
	public override void ExitState() {
		
	}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}
		
		if (time_in_state > random_idle_time) {
			// The wander point is anywhere within 25 units, vertical offset included, with no
			// height or area clamp.
			Vector3 rand = Random.insideUnitSphere * 25.0f;
			
			ai.voxelMovement.target = ai.gameObject.transform.position + rand;
			
			parent.TransitionTo (StateLabel.Patrol);
		}
	}
}

public class HellKnightPatrol : State {
	public HellKnightAI ai;
	
	float time_in_state;

	public HellKnightPatrol() {
		label = StateLabel.Patrol;
	}
	
	public override void Initialize() {
		ai = (HellKnightAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		time_in_state = 0;
		
		ai.animator.SetFloat("walk_fwd", 1f);
		ai.animator.SetFloat("walk_left", 0f);
	}
	
	public override void ExitState() {
		ai.animator.SetFloat("walk_fwd", 0f);
		ai.animator.SetFloat("walk_left", 0f);
	}
	
	public override void Update() {
		time_in_state += Time.deltaTime;
		
		if (ai.currentTarget != null) {
			parent.TransitionTo (StateLabel.Aggro);
			return;
		}

		// The forward walk blend follows whether movement has halted, so the walk animation stops
		// when the knight reaches its point.
		if (ai.voxelMovement.halted) {
			ai.animator.SetFloat("walk_fwd", 0f);
		}
		else {
			ai.animator.SetFloat("walk_fwd", 1f);
		}
		
		if (time_in_state > 2 && ai.voxelMovement.halted) {
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}

public class HellKnightAggro : State {
	public HellKnightAI ai;
	
	private Vector3 lastTargetLocation;
	
	/// <summary>
	/// The dodge timers are not reset on entry and carry over between aggro visits. Both start at
	/// 0, so the first dodge comes on the second frame that reaches the dodge check.
	/// </summary>
	private float timeSinceDodge;
	private float randomDodgeTime;
	private float timeSinceTargetVisible = 0f;
	
	private float timeInState;
	private float timeTillAttack;
	
	public HellKnightAggro() {
		label = StateLabel.Aggro;
	}
	
	public override void Initialize() {
		ai = (HellKnightAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		ai.voxelMovement.orientToPath = false;
				
		timeInState = 0f;
		timeTillAttack = Random.Range(1.5f, 3.5f);
		
		ai.aiAudio.PlayAggroSound();
	}
	
	public override void ExitState() {
		ai.voxelMovement.orientToPath = true;
	}
	
	public override void Update() {
		timeInState += Time.deltaTime;


		// update anims
		Vector3 pathDirection = Vector3.zero;

		if (!ai.voxelMovement.halted) {
			pathDirection = ai.pathSpring.GetFacingVectorRelativeToForward();
		}

		// Each blend parameter moves at most 0.1 per frame toward the path direction, so going
		// from 0 to 1 takes ten frames. A halted knight blends toward zero.
		pathDirection.z = Mathf.MoveTowards(ai.animator.GetFloat("walk_fwd"), pathDirection.z, 0.1f);
		pathDirection.x = Mathf.MoveTowards(ai.animator.GetFloat("walk_left"), pathDirection.x, 0.1f);

		ai.animator.SetFloat("walk_fwd", pathDirection.z);
		ai.animator.SetFloat("walk_left", pathDirection.x);

		// look for target
		if (ai.currentTarget == null) {
			timeSinceTargetVisible += Time.deltaTime;
			
			if (timeSinceTargetVisible > 1f) {
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo (StateLabel.Patrol);
				return;
			}
			return;
		}
		else {
			timeSinceTargetVisible = 0f;
		}
		
		lastTargetLocation = ai.currentTarget.target.targetTransform.position;
		Vector3 diff = lastTargetLocation - ai.transform.position;
		
		// Attack starts after a random 1.5 to 3.5 seconds in aggro, or at once when the target is
		// within 3 units.
		if (timeInState > timeTillAttack || diff.magnitude < 3.0f) {
			parent.TransitionTo (StateLabel.Attack);
			return;
		}

		MusicManager.instance.PlayerIsInDanger();

		if (timeSinceDodge > randomDodgeTime) {
			randomDodgeTime = Random.Range(0.5f, 3.0f);
			timeSinceDodge = 0f;
			
			Vector3 offset = Random.insideUnitSphere * 10f;
			// The dodge offset lies within 10 units, with its vertical part scaled to a fifth, so
			// it reaches at most 2 units up or down.
			offset.y *= 0.2f;
			
			ai.voxelMovement.target = ai.gameObject.transform.position + offset;
		}
		timeSinceDodge += Time.deltaTime;

		// point towards player
		Vector3 facing = diff.normalized;
		facing.y = 0f;

		ai.voxelMovement.targetFacing = facing;
	}
}

public class HellKnightAttack : State {
	public HellKnightAI ai;
	
	float timeInState = 0;
	
	public HellKnightAttack() {
		label = StateLabel.Attack;
	}
	
	public override void Initialize() {
		ai = (HellKnightAI)parent.monoBehavior;
	}
	
	private float walkZ;
	private float walkX;
	
	public override void EnterState() {
		// Movement toward the target is stopped while attacking, and ExitState restores it.
		ai.voxelMovement.moveToTarget = false;
		
		walkZ = ai.animator.GetFloat("walk_fwd");
		walkX = ai.animator.GetFloat("walk_left");

		// Setting doAttack lets AttackTarget choose and start one attack on its next call.
		// Clearing attackDone makes sure only that attack's finish ends the state.
		ai.doAttack = true;
		ai.attackDone = false;
	}
	
	public override void ExitState() {
		ai.voxelMovement.moveToTarget = true;
	}
	
	public override void Update() {
		// damp down movement anims
		walkZ = Mathf.MoveTowards(ai.animator.GetFloat("walk_fwd"), 0, 0.1f);
		walkX = Mathf.MoveTowards(ai.animator.GetFloat("walk_left"), 0, 0.1f);
		
		ai.animator.SetFloat("walk_fwd", walkZ);
		ai.animator.SetFloat("walk_left", walkX);

		// music
		MusicManager.instance.PlayerIsInDanger();

		// There is no timeout here; if no attack becomes eligible, the state waits until one does.
		if (ai.attackDone) {
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}
	}
}

public class HellKnightDie : State {
	public HellKnightAI ai;
	
	float time;
	
	public HellKnightDie() {
		label = StateLabel.Die;
	}
	
	public override void Initialize() {
		ai = (HellKnightAI)parent.monoBehavior;
	}
	
	public override void EnterState() {
		// Broadcasting from the parent reaches OnDie on this component and on any other component
		// under the root.
		ai.transform.parent.BroadcastMessage("OnDie");
		time = 0f;
	}
		
	public override void Update() {
		time += Time.deltaTime;
		
		// The whole root is destroyed ten seconds after the die state is entered.
		if (time > 10f) {
			Object.Destroy(ai.transform.parent.gameObject);
		}
	}
}

public class HellKnightAI : MonoBehaviour {
	
	[Header("Other Components")]
	public Animator animator;
	public GameObject deathEffect;
	public GameObject headLight;
	public GameObject handJoint;
	public GameObject headJoint;
	public SkinnedMeshRenderer skinMesh;

	[Header("Attacks Audio")]
	public AudioClip[] aggroClips;

	RandomAudioPlayer aggroPlayer;

	public AudioClip slashClip;
	public AudioClip castInfernoClip;
	public AudioClip castClip;
	public AudioClip dieClip;

	private AudioSource slashSource;
	private AudioSource headSource;

	private float slashVolume = 1.0f;
	private float castInfernoVol = 1.0f;
	private float castVol = 1.0f;
	private float dieVolume = 1.0f;

	// attack timer, etc
	private float timeSinceSlash;
	private float timeSinceCast;
	private float timeSinceInferno;

	/// <summary>
	/// Handshake with the attack state: doAttack requests an attack, and attackDone reports that
	/// the last one finished.
	/// </summary>
	public bool doAttack = false;
	public bool attackDone = false;

	[HideInInspector]
	public PathSpringDirectional pathSpring;

	[HideInInspector]
	public VoxelMovement voxelMovement;
	private AIVision vision;

	[HideInInspector]
	public AIAudio aiAudio;

	private Damageable damageable;
	
	// state stuff
	private StateMachine stateMachine;
	
	[HideInInspector]
	public PotentialTarget currentTarget;

	void Awake () {
		voxelMovement = GetComponent<VoxelMovement>();
		vision = GetComponent<AIVision>();
		aiAudio = GetComponent<AIAudio>();
		damageable = GetComponent<Damageable>();
		pathSpring = GetComponent<PathSpringDirectional>();
		
		// instantiate state machine
		stateMachine = new StateMachine(this);
		
		// add states
		stateMachine.AddState(new HellKnightIdle());
		stateMachine.AddState(new HellKnightPatrol());
		stateMachine.AddState(new HellKnightAggro());
		stateMachine.AddState(new HellKnightAttack());
		stateMachine.AddState(new HellKnightDie());

		slashSource = SoundUtils.AddAudioSource(handJoint, true);
		headSource = SoundUtils.AddAudioSource(headJoint, true);

		aggroPlayer = new RandomAudioPlayer(headJoint, true, aggroClips);
	}

	/// <summary>
	/// Every enable restarts the machine in idle.
	/// </summary>
	void OnEnable() {
		stateMachine.TransitionTo(StateLabel.Idle);
	}
	
	void Update () {
		if (damageable.hitPoints > 0) {
			// Damage, attacks, targeting and aggro chatter run only while alive. AttackTarget runs
			// before the target refresh, so it uses the target from the previous frame.
			TakeDamage();

			AttackTarget();

			currentTarget = vision.GetClosestActiveTarget();
			
			if (currentTarget != null) {
				// Aggro chatter plays only while a target is seen.
				aggroPlayer.Update();
			}
		}
		else {
			stateMachine.TransitionTo(StateLabel.Die);
		}

		stateMachine.Update();
	}

	private void TakeDamage() {
		if (damageable.TakeAllDamage() > 0) {
			// play anim
			animator.SetTrigger("trigger_hit");
		}
	}
	
	#region ATTACK STUFF
	public void AttackTarget() {
		// The cooldown timers advance on every living frame, even outside the attack state.
		timeSinceInferno += Time.deltaTime;
		timeSinceSlash += Time.deltaTime;
		timeSinceCast += Time.deltaTime;

		if (doAttack && currentTarget != null) {
			Vector3 diff = currentTarget.target.targetTransform.position - transform.position;
			float dist = diff.magnitude;

			// The checks run in order: inferno wins when ready and the target is beyond 15 units,
			// otherwise slash under 11 units and cast at 11 or more. For example, at 13 units with
			// the inferno 5 seconds ago and the cast 3 seconds ago, cast fires. At 13 units with
			// the cast 1 second ago, nothing fires and doAttack stays set.
			if (timeSinceInferno > 8f && dist > 15f) {
				StartCoroutine( InfernoAttack() );
			}
			else if (timeSinceSlash > 2f && dist < 11f) {
				StartCoroutine( SlashAttack() );
			}
			else if (timeSinceCast > 2.5f && dist >= 11f) {
				StartCoroutine( CastAttack() );
			}
		}
	}

	private IEnumerator InfernoAttack() {
		// doAttack is cleared first, so later frames start no second attack while this one plays.
		doAttack = false;
		timeSinceInferno = 0;

		headSource.PlayOneShot(castInfernoClip, castInfernoVol);
		animator.SetTrigger("inferno_attack");

		yield return new WaitForSeconds(2.5f);

		// attackDone is set after 2.5 seconds, which sends the attack state back to aggro.
		attackDone = true;
	}

	private IEnumerator SlashAttack() {
		doAttack = false;
		timeSinceSlash = 0;
		
		slashSource.PlayOneShot(slashClip, slashVolume);
		animator.SetTrigger("slash_attack");
		
		yield return new WaitForSeconds(2.0f);
		
		attackDone = true;
	}

	private IEnumerator CastAttack() {
		doAttack = false;
		timeSinceCast = 0;

		headSource.PlayOneShot(castClip, castVol);
		animator.SetTrigger("cast_attack");

		yield return new WaitForSeconds(2.5f);

		attackDone = true;
	}
	#endregion

	public void OnDie() {
		headSource.PlayOneShot(dieClip, dieVolume);

		headLight.SetActive(false);

		voxelMovement.enabled = false;
		vision.enabled = false;
		GetComponent<AITarget>().targetActive = false;

		deathEffect.SetActive(true);
		// With the animator disabled, the body stops animating in its current pose.
		animator.enabled = false;

		skinMesh.updateWhenOffscreen = true;

		aiAudio.PlayAggroSound();
		aiAudio.PlayDeathSound();

		ArgonMain.instance.enemiesKilled++;
	}
}
