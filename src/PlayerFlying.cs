/*
 * The god-mode state. Horizontal control uses flyingSpeed, and vertical velocity comes from the
 * fly input with no gravity.
 */
using UnityEngine;

public class PlayerFlying : State {
	
	FPSMovement p;

	public PlayerFlying() {
		label = StateLabel.Flying;
	}
	
	public override void Initialize ()  {

		p = (FPSMovement)parent.monoBehavior;
		
	}
	
	public override void EnterState ()  {
		
	}
	
	public override void Update () {
		
		p.UpdateFlying();
		
	}
	
	public override void FixedUpdate () {
		
		p.Update2dVelocity(p.flyingSpeed);
		p.FixedUpdateFlying();
		
	}
	
}
