/*
 * Idle state for the bat swarm. It records its position on entry as home. Whenever movement halts,
 * it picks a new random point within 25 units of home. Any current target becomes targetToAttack
 * and switches the state to Attack.
 */
using UnityEngine;

/// <summary>
/// Bat swarm idle behaviour.
/// </summary>
public class BatSwarmIdle : State
{
    private BatSwarmAI ai;

    private Vector3 home;

    public BatSwarmIdle() { label = StateLabel.Idle; }

    public override void Initialize()
    {
        ai = (BatSwarmAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        home = ai.transform.position;
        ai.Idle();
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {
        if (ai.currentTarget != null)
        {
            ai.targetToAttack = ai.currentTarget;
            parent.TransitionTo(StateLabel.Attack);
            return;
        }

        if (ai.voxelMovement.halted)
        {
            Vector3 randHome = UnityEngine.Random.insideUnitSphere * 25;

            ai.voxelMovement.target = home + randHome;    
        }
    }
}
