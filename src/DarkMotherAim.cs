/*
 * Aim state for the boss: it turns the root toward targetAim and drives a sideways walk animation
 * from aimAmount. It returns to Idle below 0.1, while Idle only enters it above 0.2.
 */
using UnityEngine;

public class DarkMotherAim : State
{
    public DarkMotherAI ai;

    public DarkMotherAim()
    {
        label = StateLabel.Aim;
    }

    public override void Initialize()
    {
        ai = (DarkMotherAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
      ai.animator.SetTrigger("trigger_lateralwalk");
    }

    public override void ExitState()
    {
        
    }

    public override void Update()
    {
      if (Mathf.Abs(ai.aimAmount) < 0.1f) {
        parent.TransitionTo(StateLabel.Idle);
        return;
      }
      MusicManager.instance.PlayerIsInDanger();

      // Lerp by deltaTime covers a share of the remaining turn each frame, so the turn slows as it
      // nears.
      ai.root.rotation = Quaternion.Lerp(ai.root.rotation, ai.targetAim, Time.deltaTime);
      ai.animator.SetFloat("lateral_speed", ai.aimAmount * -1.8f);
    }
}
