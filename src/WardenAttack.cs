/*
 * Attack state for the Warden: it faces where its spell launcher aims and, each time a random
 * delay has passed while halted, flies to a new point near the target and fires one spell at it.
 * Losing the target sends it back to Idle, moving toward the last point it fired at.
 */
using UnityEngine;

public class WardenAttack : State
{
	public WardenAI ai;

	float timeSinceSwooped = 0;
	float randomSwoopTime;
	
	Vector3 facing;
	Vector3 lastTargetLocation;

	MusicManager music;
	
	public WardenAttack()
	{
		label = StateLabel.Attack;
	}
	
	public override void Initialize()
	{
		ai = (WardenAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		timeSinceSwooped = 0f;
		
		randomSwoopTime = Random.Range(0.5f, 3);
		ai.headLook.lookAt = true;
		ai.voxelMovement.orientToPath = false;
		ai.aiAudio.PlayAggroSound();

		music = MusicManager.instance;
	}
	
	public override void ExitState()
	{
		ai.headLook.lookAt = false;
		ai.voxelMovement.orientToPath = true;
	}
	
	public override void Update()
	{
		timeSinceSwooped += Time.deltaTime;
		
		if(ai.currentTarget == null)
		{
			ai.voxelMovement.target = lastTargetLocation;
			parent.TransitionTo(StateLabel.Idle);
			return;
		}
		
		facing = ai.spellLauncher.targetPos - ai.spellLauncher.origin.transform.position;
		facing.Normalize();
		facing.y = 0f;
		ai.voxelMovement.targetFacing = facing;
		 
		if(timeSinceSwooped > randomSwoopTime && ai.voxelMovement.halted)
		{
			randomSwoopTime = Random.Range(2f, 3);
			timeSinceSwooped = 0f;
			
			// The new point lies 2 to 6 units from the target, toward a random spot within 15
			// units of the Warden, then is set 1 to 2 units above the target.
			Vector3 randomTarget = ai.transform.position + Random.insideUnitSphere*15f;
			randomTarget = (randomTarget - ai.currentTarget.target.transform.position).normalized;
			randomTarget *= Random.Range(2f, 6f);
			
			randomTarget = ai.currentTarget.target.transform.position + randomTarget;
			
			
			randomTarget.y = ai.currentTarget.target.transform.position.y + Random.Range(1f, 2f);
			ai.voxelMovement.target = randomTarget;

			ai.aiAudio.PlayAggroSound();

			lastTargetLocation = ai.currentTarget.target.targetTransform.position;
			// Aims one unit below the target transform.
			lastTargetLocation.y -= 1;
			ai.spellLauncher.targetObj = ai.currentTarget.target.targetTransform;
			ai.spellLauncher.targetPos = lastTargetLocation;
			ai.spellLauncher.FireOneShot();
		}

		music.PlayerIsInDanger();

		ai.headLook.target = ai.currentTarget.target.transform;
	}
}
