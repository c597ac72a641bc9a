/*
 * Slide state for the boss: it moves the root vertically toward targetHeight with frame-rate
 * independent smoothing that also follows a moving goal. It sets the walk animation speed from the
 * real movement each frame and returns to Idle once within 1.5 units. lastPos and lastTgt carry
 * the previous frame into SmoothApproach and are seeded in EnterState.
 */
using UnityEngine;

public class DarkMotherSlide : State
{
    public DarkMotherAI ai;
    private float lastPos;
    private float lastTgt;
    private float crawlSpeed = 1.0f;

    public DarkMotherSlide()
    {
        label = StateLabel.Slide;
    }

    public override void Initialize()
    {
        ai = (DarkMotherAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
      Vector3 orig = ai.root.position;
      lastPos = orig.y;
      lastTgt = ai.targetHeight;
      ai.animator.ResetTrigger("trigger_walk");
      ai.animator.SetTrigger("trigger_walk");
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {
      Vector3 p = ai.root.position;
      // Uses last frame's height and goal so the smoothing can tell how far the goal itself moved.
      p.y = SmoothApproach(lastPos, lastTgt, ai.targetHeight, crawlSpeed);
      ai.root.position = p;

      float delta = p.y - ai.targetHeight;
      if (Mathf.Abs(delta) < 1.5f) {
        parent.TransitionTo(StateLabel.Idle);
      }
      else {
        float realSpeed = p.y - lastPos;
        lastPos = p.y;
        lastTgt = ai.targetHeight;

        // adjust based on spin
        float dir = (ai.currentSpin > 1f) ? -1f : 1f;

        // realSpeed is a per-frame distance, so moving up 0.05 in one frame while not flipped
        // gives a walk_speed of -1.
        ai.animator.SetFloat("walk_speed", realSpeed*dir*-20.0f);

        MusicManager.instance.PlayerIsInDanger();
      }
    }

    // frame-rate independent lerp smoothing towards a moving target
    float SmoothApproach(float pastPosition, 
                         float pastTargetPosition, 
                         float targetPosition, 
                         float speed)
    {
      // With a still target v is 0, so the result is target + (past - target) * e^-t. For example,
      // 10 units away at speed 1 with deltaTime 0.1 gives about 9.05. When t is 0 the division by
      // t cannot run, so the past position is kept.
      float t = Time.deltaTime * speed;
      if (t == 0f) {
        return pastPosition;
      }
      float v = (targetPosition - pastTargetPosition) / t;

      float f = pastPosition - pastTargetPosition + v;
      return targetPosition - v + f * Mathf.Exp(-t);
    }

}
