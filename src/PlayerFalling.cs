/*
 * The airborne state. Update watches for a jump press and lets FPSMovement pick the next state.
 * FixedUpdate applies levitation, horizontal control and gravity. Leaving the state applies fall
 * damage.
 */
using UnityEngine;

public class PlayerFalling : State {
	
	FPSMovement p;

	public PlayerFalling() {
		label = StateLabel.Falling;
	}
	
	public override void Initialize () {

		p = (FPSMovement)parent.monoBehavior;

	}
	
	public override void EnterState () {

		p.body.drag = 0f;
		p.collisionGenerator.friction = 0f;
		// Reset on entry, so only a jump pressed during this fall counts as levitation.
		p.pressedJumpWhileFalling = false;

	}
	
	public override void ExitState () {
		
		p.holdingJump = false;
		p.levitating = false;
		// Runs on every exit, whichever state comes next.
		p.ApplyFallDamage();

	}
	
	public override void Update () {
		
		if (p.input.jumpPress)
			p.pressedJumpWhileFalling = true;
			
		p.UpdateFalling();
		
	}
	
	public override void FixedUpdate () {

		p.ApplyLevitation();
		p.Update2dVelocity(p.moveSpeed);
		p.AddGravity();
		
	}
	
}
