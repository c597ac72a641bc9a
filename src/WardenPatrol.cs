/*
 * Patrol state for the Warden: switches to Attack as soon as a target exists, or back to Idle once
 * it has patrolled over 2 seconds and movement has halted.
 */
using UnityEngine;

public class WardenPatrol : State
{
	public WardenAI ai;
	
	float timeInState;
	
	public WardenPatrol()
	{
		label = StateLabel.Patrol;
	}
	
	public override void Initialize()
	{
		ai = (WardenAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeInState = 0f;
	}
	
	public override void Update()
	{
		timeInState += Time.deltaTime;
		
		if(ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}
		
		if(timeInState > 2f && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}
