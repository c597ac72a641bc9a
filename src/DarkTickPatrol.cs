/*
 * Patrol state for the tick: it plays the scuttle loop while moving and goes to Attack as soon as
 * a target appears. Once VoxelMovement has halted after at least 2 seconds, it returns to Idle.
 */
using UnityEngine;

public class DarkTickPatrol : State
{
  public DarkTickAI ai;
  private float time_in_state;

  public DarkTickPatrol ()
  {
    label = StateLabel.Patrol;
  }

  public override void Initialize()
  {
    ai = (DarkTickAI)parent.monoBehavior;
  }

  public override void EnterState()
  {
    time_in_state = 0.0f;
    ai.animator.SetTrigger("walking");
    ai.scuttleSource.Play();
  }

  public override void ExitState()
  {
    // Stopped on exit so the scuttle loop does not carry into Attack or Idle.
    ai.scuttleSource.Stop();
  }

  public override void Update()
  {
    time_in_state += Time.deltaTime;
    
    // Scan for targets
    if (ai.current_target != null)
    {
      parent.TransitionTo(StateLabel.Attack);
    }
    else if (time_in_state > 2.0f && ai.voxel_movement.halted)
    {
      parent.TransitionTo(StateLabel.Idle);
    }
  }
}
