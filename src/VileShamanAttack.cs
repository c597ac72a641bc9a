/*
 * Attack state for the Vile Shaman: it stops moving toward its target, faces and aims at the
 * target, and casts at most one spell per entry, then returns to Aggro after 2.5 seconds.
 */
using UnityEngine;

public class VileShamanAttack : State
{
	public VileShamanAI ai;

	float timeInState;
	TerrainManager terrain;

	bool attacked;

	public VileShamanAttack()
	{
		label = StateLabel.Attack;

		terrain = TerrainManager.instance;
	}
	
	public override void Initialize()
	{
		ai = (VileShamanAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		ai.voxelMovement.moveToTarget = false;
		timeInState = 0;
		attacked = false;
	}
	
	public override void ExitState()
	{
		ai.voxelMovement.moveToTarget = true;
	}

	public override void Update()
	{
		timeInState += Time.deltaTime;
		if(timeInState > 2.5f)
		{
			parent.TransitionTo(StateLabel.Aggro);
			return;
		}

		if(ai.current_target == null)
		{
			return;
		}
		MusicManager.instance.PlayerIsInDanger();

		Vector3 lastTargetLocation = ai.current_target.target.targetTransform.position;

		Vector3 facing = lastTargetLocation-ai.transform.position;
		facing.Normalize();
		facing.y = 0;
		ai.voxelMovement.targetFacing = facing;
		ai.spineAim.LookAt(lastTargetLocation, Vector3.up);

		if(!attacked)
		{
			attacked = true;
			float gndHeight = terrain.GetGroundHeight(lastTargetLocation);
			// Uses the launched spell when the ground height is below 7.5 or the target is more
			// than 3 units above or below the ground, and the block spell otherwise; for example,
			// a target at height 12 over ground at 10 gets the block spell.
			if(gndHeight < 7.5f || Mathf.Abs(lastTargetLocation.y - gndHeight) > 3f)
			{
				ai.spellLauncher.targetObj =ai.current_target.target.targetTransform;
				ai.spellLauncher.targetPos = lastTargetLocation;
				ai.spellLauncher.FireOneShot();
			}
			else
			{
				ai.blockSpell.Fire(lastTargetLocation);
				ai.animator.SetTrigger("attack");
				ai.aiAudio.PlayAttackSound();
			}
		}
	}
}
