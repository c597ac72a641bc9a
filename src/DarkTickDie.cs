/*
 * Death state for the tick: it calls OnDie once on entry and destroys the tick's parent object
 * after 3 seconds.
 */
using UnityEngine;

public class DarkTickDie : State
{
  public DarkTickAI ai;
  private float time_in_state;

  public DarkTickDie ()
  {
    label = StateLabel.Die;
  }

  public override void Initialize ()
  {
    ai = (DarkTickAI)parent.monoBehavior;
  }

  public override void EnterState ()
  {
    ai.SendMessage("OnDie");
    time_in_state = 0.0f;
  }

  public override void Update ()
  {
    time_in_state += Time.deltaTime;

    if (time_in_state > 3f)
    {
      // Destroying the parent removes the whole spawned hierarchy, not just the AI object.
      Object.Destroy(ai.transform.parent.gameObject);
    }
  }
}
