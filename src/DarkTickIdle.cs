/*
 * Idle state for the tick: it waits 1 to 4 seconds, then sends the tick to a random height from 18
 * to 119 at its current x and z and switches to Patrol. A target at any time leads to Attack.
 */
using UnityEngine;

public class DarkTickIdle : State
{
  public DarkTickAI ai;
  private float time_in_state;
  private float random_idle_time = 2f;

  public DarkTickIdle()
  {
    label = StateLabel.Idle;
  }

  public override void Initialize()
  {
    ai = (DarkTickAI)parent.monoBehavior;
  }

  public override void EnterState()
  {
    time_in_state = 0;
    random_idle_time = Random.Range(1.0f, 4.0f);
    ai.animator.SetTrigger("idle");
  }

  public override void Update()
  {        
    time_in_state += Time.deltaTime;

    if (ai.current_target != null)
    {
      parent.TransitionTo(StateLabel.Attack);
    }
    else if (time_in_state > random_idle_time)
    {
      Vector3 random_point = ai.gameObject.transform.position;
      // The integer overload of Random.Range excludes its upper bound, so heights run from 18 to
      // 119.
      random_point.y = Random.Range(18, 120);
      ai.voxel_movement.target = random_point;
      parent.TransitionTo(StateLabel.Patrol);
    }    
  }
}
