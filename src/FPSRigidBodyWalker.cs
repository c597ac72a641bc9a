/*
 * Moves a first-person player built on a Rigidbody and CapsuleCollider. Start sizes the capsule
 * and derives camera heights, cast lengths and jump speed, so it must run before the loops. Update
 * handles crouch toggling and jump launches. FixedUpdate sweeps for walls and ground, smooths
 * movement input, applies fall and drowning damage, mana-powered levitation, swimming vertical
 * control and clamped velocity-change forces. The grounded and nearGround flags set in FixedUpdate
 * feed the jump checks in later Update calls. The swimming, inWater, belowWater, holdingBreath,
 * swimStartTime and diveStartTime values are only read in this class and never assigned by it.
 */
using UnityEngine;
// ADDITIONAL COMMENTS ARE LISTED IN CAPS THAT DESCRIBE CHANGES MADE TO THE BASE SCRIPT
public class FPSRigidBodyWalker : MonoBehaviour
{
    public GameObject cameraObj;

    /// <summary>
    /// Supplies forceStationary, levelFailed and timeSinceStationary, which gate crouching, jumping
    /// and movement.
    /// </summary>
    ArgonMain main;
    SmoothMouseLook smoothMouseLook;
    FPSPlayer player;
    InputControl input;
    PlayerAudio footsteps;
    /// <summary>
    /// Queried on landing in water for depth, which scales fall damage down.
    /// </summary>
    TerrainManager terrain;

    Rigidbody body;

    [HideInInspector]
    public bool inVehicle;
    [HideInInspector]
    public float exitVehicleDelay;
    /// <summary>
    /// The smoothed values ease toward inputX/inputY each physics step and are what build
    /// moveDirection; the raw values only decide the moving flag and the diagonal limit.
    /// </summary>
    float inputXSmoothed;
    float inputYSmoothed;
    [HideInInspector]
    public float inputX;
    [HideInInspector]
    public float inputY;
    
    /// <summary>
    /// Per-axis easing rates are 15 on land and 3 while swimming. Y becomes 128 when a wall blocks
    /// the forward sweep.
    /// </summary>
    private float InputYLerpSpeed;
    private float InputXLerpSpeed;

    private float InputLerpSpeed = 15f;
    private float walkSpeed = 9.0f;
    private float jumpSpeed = 5f;
    private float swimSpeed = 7f;

    /// <summary>
    /// Set to diagonalStrafeAmt when both axes exceed 0.5, otherwise 1; with diagonalStrafeAmt at 1
    /// both cases leave the move vector unchanged.
    /// </summary>
    private float limitStrafeSpeed;

    /// <summary>
    /// Starts at 0 and, while grounded, moves toward walkSpeed or swimSpeed at 16 units per second.
    /// From rest it reaches about 9 in roughly 0.56 s.
    /// </summary>
    private float speed;

    private float holdBreathDuration = 15;
    private int drownDamage = 10;

    /// <summary>
    /// Private and never assigned here, so it stays 0. Start then yields a standing capsule of 2.2,
    /// a crouch capsule of 1.375, and camera heights of 0.924 and 0.462.
    /// </summary>
    private float playerHeightMod;

    //DIAGONAL, CROUCHED, BACKWARD, AND STRAFE MAXIMUM SPEED PARAMETERS
    float speedAmtY = 1f;
    float speedAmtX = 1f;
    float diagonalStrafeAmt = 1f;
    float backwardSpeedPercentage = 1f;
    float crouchSpeedPercentage = 0.6f;
    /// <summary>
    /// Multiplier that drifts at 1 per second between crouchSpeedPercentage and 1, so going from
    /// standing to 0.6 takes about 0.4 s.
    /// </summary>
    float crouchSpeedAmt = 1f;
    float strafeSpeedPercentage = 1f;

    [HideInInspector]
    public bool grounded;
    [HideInInspector]
    public bool nearGround;
    [HideInInspector]
    public bool levitating;
    private bool rayTooSteep;

    [HideInInspector]
    public CapsuleCollider capsule;

