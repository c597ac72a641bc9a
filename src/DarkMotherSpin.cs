/*
 * Spin state for the boss: it turns the cog between its start angle and targetSpin about local Y
 * over 1.5 seconds with SmoothStep, then returns to Idle.
 */
using UnityEngine;

public class DarkMotherSpin : State
{
    public DarkMotherAI ai;
    private float timeInState;
    private float timeToSpin;
    private float startSpin;

    public DarkMotherSpin()
    {
        label = StateLabel.Spin;

        timeToSpin = 1.5f;
    }

    public override void Initialize()
    {
        ai = (DarkMotherAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        timeInState = 0.0f;
        startSpin = ai.currentSpin;
        // Setting currentSpin at once stops Idle's spin check from firing again and lets Slide
        // read the new facing straight away.
        ai.currentSpin = ai.targetSpin;

        ai.animator.ResetTrigger("trigger_walk");
        ai.animator.SetTrigger("trigger_walk");

        ai.aiAudio.PlayAggroSound();
    }

    public override void ExitState()
    {

    }

    public override void Update()
    {
      timeInState += Time.deltaTime;    

      // SmoothStep clamps its fraction to 0..1, so the last frame lands on targetSpin.
      float t = Mathf.SmoothStep(startSpin, ai.targetSpin, timeInState / timeToSpin);
      ai.cog.localEulerAngles = new Vector3(0.0f, t, 0.0f);
    
      if (timeInState >= timeToSpin) {
        parent.TransitionTo(StateLabel.Idle);        
      }
      else {
        // The walk speed grows with the angle: 90 degrees gives 2 and 180 gives 4.
        ai.animator.SetFloat("walk_speed", Mathf.Abs(t)/180f*4f);
        MusicManager.instance.PlayerIsInDanger();
      }
    }
}
