/*
 * One-shot leap attack: on entry it switches the tick from voxel crawling to a physics body and
 * launches it at the target's position with a velocity from TrajectoryCalculator. It ends in Die
 * after 3 seconds or once within 2 units of that point.
 */
using UnityEngine;

public class DarkTickAttack : State
{
  public DarkTickAI ai;
  private float time_in_state;
  private Vector3 target;

  public DarkTickAttack ()
  {
    label = StateLabel.Attack;
  }

  public override void Initialize ()
  {
    ai = (DarkTickAI)parent.monoBehavior;
  }

  /// <summary>
  /// Needs a non-null current_target, which Idle and Patrol check before they transition here.
  /// </summary>
  public override void EnterState ()
  {    
    time_in_state = 0;

    // prep for attack
    ai.voxel_movement.enabled = false;
    ai.animator.SetTrigger("attacking");
    ai.GetComponent<PathSpring>().enabled = false;
    ai.GetComponent<TerrainCollisionGenerator>().enabled = true;
    ai.body.isKinematic = false;
    ai.body.useGravity = true;
    ai.source.PlayOneShot(ai.attack, ai.attackVolume);

    // Calculate the transform
    Vector3 launchPos = ai.gameObject.transform.position;
    // Captured once, so the leap does not follow a target that moves.
    target = ai.current_target.target.targetTransform.position;
    // Flight time is the distance divided by 10, e.g. 25 units gives 2.5 seconds.
    float time = (target - launchPos).magnitude / 10f;
    Vector3 velocity = TrajectoryCalculator.CalcLaunchVelocity(launchPos, target, time);

    // VelocityChange sets the speed directly, whatever the body's mass.
    ai.body.AddForce(velocity, ForceMode.VelocityChange);

    MusicManager.instance.PlayerIsInDanger();
  }

  public override void ExitState ()
  {

  }

  public override void Update ()
  {
    time_in_state += Time.deltaTime;

    if (time_in_state > 3f || (ai.gameObject.transform.position - target).magnitude < 2f)
    {
      parent.TransitionTo(StateLabel.Die);
    }
  }
}
