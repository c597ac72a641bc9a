/*
 * The water state. Swimming speed applies while submerged and walking speed at the surface. Entry
 * records the dive speed and resets the drowning timers.
 */
using UnityEngine;

public class PlayerSwimming : State {
	
	FPSMovement p;

	public PlayerSwimming() {
		label = StateLabel.Swimming;
	}
	
	public override void Initialize ()  {
		
		p = (FPSMovement)parent.monoBehavior;
		
	}
	
	public override void EnterState () {

		// Carries the entry speed into the dive that FixedUpdateSwimming eases out.
		p.diveVelocity = p.body.velocity.y;
		// Starting at 2 makes the first drowning damage immediate once the time limit passes.
		p.secondsPerDrownDamage = 2;
		p.holdingJump = false;
		p.levitating = false;

	}
	
	public override void ExitState ()  {
		
		p.timeUnderwater = 0f;
		p.drowning = false;

	}
	
	public override void Update () {
		
		p.UpdateSwimming();
		
	}
	
	public override void FixedUpdate () {
		
		float speed = p.belowWater ? p.swimSpeed : p.moveSpeed;
		p.Update2dVelocity(speed);
		p.FixedUpdateSwimming();
		
	}
	
}
