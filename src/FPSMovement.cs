/*
 * Drives a rigidbody capsule player through a state machine of grounded, falling, swimming, dead
 * and flying states. FixedUpdate first refreshes the ground and water flags, then runs the current
 * state's physics step. Update runs the state's logic, and each state calls back into the Update*,
 * FixedUpdate*, AddGravity and ApplyLevitation methods here, which choose the next state. Gravity
 * is applied by hand, and horizontal motion comes from smoothed input turned to follow the
 * camera's yaw.
 */
using UnityEngine;

public class FPSMovement : MonoBehaviour {
	
	public SmoothMouseLook smoothMouseLook;
	public SmoothCollisionGenerator collisionGenerator;
	
	[HideInInspector]
	public FPSPlayer player;
	
	[HideInInspector]
	public Rigidbody body;
	
	[HideInInspector]
	public CapsuleCollider capsule;
	
	[HideInInspector]
	public InputControl input;
	ArgonMain main;
	Transform cameraTransform;
	
	[HideInInspector]
	public AITarget aiTarget;
	TerrainManager terrain;
	
	[HideInInspector]
	public PlayerAudio playerAudio;

	/// <summary>
	/// Rate used by Mathf.MoveTowards on the input axes, in units per second. With a value of 15,
	/// going from 0 to full input takes about 1/15 s.
	/// </summary>
	float inputLerpSpeed = 15f;

	float inputXSmoothed;
	float inputYSmoothed;
	
	[HideInInspector]
	public float moveSpeed = 6.5f;
	[HideInInspector]
	public float swimSpeed = 4f;
	/// <summary>
	/// Largest horizontal velocity change Update2dVelocity may apply on each axis in one physics
	/// step.
	/// </summary>
	float maxDeltaVel = 5f;
	
	/// <summary>
	/// Applied through AddGravity because Start turns off the rigidbody's built-in gravity.
	/// </summary>
	Vector3 gravity = new Vector3(0, -50f, 0);
	Vector3 jumpForce = new Vector3(0, 20f, 0);
	Vector3 jumpHoldForce = new Vector3(0, 70f, 0);
	float levitateSpeed = 70f;
	
	float standingCapsuleHeight = 2f;
	float crouchingCapsuleHeight = 1.4f;

	[HideInInspector]
	public bool crouched;
	
	float minSafeFallSpeed = 40f;
	float maxFallSpeed = 60f;
	
	float jumpManaPerSec = 700f;
	float levitateManaPerSec = 50f;
	
	/// <summary>
	/// fallSpeed holds the largest downward speed seen over the last three LateUpdates. fallSpeed1
	/// and fallSpeed2 keep the two frames before it.
	/// </summary>
	float fallSpeed;
	float fallSpeed1;
	float fallSpeed2;

	[HideInInspector]
	public bool moving;
	
	[HideInInspector]
	public bool touchingGround;
	[HideInInspector]
	public bool nearGround;
	
	[HideInInspector]
	public bool pressedJumpWhileFalling;
	public bool holdingJump;
	public bool levitating;
	
	[HideInInspector]
	public float flyingSpeed = 30f;
	
	[HideInInspector]
	public float diveVelocity;
	float timeToDrown = 6;
	
	float waterLevel;
	[HideInInspector]
	public float timeUnderwater;
	[HideInInspector]
	public bool drowning;
	[HideInInspector]
	public float secondsPerDrownDamage;
	[HideInInspector]
	public bool inWater;
	[HideInInspector]
	public bool belowWater;
	
	[HideInInspector]
	public float exitVehicleDelay;
	[HideInInspector]
	public bool inVehicle;

	[HideInInspector]
	public float inputX;
	float inputY;
	
	LayerMask colMask;
	int jumps;
	
	[HideInInspector]
	public bool godMode;
	
	StateMachine stateMachine;
	
	void Awake() {
		
		main = ArgonMain.instance;
		input = InputControl.instance;
		
		player = GetComponent<FPSPlayer>();
		body = GetComponent<Rigidbody>();
		capsule = GetComponent<CapsuleCollider>();
		
		
		// Relies on FPSPlayer on the same object having fpsCamTransform assigned.
		cameraTransform = player.fpsCamTransform;
		
		terrain = TerrainManager.instance;
		
		aiTarget = GetComponent<AITarget>();
		playerAudio = PlayerAudio.instance;
		
	}

