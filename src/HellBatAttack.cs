/*
 * Attack state for a flying enemy: it turns its facing toward the current target and fires while
 * the launcher's forward is within 75 degrees of the flattened line of sight. It heads for a new
 * swoop point near the target every 2 to 5 seconds. When the target is lost it stops firing, and
 * after a second without one it flies to the last seen spot in Patrol. Path orientation and head
 * look-at are switched on entry and restored on exit.
 */
using UnityEngine;

public class HellBatAttack : State
{
  public HellBatAI ai;

  private float randomeSwoopTime;
  private float timeSinceSwooped;
  private float timeSinceAttack;

  private Vector3 lastTargetLocation;

  public HellBatAttack()
  {
    label = StateLabel.Attack;
  }

  public override void Initialize()
  {
    ai = (HellBatAI)parent.monoBehavior;
  }

  public override void EnterState()
  {
    randomeSwoopTime = Random.Range(0.5f, 3f);
    timeSinceAttack = 0.0f;
    ai.spellLauncher.firing = false;

    // Needs a non-null currentTarget, which Idle and Patrol check before they transition here.
    lastTargetLocation = ai.currentTarget.target.targetTransform.position;

    ai.voxelMovement.orientToPath = false;
    ai.aiAudio.PlayAggroSound();

    ai.headLookAt.lookAt = true;
  }

  public override void ExitState()
  {
    ai.voxelMovement.orientToPath = true;
    ai.bodyAim.rotation = Quaternion.identity;

    ai.headLookAt.lookAt = false;
  }

  public override void Update()
  {    
    if (ai.currentTarget == null) {
      ai.spellLauncher.firing = false;

      timeSinceAttack += Time.deltaTime;

      if (timeSinceAttack > 1f)
      {
        // The last seen spot is 1 unit below the target's position.
        ai.voxelMovement.target = lastTargetLocation;
        parent.TransitionTo(StateLabel.Patrol);
      }

      return;
    }

    // update the voxel orientation along the line of sight if were aiming properly
    Vector3 lookDir = ai.spellLauncher.targetPos - ai.spellLauncher.origin.transform.position;
    // Normalized before y is zeroed, so the length can be below 1, but Vector3.Angle ignores
    // length.
    lookDir.Normalize();
    lookDir.y = 0;
    ai.voxelMovement.targetFacing = lookDir;

    // If our aim is close to the target, and close to our position, stop firing and swivel back
    float diff = Vector3.Angle(ai.spellLauncher.origin.transform.forward, lookDir);

    lastTargetLocation = ai.currentTarget.target.targetTransform.position;
    lastTargetLocation.y -= 1.0f;

    ai.spellLauncher.targetObj = ai.currentTarget.target.targetTransform;
    ai.spellLauncher.targetPos = lastTargetLocation;

    // Fires only while the target is within 75 degrees of where the launcher points.
    ai.spellLauncher.firing = diff < 75f;

    // Reset on every frame with a target, so the one-second loss timer counts from the last
    // sighting.
    timeSinceAttack = 0.0f;

    // Swoop 
    if (timeSinceSwooped > randomeSwoopTime)
    {      
      randomeSwoopTime = Random.Range(2f, 5f);
      timeSinceSwooped = 0.0f;      
      // Picks a point 20 to 30 units out within a sphere and replaces its height with 2 to 10, so
      // the bat swoops to a spot beside and above the target.
      Vector3 randomOffset = Random.insideUnitSphere * Random.Range(20f, 30f);
      randomOffset.y = Random.Range(2f, 10f);
      ai.voxelMovement.target = lastTargetLocation + randomOffset;
    }
    timeSinceSwooped += Time.deltaTime;

    ai.headLookAt.target = ai.currentTarget.target.transform;
    MusicManager.instance.PlayerIsInDanger();
  }
}
