/*
 * Aggro state for the Vile Shaman: it keeps facing and aiming at the current target, moves to a
 * point 20 units past the target and 5 up whenever a random dodge delay has passed while halted,
 * and after a random 0.5 to 2 second wait switches to Attack once halted. If the target stays lost
 * for over a second, it heads to the last seen location and patrols.
 */
using UnityEngine;

public class VileShamanAggro : State
{
	public VileShamanAI ai;

	Vector3 lastTargetLocation;
	float timeSinceDodge = 0;
	float randomDodgeTime;
	float timeSinceTargetVisible;
	float timeInState;
	float timeTillAttack;

	public VileShamanAggro()
	{
		label = StateLabel.Aggro;
	}

	public override void Initialize()
	{
		ai = (VileShamanAI)parent.monoBehavior;
	}

	public override void EnterState()
	{
		ai.voxelMovement.orientToPath = false;

		timeInState = 0;
		timeTillAttack = Random.Range(0.5f, 2f);

		randomDodgeTime = Random.Range(0.5f, 3);
		ai.animator.SetTrigger("attacking");
		ai.aiAudio.PlayAggroSound();
	}

	public override void ExitState()
	{
		ai.voxelMovement.orientToPath = true;
		ai.spineAim.localRotation = Quaternion.identity;
	}
	
	public override void Update()
	{
		timeInState += Time.deltaTime;

		if(ai.current_target == null)
		{
			timeSinceTargetVisible += Time.deltaTime;

			if(timeSinceTargetVisible > 1f)
			{
				ai.voxelMovement.target = lastTargetLocation;
				parent.TransitionTo(StateLabel.Patrol);
			}
			return;
		}
		timeSinceTargetVisible = 0f;

		if(timeInState > timeTillAttack && ai.voxelMovement.halted)
		{
			parent.TransitionTo(StateLabel.Attack);
			return;
		}

		MusicManager.instance.PlayerIsInDanger();

		lastTargetLocation = ai.current_target.target.targetTransform.position;

		Vector3 facing = lastTargetLocation-ai.transform.position;
		facing.Normalize();
		// The vertical part is zeroed after normalizing, so the body turns only about the vertical
		// axis and the vector can end up shorter than one.
		facing.y = 0;
		ai.voxelMovement.targetFacing = facing;
		ai.spineAim.LookAt(lastTargetLocation, Vector3.up);

		if(timeSinceDodge > randomDodgeTime && ai.voxelMovement.halted)
		{
			randomDodgeTime = Random.Range(0.5f, 2f);
			timeSinceDodge = 0f;

			Vector3 randomTarget = lastTargetLocation + facing*20f;
			randomTarget.y += 5f;

			ai.voxelMovement.target = randomTarget;
		}
		timeSinceDodge += Time.deltaTime;
	}
}