	void Start () {
		
		// freezeRotation keeps the capsule upright, since Update2dVelocity sets its yaw directly.
		body.freezeRotation = true;
		body.useGravity = false;
		
		capsule.height = standingCapsuleHeight;
		capsule.radius = 0.5f;
		
		waterLevel = terrain.waterLevel;
		// Ground checks only hit these three layers.
		colMask = 1 << LayerMask.NameToLayer("PlayerFloor")
			| 1 << LayerMask.NameToLayer("WorldCollision") | 1 << LayerMask.NameToLayer("Ship");
		
		stateMachine = new StateMachine(this);
		stateMachine.AddState(new PlayerGrounded());
		stateMachine.AddState(new PlayerFalling());
		stateMachine.AddState(new PlayerSwimming());
		stateMachine.AddState(new PlayerDead());
		stateMachine.AddState(new PlayerFlying());
		
		
	}
	
	void Update () {

		stateMachine.Update();
		
	}
	
	void LateUpdate() {
		
		// Upward motion counts as zero. The max over three frames keeps the impact speed even
		// after the first contact frame has slowed the body. For example, readings of 30, 45 and
		// 10 give 45.
		fallSpeed = body.velocity.y > 0 ? 0f : Mathf.Abs(body.velocity.y);
		fallSpeed2 = fallSpeed1;
		fallSpeed1 = fallSpeed;
		fallSpeed = Mathf.Max(Mathf.Max(fallSpeed, fallSpeed1), fallSpeed2);
		
	}
	
	void FixedUpdate() {
		
		// The flags must be fresh before the state's FixedUpdate reads them.
		UpdateCollisionChecks();
		stateMachine.FixedUpdate();
		
	}
	
	void UpdateCollisionChecks() {
		
		float radius = capsule.radius;
		Vector3 topPos = transform.position;
		Vector3 bottomPos = topPos;
		// Brings the lower sphere of the cast down near the capsule's bottom. With height 2 and
		// radius 0.5 the offset is 1 - 0.5 - 0.1 = 0.4.
		bottomPos.y -= (capsule.height*0.5f) - radius - 0.1f;
		
		RaycastHit hit;

		// The same downward cast at two ranges. nearGround reaches 2 units and allows jumping,
		// while touchingGround reaches 0.5 and counts as landed.
		nearGround = Physics.CapsuleCast(topPos, bottomPos, radius, -transform.up, out hit, 2f, colMask);
		touchingGround = Physics.CapsuleCast(topPos, bottomPos, radius, -transform.up, out hit, 0.5f, colMask);
		
		inWater = transform.position.y <= waterLevel;
		
		// Underwater is judged by the camera, so the player can stand in shallow water without
		// counting as submerged.
		belowWater = cameraTransform.position.y + 0.02f <= waterLevel;
		
	}
	
	public void UpdateGrounded() {

		// Death is checked before any movement or transition, and godMode skips it.
		if (player.damageable.hitPoints <= 0f && !godMode) {
			
			stateMachine.TransitionTo(StateLabel.Die);
			return;
			
		}
		
		SmoothMovement();
		
		if (nearGround && input.jumpPress) {
			
			if (godMode) {
				
				Jump();
				stateMachine.TransitionTo(StateLabel.Flying);
				return;
				
			}
			else {
				Jump();
				stateMachine.TransitionTo(StateLabel.Falling);
				return;
			}
			
		}
		
		if (input.crouchPress)
			ToggleCrouch();
		
		// Friction is 1.5 with no input, 0.375 at half input and 0 at full input. Because the
		// value is squared, a diagonal magnitude of about 1.414 gives about 0.26 again.
		float inputMagnitude = new Vector3(inputX, 0f, inputY).magnitude;
		inputMagnitude = (1f-inputMagnitude); inputMagnitude *= inputMagnitude;
		float friction = Mathf.Max(0f, inputMagnitude*1.5f);
		friction = input.jumpHold ? 0f : friction;
		
		collisionGenerator.friction = friction;
		
		// Drag 5 while touching the ground slows the body once input stops. Holding jump removes
		// both drag and friction so the jump is not damped.
		body.drag = touchingGround ? 5f : 0f;
		body.drag = input.jumpHold ? 0f : body.drag;
		

		
		// The water check comes before the ground check, so entering water always switches to
		// swimming rather than falling.
		if (inWater && !godMode) {
			stateMachine.TransitionTo(StateLabel.Swimming);
			return;
		}
		
		else if (!nearGround) {
			stateMachine.TransitionTo(StateLabel.Falling);
			return;
		}
	
	}
	
