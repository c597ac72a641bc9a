/*
 * Hover state for the flying enemy: it stops movement and firing, waits 1 to 4 seconds, then asks
 * AIUtils for a random flight point with the arguments 30 and 50 and switches to Patrol. A target
 * leads to Attack.
 */
using UnityEngine;

public class HellBatIdle : State
{
  public HellBatAI ai;
  private float timeInState;
  private TerrainManager terrain;

  private float randIdleTime = 2f;

  public HellBatIdle()
  {
    label = StateLabel.Idle;
    // Read in the constructor, so TerrainManager.instance must exist when the states are created.
    terrain = TerrainManager.instance;
  }


  public override void Initialize()
  {
    ai = (HellBatAI)parent.monoBehavior;
  }

  public override void EnterState()
  {
    timeInState = 0.0f;
    randIdleTime = Random.Range(1f, 4.0f);
    ai.animator.SetTrigger("hover");
    ai.spellLauncher.firing = false;
    // Halting here stops the bat where it is while it hovers.
    ai.voxelMovement.halted = true;
  }

  public override void Update()
  {
    timeInState += Time.deltaTime;

    if (ai.currentTarget != null)
    {
      parent.TransitionTo(StateLabel.Attack);
    }
    else if (timeInState > randIdleTime)
    {
      Vector3 newTarget = AIUtils.GetRandFlightPatrolPoint(terrain, ai.gameObject.transform.position, 30f, 50f);
      ai.voxelMovement.target = newTarget;
      parent.TransitionTo(StateLabel.Patrol);
    }
  }
}