    [HideInInspector]
    public float standingCamHeight = 0.9f;
    [HideInInspector]
    public float crouchingCamHeight = 0.45f;
    private float standingCapsuleheight = 2f;
    private float crouchingCapsuleHeight = 1.25f;
    private float capsuleCastHeight = 0.75f;
    private float jumpCastHeight = 0.5f;
    private float capsuleCastDist = 0.4f;
    private float rayCastHeight = 2.6f;

    private float crouchHeightPercentage = 0.5f;
    private Vector3 sweepHeight;

    [HideInInspector]
    public bool inWater;
    [HideInInspector]
    public bool holdingBreath;
    [HideInInspector]
    public bool belowWater;
    [HideInInspector]
    public bool swimming;
    private float swimmingVerticalSpeed;
    [HideInInspector]
    public float swimStartTime;
    [HideInInspector]
    public float diveStartTime;
    [HideInInspector]
    public bool drowning;
    private float drownStartTime;

    private int gravity = 15;
    /// <summary>
    /// Caps each axis of the horizontal velocity correction applied per physics step at plus or
    /// minus 5.
    /// </summary>
    private int maxVelocityChange = 5;
    private Vector3 moveDirection = Vector3.zero;
    private Vector3 velocityChange = Vector3.zero;
    private Vector3 sweepBase;

    /// <summary>
    /// Compared in degrees against the angle between the ground normal under the player and world
    /// up.
    /// </summary>
    int slopeLimit = 150;

    [HideInInspector]
    public Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Time the player last left the ground; airTimeState makes it latch only once per airborne
    /// stretch.
    /// </summary>
    private float airTime;
    private bool airTimeState;
    private float fallStartLevel;
    private bool falling;
    private float fallSpeed;
    /// <summary>
    /// Fall damage fraction is (fallSpeed - 30) / 30 of maxHitPoints, so landing at 45 costs half,
    /// and anything at or below 30 costs nothing.
    /// </summary>
    private float minSafeFallSpeed = 30f;
    private float maxFallSpeed = 60f;
    /// <summary>
    /// A new jump is armed only after jump is released and 0.35 s have passed since the last
    /// landing.
    /// </summary>
    private float antiBunnyHopFactor = 0.35f;
    private bool jumping;
    private float jumpTimer;
    private float landStartTime;
    private bool jumpSoundState = true;
    private bool jumpBtn = true;

    [HideInInspector]
    public bool canWaterJump = true;

    private bool crouched;
    private bool crouchRisen;
    /// <summary>
    /// Latches while crouch is held so one press toggles crouch once instead of flipping every
    /// frame.
    /// </summary>
    public bool crouchState;
    [HideInInspector]
    public bool moving;

    [HideInInspector]
    public float camDampSpeed;

    //CHANGED FOR DECLARATIVE CLIP MASK FROM GAME MANAGER AS OPPOSED TO CHANGING CLIP LAYERS BETWEEN WATER TUBE        
    public LayerMask clipMask;
    [HideInInspector]
    public float midPos = 0.9f;


    void Start()
    {
        main = ArgonMain.instance;
        smoothMouseLook = cameraObj.GetComponent<SmoothMouseLook>();
        player = GetComponent<FPSPlayer>();
        input = InputControl.instance;
        footsteps = GetComponent<PlayerAudio>();
        terrain = TerrainManager.instance;

        // Rigidbody setup
        body = GetComponent<Rigidbody>();
        // Rotation is frozen because yaw is copied from the camera every physics step.
        body.freezeRotation = true;
        body.useGravity = true;
        capsule = GetComponent<CapsuleCollider>();

        Mathf.Clamp01(backwardSpeedPercentage);
        Mathf.Clamp01(crouchSpeedPercentage);
        Mathf.Clamp01(strafeSpeedPercentage);
        // The capsule is reset to height 2, then the radius is a quarter of the height, giving 0.5
        // when playerHeightMod is 0.
        capsule.height = 2;
        capsule.radius = 0.5f;
        capsule.height += playerHeightMod;
        capsule.radius = capsule.height * 0.25f;
        standingCapsuleheight = 2.2f + playerHeightMod;
        crouchingCapsuleHeight = crouchHeightPercentage * 1.25f * standingCapsuleheight;
        standingCamHeight = 0.42f * standingCapsuleheight;
        crouchingCamHeight = crouchHeightPercentage * standingCamHeight;

        // These use the height-2 capsule, giving 0.75, 3.5 and 2.6; crouching later does not
        // recompute them.
        capsuleCastHeight = capsule.height * 0.375f;
        jumpCastHeight = capsule.height * 1.75f;
        rayCastHeight = capsule.height * 1.3f;
        // With playerHeightMod at 0 the divisor is 1 and jumpSpeed stays 5.
        jumpSpeed = jumpSpeed / (1 - playerHeightMod / capsule.height);
    }

