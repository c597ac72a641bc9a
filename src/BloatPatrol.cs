/*
 * Patrol state for a bloat. It flies to the point set by the state before it and returns to Idle
 * once movement has halted and more than 2 seconds have passed. A target switches it to Attack.
 */
using UnityEngine;

/// <summary>
/// Bloat patrol behaviour.
/// </summary>
public class BloatPatrol : State
{
    public BloatAI ai;
    float timeInState = 0;

    public BloatPatrol() { label = StateLabel.Patrol; }

    public override void Initialize()
    {
        ai = (BloatAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        timeInState = 0;
    }

    public override void Update()
    {
        timeInState += Time.deltaTime;

        if (ai.currentTarget != null)
        {
            parent.TransitionTo(StateLabel.Attack);
            return;
        }


        //the actual determinnation of the behaviour
        if (timeInState > 2 && ai.voxelMovement.halted)
        {
            // The 2-second minimum means the halted flag that Idle set on entry cannot end the
            // patrol on its first frames.
            parent.TransitionTo(StateLabel.Idle);
            return;
        }
    }
}