	public void UpdateFalling() {
		
		if (player.damageable.hitPoints <= 0f && !godMode) {
			stateMachine.TransitionTo(StateLabel.Die);
			return;
		}
		
		SmoothMovement();
		

		if (godMode && input.jumpPress) {
			stateMachine.TransitionTo(StateLabel.Flying);
			return;
		}

		// Jumping again while still within 2 units of ground stays in the falling state.
		if (nearGround && input.jumpPress) {
			Jump();
			return;
		}
		
		if (inWater) {
			
			// Only a descending body starts swimming, so jumping up out of the water does not send
			// it straight back.
			if (body.velocity.y < 0f) {
				
				if (godMode) {
					stateMachine.TransitionTo(StateLabel.Flying);
					return;
				}
				else {
					stateMachine.TransitionTo(StateLabel.Swimming);
					return;
				}
			}

		}
		
		if (touchingGround) {
			
			stateMachine.TransitionTo(StateLabel.Grounded);
			return;
			
		}
	
	}
	
	/// <summary>
	/// Values above 1 mean the drowning time has passed.
	/// </summary>
	public float UnderwaterPercentTillDamaged() {
		
		return timeUnderwater/timeToDrown;
		
	}
	
	void SmoothMovement() {

		if (main.forceStationary) {
			inputX = 0f;
			inputY = 0f;
		}
		else {
			inputX = input.moveX;
			inputY = input.moveY;
		}
		
		// Smoothing uses Time.deltaTime because this runs from the state Update calls.
		inputXSmoothed = Mathf.MoveTowards(inputXSmoothed, inputX, Time.deltaTime*inputLerpSpeed);
		inputYSmoothed = Mathf.MoveTowards(inputYSmoothed, inputY, Time.deltaTime*inputLerpSpeed);

	}
	
	public void Update2dVelocity(float speed) {

		// Turns the body to the camera's yaw only, so pitch never tilts the movement direction.
		var cameraAngles = new Vector3(0, cameraTransform.localEulerAngles.y, 0);
		transform.localEulerAngles = cameraAngles;

		var angles = new Vector3(0, cameraTransform.eulerAngles.y, 0);
		transform.eulerAngles = angles;

		var moveDir = new Vector3(inputXSmoothed, 0, inputYSmoothed);
		moveDir = transform.TransformDirection(moveDir) * speed;
		// For example, a target of 6.5 forward from rest gives a change of 6.5, clamped to 5 for
		// this step. The vertical part is zeroed so gravity, jumps and swimming own it.
		var velChange = (moveDir - body.velocity);
		velChange.x = Mathf.Clamp(velChange.x, -maxDeltaVel, maxDeltaVel);
		velChange.z = Mathf.Clamp(velChange.z, -maxDeltaVel, maxDeltaVel);
		velChange.y = 0f;
		
		body.AddForce(velChange, ForceMode.VelocityChange);
		
	}
	
	public void UpdateSwimming() {

		if (player.damageable.hitPoints <= 0f) {
			stateMachine.TransitionTo(StateLabel.Die);
			return;
		}
		
		SmoothMovement();

		if (!belowWater && input.jumpPress) {
			Jump();
			stateMachine.TransitionTo(StateLabel.Falling);
			return;
		}

		if (belowWater) {
			timeUnderwater += Time.deltaTime;
		}
		else {
			// The catch-breath sound plays only when surfacing after drowning has begun.
			if (timeUnderwater > 0f && drowning)
				playerAudio.PlayCatchBreath();
			timeUnderwater = 0f; drowning = false;
		}
		
		// PlayerSwimming.EnterState sets secondsPerDrownDamage to 2, so the first 20 damage lands
		// on the first frame past timeToDrown, and then once every 2 seconds after that.
		if (timeUnderwater > timeToDrown) {
			
			drowning = true;
			secondsPerDrownDamage += Time.deltaTime;
			
			if (secondsPerDrownDamage > 2) {
				
				secondsPerDrownDamage = 0;
				player.damageable.AddDamage(20, DamageType.BLUDGEON);
				
			}
			
		}
		
		if (!belowWater && touchingGround) {
			stateMachine.TransitionTo(StateLabel.Grounded);
			return;
		}

		else if (!inWater) {
			stateMachine.TransitionTo(StateLabel.Falling);
			return;
		}

	}
	
