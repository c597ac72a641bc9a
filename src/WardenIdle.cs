/*
 * Idle state for the Warden: it halts, switches to Attack if a target appears, and otherwise after
 * 1 to 4 seconds patrols toward a random nearby point.
 */
using UnityEngine;

public class WardenIdle : State
{
	public WardenAI ai;
	
	float timeInState;
	float randomIdleTime = 2f;
	
	public WardenIdle()
	{
		label = StateLabel.Idle;
	}
	
	public override void Initialize()
	{
		ai = (WardenAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeInState = 0f;
		randomIdleTime = Random.Range(1f, 4f);
		ai.voxelMovement.halted = true;
	}
	
	public override void Update()
	{
		timeInState += Time.deltaTime;

		if(ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}
		
		if(timeInState > randomIdleTime)
		{
			Vector3 impulse = Random.insideUnitSphere*25f;
			// The point lies within 25 units, and scaling y by 0.2 keeps it within 5 up or down.
			impulse.y *= 0.2f;
			
			ai.voxelMovement.target = ai.transform.position + impulse;
			
			parent.TransitionTo(StateLabel.Patrol);
		}
		return;
	}
}