    void Update()
    {
        if (inVehicle)
            return;

        //CROUCHING LOGIC SUBSTITUTED FOR CAPSULE CAST STATE
        //COMBINED WITH BOOLEAN TO FORCE CROUCHING ON LEVEL TRANSITION
        Vector3 castStart = transform.position - Vector3.up * (transform.position.y - 0.1f - (capsule.bounds.min.y + capsule.radius)); 
        // castStart sits 0.1 above the bottom sphere centre and castFinish at the top sphere
        // centre of a standing capsule, so the check asks whether standing height fits overhead.
        Vector3 castFinish = castStart + Vector3.up * (standingCapsuleheight - 0.1f - capsule.radius * 2f);

        // Crouch is driven by the hold input or by death, and never while swimming.
        if ((input.crouchHold || player.damageable.hitPoints <= 0f) && !swimming && main.timeSinceStationary < 0f)
        {
            if (!crouchState)
            {
                // Each fresh press toggles: going down always succeeds; standing up only succeeds
                // if the standing capsule overlaps nothing in clipMask.
                if (!crouched)
                {
                    camDampSpeed = 0.1f;
                    crouched = true;
                }
                else if (!Physics.CheckCapsule(castStart, castFinish, capsule.radius * 0.9f, clipMask.value))
                {
                    camDampSpeed = 0.2f;
                    crouched = false;
                }
                crouchState = true;
            }
        }
        else
        {
            crouchState = false;

            //ANYTIME SWIMMING, ATTEMPT TO UNCROUCH
            if ((swimming || input.jumpPress) && !Physics.CheckCapsule(castStart, castFinish, capsule.radius * 0.9f, clipMask.value))
            {
                // Swimming or pressing jump stands the player up whenever there is headroom, even
                // without a crouch toggle.
                camDampSpeed = 0.2f;
                crouched = false;
            }
        }

        //CHANGED CROUCH DAMPING TO MIRROR RAW XZ MOVEMENT SIMILAR TO DN3D
        if (Camera.main.transform.position.y - transform.position.y > crouchingCamHeight * 0.95f && !crouchRisen)
        {
            // crouchRisen is never cleared in this class, so this damping switch happens at most
            // once.
            camDampSpeed = 0.1f;
            crouchRisen = true;
        }

        //CHANGED MOVEMENET STATE TO DESIGNATE GREATER THAN 0.15, NOT 0, IN EITHER AXIS TO TRACK BOB STATE 
        moving = Mathf.Abs(inputY) > 0.15f || Mathf.Abs(inputX) > 0.15f;

        //ADD DELAY BEFORE ABLE TO JUMP AGAIN 

        if (grounded)
        {
            if (jumping)
            {
                // Landing is counted only 0.05 s after takeoff, so the step where the body is
                // still touching the ground is not taken as a landing; clearing jumpBtn blocks an
                // immediate re-jump.
                if (jumpTimer + 0.05f < Time.time)
                {
                    footsteps.PlayLandClip();
                    jumpSoundState = true;
                    jumpBtn = false;
                    jumping = false;
                }
            }
        }

        if (nearGround || (canWaterJump && swimming))
        {
            // Jumping needs nearGround, or canWaterJump while swimming. It also needs the player
            // alive and not force-stationary, an armed button, no crouch and the head above water.
            if (!main.forceStationary && player.damageable.hitPoints > 0f && input.jumpPress && jumpBtn && !crouched && !belowWater && canWaterJump)
            {
                jumpTimer = Time.time;
                if (jumpSoundState)
                    jumpSoundState = false;
                // Vertical launch speed is sqrt(2 * 5 * 15), about 12.25, while keeping the
                // current horizontal velocity.
                body.velocity = new Vector3(velocity.x, Mathf.Sqrt(2.0f * jumpSpeed * gravity), velocity.z);
                jumping = true;
            }
            if (!input.jumpHold && landStartTime + antiBunnyHopFactor < Time.time)
            {
                // The button is re-armed only while the player is near ground or swimming.
                jumpBtn = true;
            }
        }
    }


