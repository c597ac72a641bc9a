/*
 * The on-foot state. FPSMovement sets drag and friction each frame, and exiting clears them so the
 * body does not carry ground friction into the air or water.
 */
using UnityEngine;

public class PlayerGrounded : State {
	
	FPSMovement p;
	
	public PlayerGrounded() {
		label = StateLabel.Grounded;
	}
	
	public override void Initialize ()  {
		
		p = (FPSMovement)parent.monoBehavior;
		
	}
	
	public override void EnterState ()  {
		
	}

	public override void ExitState ()  {
		
		p.body.drag = 0f;
		p.collisionGenerator.friction = 0f;

	}
	
	public override void Update () {
		
		p.UpdateGrounded();
		
	}
	
	public override void FixedUpdate () {
		
		p.ApplyLevitation();
		p.Update2dVelocity(p.moveSpeed);
		p.AddGravity();
		
	}
	
}
