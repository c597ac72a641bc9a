/*
 * Idle state for a bloat. It halts movement and waits a random 1 to 4 seconds. It then hands
 * Patrol a flight point 30 to 50 units away from AIUtils. A current target sends it straight to
 * Attack.
 */
using UnityEngine;

/// <summary>
/// Bloat idle behaviour.
/// </summary>
public class BloatIdle : State
{
    BloatAI ai;
    float timeInState = 0;
    private TerrainManager terrain;
    float randIdleTime = 2f;

    public BloatIdle()
    {
        label = StateLabel.Idle;
        // Read in the constructor, so TerrainManager.instance must exist when this state is
        // created.
        terrain = TerrainManager.instance;
    }

    public override void Initialize()
    {
        ai = (BloatAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        timeInState = 0;
        // A fresh wait on every entry keeps the pauses between flights uneven.
        randIdleTime = UnityEngine.Random.Range(1f, 4f);
        ai.animator.SetTrigger("idle");
        ai.voxelMovement.halted = true;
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
        if (timeInState > randIdleTime)
        {
            //generate new move point
            Vector3 newTarget = AIUtils.GetRandFlightPatrolPoint(terrain, ai.gameObject.transform.position, 30, 50);
            ai.voxelMovement.target = newTarget;
            parent.TransitionTo(StateLabel.Patrol);
            return;
        }
    }
}
