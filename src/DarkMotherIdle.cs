/*
 * Idle state for the boss that picks its next action by priority: Spin when targetSpin and
 * currentSpin differ, else Aim when aimAmount passes 0.2, else Slide when the root is more than 5
 * units from targetHeight. If none applies, a countdown of 2 to 5 seconds runs, then a random goal
 * is set.
 */
using UnityEngine;

public class DarkMotherIdle : State
{
    public DarkMotherAI ai;

    float time_in_state;

    float timeTillRandMovement;

    public DarkMotherIdle()
    {
        label = StateLabel.Idle;
    }

    public override void Initialize()
    {
        ai = (DarkMotherAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        time_in_state = 0;

        ai.animator.SetTrigger("trigger_idle");
        timeTillRandMovement = Random.Range(2.0f, 5.0f);
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {
      time_in_state += Time.deltaTime;

      // Checked first, so flipping takes priority over aiming and sliding.
      if (Mathf.Abs(ai.targetSpin - ai.currentSpin) > 0.1f) {
        parent.TransitionTo(StateLabel.Spin);
      }
      else if (Mathf.Abs(ai.aimAmount) > 0.2f) {
        parent.TransitionTo(StateLabel.Aim);
      }
      else if (Mathf.Abs (ai.root.position.y - ai.targetHeight) > 5.0f) {
        parent.TransitionTo(StateLabel.Slide);
      }
      else {
        timeTillRandMovement -= Time.deltaTime;
        if (timeTillRandMovement < 0.0) {
          ai.AddRandomMovement();
        }
      }
    }
}
