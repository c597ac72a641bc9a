/*
 * Attack state for the bat swarm. On entry it steers toward the chosen target and triggers the
 * attack animations. Each frame it re-aims when movement has halted more than 2 units from the
 * target, and lets BatSwarmAI apply bite damage. It returns to Idle when the target is missing or
 * inactive.
 */
using UnityEngine;

/// <summary>
/// Bat swarm attack behaviour.
/// </summary>
public class BatSwarmAttack : State
{
    private BatSwarmAI ai;

    public BatSwarmAttack() { label = StateLabel.Attack; }

    public override void Initialize()
    {
        ai = (BatSwarmAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        // head towards target / off current attack path if possible
        ai.voxelMovement.target = ai.targetToAttack.target.transform.position;
        ai.Attack();
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {

        // no target -- 
        if (ai.targetToAttack == null || !ai.targetToAttack.target.targetActive)
        {
            parent.TransitionTo(StateLabel.Idle);
            return;
        }

        if (ai.voxelMovement.halted)
        {
            float dist = Vector3.Distance(ai.targetToAttack.target.targetTransform.position, ai.transform.position);

            if (dist > 2)
                ai.voxelMovement.target = ai.targetToAttack.target.targetTransform.position;
        }


        ai.DamageTarget();
    }
}