    void FixedUpdate()
    {
        if (inVehicle)
            return;

        RaycastHit ground;
        RaycastHit wall;
        RaycastHit head;  
        Vector3 start = transform.position; 
        // Ground probes run from the body centre up to h/2 - 1.25r above it, which is 0.475 for a
        // 2.2 by 0.5 capsule.
        Vector3 end = start + Vector3.up * (capsule.height / 2f - capsule.radius * 1.25f);

        // CHANGED COLLIDER SWEEP TO REMOVE BACKWARD OFFSET (USE CENTERED SWEEP FOR BACKWARD AND MOST FORWARD COLLISIONS)
        // ADDED SMALL SWEEP HEIGHT OFFSET TO MATCH AREA WLAKED THROUGH IN DN3D

        if (!crouched)
        {
            // Standing, the forward sweep starts 0.25 above the capsule bottom and reaches 0.4
            // ahead. Crouched, it starts at the centre and reaches just past the radius.
            capsuleCastDist = 0.4f + playerHeightMod * 0.2f;
            sweepBase = transform.position - Vector3.up * (capsule.height * 0.5f);
            sweepBase.y += 0.25f;
        }
        else
        {
            capsuleCastDist = capsule.radius + 0.01f;
            sweepBase = transform.position;
        }
        sweepHeight = transform.position + Vector3.up * (capsule.height * 0.66f - capsule.radius);

        // Snapshot of velocity before this step's forces; jumps and the move correction are
        // computed against it.
        velocity = body.velocity;

        //CHANGED COLLISION BASE TO SMALLER RADIUS: NOT THE SAME RADIUS FOR HEAD/BASE
        if (!Physics.CapsuleCast(sweepBase, sweepHeight, capsule.radius * 0.5f, transform.forward, out wall, capsuleCastDist, clipMask.value))
        {
            // Nothing ahead, so forward input passes through unchanged.
            inputY = input.moveY;

            //CHANGE ACCEL BASED ON SWIMMING
            if (!swimming)
                InputYLerpSpeed = InputLerpSpeed;
            else
                InputYLerpSpeed = 3f;
        }
        else if ((!wall.rigidbody && grounded) || (airTime + 0.5f > Time.time))
        {
            // Blocked by a collider without a rigidbody while grounded, or within 0.5 s of leaving
            // the ground, forward input is clipped to zero or backward. A rate of 128 gives t =
            // 2.56 at a 0.02 s step, so the Lerp snaps at once.
            inputY = Mathf.Min(input.moveY, 0f);
            InputYLerpSpeed = 128f;
        }
        else
        {
            // A wall with a rigidbody while airborne does not block input, and the Y easing rate
            // keeps its previous value.
            inputY = input.moveY;
        }

        //CHANGE ACCEL BASED ON SWIMMING
        if (!swimming)
            InputXLerpSpeed = InputLerpSpeed;
        else
            InputXLerpSpeed = 3f;

        //DIRECTIONAL SPEED SMOOTHING
        inputX = input.moveX;
        // At a 0.02 s step on land, t is 0.3, so each step closes 30 percent of the gap.
        inputXSmoothed = Mathf.Lerp(inputXSmoothed, inputX, Time.deltaTime * InputXLerpSpeed);
        inputYSmoothed = Mathf.Lerp(inputYSmoothed, inputY, Time.deltaTime * InputYLerpSpeed);

        // Counts down every physics step and is not read in this class.
        exitVehicleDelay -= Time.deltaTime;

        // FORCE STATIONARY WHEN STEPPING INTO PORTAL AND ON DEATH
        if (main.forceStationary || player.damageable.hitPoints <= 0f)
        {
            // Zeroing both raw and smoothed values stops movement on the same step instead of
            // easing out.
            inputXSmoothed = 0f;
            inputYSmoothed = 0f;
            inputX = 0f;
            inputY = 0f;
        }

        if (grounded)
        {
            airTimeState = true;
            levitating = false;

            if (falling)
            {
                // Runs on the first grounded step after an airborne stretch.
                landStartTime = Time.time;
                if (fallStartLevel - transform.position.y > 2f)
                {
                    // The land sound depends on drop height over 2 units, while damage depends on
                    // fallSpeed.
                    footsteps.PlayLandClip();
                }
                float damage = (fallSpeed - minSafeFallSpeed) / (maxFallSpeed - minSafeFallSpeed);

                if (inWater)
                {
                    float waterDepth = terrain.GetWaterDepth(player.transform.position);
                    // Damage shrinks linearly with depth, so 1.5 deep halves it. Above 3 it is
                    // forced to 0, because a negative factor would turn a negative,
                    // below-threshold damage positive.
                    damage *= 1f - waterDepth / 3f;
                    if (waterDepth > 3f)
                        damage = 0f;
                }

                if (damage > 0f)
                {
                    // The result is truncated to an int, so fractions under one hit point are
                    // dropped.
                    int finalDamage = (int)(player.damageable.maxHitPoints * damage);
                    player.damageable.AddDamage(finalDamage, DamageType.BLUDGEON);
                }

                falling = false;
            }

            if (!swimming)
            {
                // Speed settles into a band within 0.1 of the target rather than hitting it
                // exactly.
                if (speed > walkSpeed + 0.1f)
                    speed -= 16f * Time.deltaTime;
                else if (speed < walkSpeed - 0.1f)
                    speed += 16f * Time.deltaTime;
            }
            else
            {
                if (speed > swimSpeed + 0.1f)
                    speed -= 16f * Time.deltaTime;
                else if (speed < swimSpeed - 0.1f)
                    speed += 16f * Time.deltaTime;
            }

            // Scale speed based on stance
            if (crouched || midPos < standingCamHeight)
            {
                // Also slows when midPos sits below standing height.
                if (crouchSpeedAmt > crouchSpeedPercentage)
                    crouchSpeedAmt -= Time.deltaTime;
            }
            else if (crouchSpeedAmt < 1.0f)
                crouchSpeedAmt += Time.deltaTime;

            // Restore movement speed in both y axis directions
            if (inputY >= 0f)
            {
                // Moving backward lowers speedAmtY toward backwardSpeedPercentage; any
                // non-negative Y input restores it.
                if (speedAmtY < 1.0f)
                    speedAmtY += Time.deltaTime;
            }
            else if (speedAmtY > backwardSpeedPercentage)
                speedAmtY -= Time.deltaTime;

            if ((inputX == 0) || (inputY != 0))
            {
                // speedAmtX drops only for pure sideways input, with X non-zero and Y zero.
                if (speedAmtX < 1f)
                    speedAmtX += Time.deltaTime;
            }
            else if (speedAmtX > strafeSpeedPercentage)
                speedAmtX -= Time.deltaTime;

            // CHANGED TO ALLOW HEIGHT TO CHANGE BETWEEN THE BELOW TO LESS THEN STAND TO ADJUST FOR MIDPOS ON FLOORS
            // GROW LERP LOGIC
            // CROUCHMAX COOLDOWN
            if (Time.timeSinceLevelLoad > 0.5f)
            {
                // Sizes switch only after 0.5 s since level load. A dead, non-stationary player
                // who is not crouched keeps the current height instead of being stood up.
                if (crouched || (player.damageable.hitPoints <= 0 && !main.forceStationary))
                {
                    if (crouched)
                    {
                        midPos = crouchingCamHeight;
                        capsule.height = crouchingCapsuleHeight;
                    }
                }
                else
                {
                    midPos = standingCamHeight;
                    capsule.height = standingCapsuleheight;
                }
            }
        }
        else
        {
            if (airTimeState)
            {
                airTime = Time.time;
                airTimeState = false;
            }
            levitating = false;

            if (!main.forceStationary && input.jumpHold && player.damageable.hitPoints > 0f)
            {
                // Holding jump in the air spends 250 mana per second, 5 per 0.02 s step, and adds
                // upward acceleration of 30 only when the mana is granted.
                bool usedMana = player.UseMana(250f * Time.deltaTime);

                if (usedMana)
                {
                    Vector3 antiGrav = new Vector3(0, 30f, 0);
                    body.AddForce(antiGrav, ForceMode.Acceleration);
                    levitating = true;
                }
            }

            if (!falling)
            {
                falling = true;
                // Height at takeoff, compared on landing to decide the land sound.
                fallStartLevel = transform.position.y;
            }
        }

        // Change controls if swimming
        if (swimming && !jumping)
        {
            // Vertical velocity is zeroed each swimming step unless jumping, so vertical motion
            // comes only from the code below.
            body.velocity = new Vector3(velocity.x, 0f, velocity.z);

            // Vertical speed & Boost in swim
            if (input.moveY > 0.1f)
            {
                float multiplier = 0;
                if (!belowWater)
                {
                    if (smoothMouseLook.inputY < -55)
                    {
                        // At the surface, with the look value below -55, vertical speed is 1 + 7 *
                        // -|v/48|; -60 gives -7.75.
                        multiplier = 1 + swimSpeed * -Mathf.Abs(smoothMouseLook.inputY / 48);
                    }
                }
                else if (smoothMouseLook.inputY > -15)
                {
                    // Underwater with the look value above -15, it is 1 + 7 * v/48; 24 gives 4.5.
                    multiplier = 1 + swimSpeed * (smoothMouseLook.inputY / 48);
                }
                else if (!Physics.CapsuleCast(start, end, capsule.radius * 0.9f,
                    -transform.up, out ground, capsuleCastHeight, clipMask.value))
                {
                    // Lower look values underwater use the same formula only when no ground lies
                    // within capsuleCastHeight below; otherwise vertical speed is 0.
                    multiplier = 1 + swimSpeed * (smoothMouseLook.inputY / 48);
                }
                else multiplier = 0;

                body.velocity = new Vector3(velocity.x, multiplier, velocity.z);
            }
        }

        if (holdingBreath)
        {
            // Drowning is flagged after two thirds of the 15 s breath, at 10 s.
            if ((Time.time - diveStartTime) > (holdBreathDuration / 1.5f))
                drowning = true;

            // After 15 s underwater, drownDamage is dealt every 1.75 s.
            if ((Time.time - diveStartTime) > holdBreathDuration && drownStartTime < Time.time)
            {
                player.damageable.AddDamage(drownDamage, DamageType.BLUDGEON);
                drownStartTime = Time.time + 1.75f;
            }
        }
        else if (drowning)
            drowning = false;

        // nearGround uses the longer 3.5 cast, so jumps can start slightly above the floor.
        // grounded uses 0.75, and is also forced true while swimming.
        nearGround = Physics.CapsuleCast(start, end, capsule.radius * 0.9f, 
            -transform.up, out ground, jumpCastHeight, clipMask.value);
        if (Physics.CapsuleCast(start, end, capsule.radius * 0.9f,
            -transform.up, out ground, capsuleCastHeight, clipMask.value) || swimming)
        {
            grounded = true;
        }
        else
            grounded = false;

        // Ensure player is not in the air on steep ledges
        if (Physics.Raycast(transform.position, -transform.up, out ground, rayCastHeight, clipMask.value))
        {
            // If this ray misses, rayTooSteep keeps its value from the previous step.
            float angle = Vector3.Angle(ground.normal, Vector3.up);
            if (angle > slopeLimit && !inWater)
            {
                RaycastHit forward;
                // A second ray one radius ahead along the last move direction marks the slope too
                // steep when the ground there is not lower than under the player.
                Physics.Raycast(transform.position + (moveDirection.normalized * capsule.radius), -transform.up, 
                    out forward, rayCastHeight, clipMask.value);
                if (forward.point.y - ground.point.y >= 0f)
                {
                    rayTooSteep = true;
                }
                else
                    rayTooSteep = false;
            }
            else
                rayTooSteep = false;
        }
        
        limitStrafeSpeed = (Mathf.Abs(inputX) > 0.5f && Mathf.Abs(inputY) > 0.5f) ? diagonalStrafeAmt : 1f;

        // The body takes the camera's yaw, only around Y; the world-space assignment comes last
        // and decides the result.
        Vector3 rot = new Vector3(0, cameraObj.transform.localEulerAngles.y, 0);
        transform.localEulerAngles = rot;
        Vector3 eulerRot = new Vector3(0, cameraObj.transform.eulerAngles.y, 0);
        transform.eulerAngles = eulerRot;

        // Movement force is applied while grounded, swimming or falling.
        if (grounded || swimming || falling)
        {
            if (player.damageable.hitPoints > 0f && !main.levelFailed)
            {
                if (!rayTooSteep || swimming)
                {
                    moveDirection = new Vector3(inputXSmoothed * limitStrafeSpeed, 0, inputYSmoothed * limitStrafeSpeed);
                    // Tranform to local space
                    moveDirection = transform.TransformDirection(moveDirection);
                    // Multiple with max speed; handle all percentage scale for speed on strafing
                    moveDirection *= speed * speedAmtX * speedAmtY * crouchSpeedAmt;
                    // Pushes horizontal velocity toward the target by at most 5 per axis per step,
                    // so a target of 9 from rest takes two steps, 5 then 4. Y is zeroed so gravity
                    // and jumps own vertical motion.
                    velocityChange = (moveDirection - velocity);
                    velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
                    velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
                    velocityChange.y = 0;
                    body.AddForce(velocityChange, ForceMode.VelocityChange);
                }
                else // Prevent player from walking on steep slopes
                {
                    // On too-steep ground, input is ignored and the body is pushed down by 2.
                    body.AddForce(new Vector3(0, -2f, 0), ForceMode.VelocityChange);
                }
            }
        }

        if (player.damageable.hitPoints <= 0f)
        {
            // On death, rotation is unfrozen and drag added so the body can topple and slow down.
            body.freezeRotation = false;
            body.drag = 1f;
        }

        if (swimming)
        {
            // Pull down briefly after entering the water
            if (swimStartTime + 0.2f > Time.time)
            {
                // Within 0.2 s of entering water, a landing within the last 0.3 s with no ground
                // close below pulls the body down by 6.
                if (landStartTime + 0.3f > Time.time && !Physics.CapsuleCast(start, end, capsule.radius * 0.9f,
                    -transform.up, out ground, capsuleCastHeight, clipMask.value))
                {
                    body.AddForce(new Vector3(0, -6f, 0), ForceMode.VelocityChange);
                }
            }
            else
            {
                if (input.jumpHold)
                {
                    if (belowWater)
                    {
                        // Rises toward 3 at 4 per second, from 0 in 0.75 s; holding breath while
                        // rising disables water jumps.
                        swimmingVerticalSpeed = Mathf.MoveTowards(swimmingVerticalSpeed, 3f, Time.deltaTime * 4f);
                        if (holdingBreath)
                            canWaterJump = false;
                    }
                    else
                        swimmingVerticalSpeed = 0f;
                }
                else if (input.crouchHold)
                {
                    swimmingVerticalSpeed = Mathf.MoveTowards(swimmingVerticalSpeed, -3f, Time.deltaTime * 4f);
                }
                else if (belowWater)
                {
                    swimmingVerticalSpeed = Mathf.MoveTowards(swimmingVerticalSpeed, -0.2f, Time.deltaTime * 4f);
                }
                else
                    swimmingVerticalSpeed = 0f;

                // Water jumps are re-enabled at the surface once jump is released.
                if (!belowWater && !input.jumpHold)
                    canWaterJump = true;

                body.AddForce(new Vector3(0, swimmingVerticalSpeed, 0), ForceMode.VelocityChange);
            }
            // Built-in gravity is off while swimming, so buoyancy comes only from
            // swimmingVerticalSpeed.
            body.useGravity = false;
        }
        else
        {
            // Out of water, an extra downward force of 15 times mass is added on top of the
            // built-in gravity.
            body.AddForce(new Vector3(0, -gravity * body.mass, 0));
            body.useGravity = true;
        }

        // Downward speed magnitude, 0 while rising; the landing branch turns it into damage.
        fallSpeed = body.velocity.y > 0 ? 0 : Mathf.Abs(body.velocity.y);
    }

    //ADDITIONAL METHOD FOR FALL DETECTION, CALLED AFTER PORTAL TRIGGER
    public void ResetFallHeight()
    {
        // Moves the drop reference to the current height, so a teleport does not count as fall
        // distance for the land sound.
        fallStartLevel = transform.position.y;
    }
}