	public void FixedUpdateSwimming() {
		
		float upForce = 0f;
		
		// diveVelocity starts as the downward speed on entry and eases toward zero at 150 per
		// second. For example, -30 spends about 0.2 s pushing the body down before normal swim
		// control starts.
		if (diveVelocity < -0.1f) {

			upForce = diveVelocity;
			
			diveVelocity += Time.fixedDeltaTime*150f;

		}
		else {
			
			if (input.jumpHold && belowWater)
				upForce = swimSpeed;
			else if (input.crouchHold)
				upForce = -swimSpeed;
			else {
				float mag = Mathf.Clamp01(inputYSmoothed);
				
				if (belowWater || smoothMouseLook.inputY < -45f)
					upForce = mag*(swimSpeed*(smoothMouseLook.inputY/85));
			}
			
			var cameraPos = cameraTransform.position;
			
			// Inside this band the camera is at the surface, and the body is pushed fully up or
			// down so it does not hover at the boundary.
			var midPlus = waterLevel+0.1f;
			var midMinus = waterLevel-0.3f;
			
			if (cameraPos.y <= midPlus && cameraPos.y >= midMinus) {
				
				if (!input.crouchHold && (input.jumpHold || smoothMouseLook.inputY > 0))
					upForce = swimSpeed;
				else
					upForce = -swimSpeed;
				
			}
			
		}

		// The vertical velocity is set directly, so no gravity acts while swimming.
		var vel = body.velocity;
		vel.y = upForce;
		body.velocity = vel;
		
	}
	
	/// <summary>
	/// Turning god mode off does not transition here. UpdateFlying sees the flag cleared and
	/// switches to Falling.
	/// </summary>
	public void SetGodMode(bool onOff) {
		
		godMode = onOff;
		if (onOff)
			stateMachine.TransitionTo(StateLabel.Flying);
		
	}
	
	public void UpdateFlying() {
		
		SmoothMovement();
		
		if (!godMode) {
			stateMachine.TransitionTo(StateLabel.Falling);
			return;
		}
		
		if (touchingGround) {
			stateMachine.TransitionTo(StateLabel.Grounded);
			return;
		}
		
	}
	
	public void FixedUpdateFlying() {
		
		// Each axis value is multiplied by flyingSpeed, and the result replaces vertical velocity.
		float upForce = (input.flyUp - input.flyDown)*flyingSpeed;

		var vel = body.velocity;
		vel.y = upForce;
		body.velocity = vel;
		
	}
	
	public void AddGravity() {
		
		body.AddForce(gravity, ForceMode.Acceleration);
		
	}
	
	public void Jump() {
		
		if (main.forceStationary)
			return;
		
		playerAudio.PlayJumpSound();

		// VelocityChange adds 20 upward regardless of mass.
		body.AddForce(jumpForce, ForceMode.VelocityChange);
		
	}
	
	public void ApplyLevitation() {
		
		// Both flags are cleared every step, so they stay true only while mana is actually spent.
		holdingJump = false; levitating = false;
		
		if (main.forceStationary)
			return;
		
		// A jump held from before the fall started pays 700 mana per second for upward
		// acceleration. Pressing jump during the fall instead levitates for 50 per second, easing
		// vertical speed toward zero.
		if (!pressedJumpWhileFalling && input.jumpHold)
			holdingJump = player.UseMana(jumpManaPerSec*Time.fixedDeltaTime);
		
		else if (pressedJumpWhileFalling && input.jumpHold)
			levitating = player.UseMana(levitateManaPerSec*Time.fixedDeltaTime);
		
		if (holdingJump)
			body.AddForce(jumpHoldForce, ForceMode.Acceleration);
		
		if (levitating) {
			
			var vel = body.velocity;
			vel.y = Mathf.MoveTowards(vel.y, 0, Time.deltaTime*levitateSpeed);
			body.velocity = vel;
		}
		
	}
	
	public void ApplyFallDamage() {
		
		// For example, a fallSpeed of 50 gives (50-40)/20 = 0.5, which becomes 17 damage. A value
		// of 1 or more kills, and at 40 or below no damage is dealt.
		float damageAmount = (fallSpeed - minSafeFallSpeed) / (maxFallSpeed - minSafeFallSpeed);

		if (inWater) {

			float waterDepth = terrain.GetWaterDepth(player.transform.position);
			// Water scales the damage down with depth. At 1.5 units deep the damage is halved, and
			// beyond 3 units it is removed.
			damageAmount *= 1f - waterDepth/3f;

			if (waterDepth > 3) {
				damageAmount = 0f;
			}
		}
		
		if (damageAmount > 0f) {
			
			if (damageAmount < 1f) {
				int finalDamage = (int)( Mathf.Lerp(0f, 35f, damageAmount) );
				player.damageable.AddDamage(finalDamage, DamageType.BLUDGEON);
			}
			else
				player.damageable.Kill();
			
		}
	
	}
	
	void ToggleCrouch() {
		
		if (main.forceStationary)
			return;
		
	}
	
}
