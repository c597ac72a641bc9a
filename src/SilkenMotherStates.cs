/*
 * Idle, patrol and aggro states for SilkenMotherAI. Idle waits 2–3 s, then sends movement to a
 * random point within 25 units of spawnHome and switches to Patrol. Patrol switches to Attack once
 * it has run for 1 s and a target exists, or back to Idle after 2 s once movement halts.
 */
using SSAA;
using UnityEngine;

public class SilkenMotherIdle : State
{
	public SilkenMotherAI ai;
	float timeLeft;
	
	public SilkenMotherIdle()
	{
		label = StateLabel.Idle;
	}
	
	public override void Initialize()
	{
		ai = (SilkenMotherAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeLeft = Random.Range(2f, 3f);
		ai.animator.SetTrigger("idle");
	}
	
	public override void ExitState()
	{

	}
	
	public override void Update()
	{
		timeLeft -= Time.deltaTime;

		if (timeLeft <= 0f)
		{
			// insideUnitSphere gives a point in 3D, so wander targets can lie above or below
			// spawnHome.
			Vector3 r = Random.insideUnitSphere * 25f;
			ai.voxelMovement.target = ai.spawnHome + r;
			parent.TransitionTo( StateLabel.Patrol );
		}
	}
}

public class SilkenMotherPatrol : State
{
	public SilkenMotherAI ai;
	float timeInState;
	
	public SilkenMotherPatrol()
	{
		label = StateLabel.Patrol;
	}
	
	public override void Initialize()
	{
		ai = (SilkenMotherAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeInState = 0f;
	}
	
	public override void Update()
	{
		timeInState += Time.deltaTime;
		
		if (timeInState > 1f && ai.currentTarget != null)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}
		
		if (timeInState > 2.0f && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
	}
}

public class SilkenMotherAggro : State
{
	public SilkenMotherAI ai;
	
	public SilkenMotherAggro()
	{
		label = StateLabel.Aggro;
	}
	
	public override void Initialize()
	{
		ai = (SilkenMotherAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
	}
	
	public override void Update()
	{
	}
}
