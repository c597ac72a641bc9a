/*
 * Patrol state for the flying enemy: with firing off, it switches to Attack as soon as a target is
 * seen. Otherwise, once VoxelMovement has halted after at least 2 seconds, it returns to Idle.
 */
using UnityEngine;

public class HellBatPatrol : State
{
  public HellBatAI ai;
  private float timeInState;

  public HellBatPatrol()
  {
    label = StateLabel.Patrol;
  }

  public override void Initialize()
  {
    ai = (HellBatAI)parent.monoBehavior;
  }

  public override void EnterState()
  {
    timeInState = 0.0f;
    ai.spellLauncher.firing = false;
  }

  public override void Update()
  {
    timeInState += Time.deltaTime;

    // Checked before the halt test, so a target always wins over returning to Idle.
    if (ai.currentTarget != null)
    {
      parent.TransitionTo(StateLabel.Attack);
    }
    else if (timeInState > 2.0f && ai.voxelMovement.halted)
    {
      parent.TransitionTo(StateLabel.Idle);
    }
  }
}
