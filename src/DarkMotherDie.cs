/*
 * Death state for the boss: it plays the die animation, and two seconds in it calls OnDie once,
 * guarded by died. After twenty seconds it broadcasts OnDelete to the boss's parent object and
 * destroys it.
 */
using UnityEngine;

public class DarkMotherDie : State
{
    public DarkMotherAI ai;
    private float time;
    private bool died = false;

    public DarkMotherDie()
    {
        label = StateLabel.Die;
    }

    public override void Initialize()
    {
        ai = (DarkMotherAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        time = 0.0f;
        died = false;
        ai.animator.SetTrigger("trigger_die");
    }

    public override void Update()
    {
        time += Time.deltaTime;

        if (time > 2f && !died)
        {                       
            died = true;           
            ai.SendMessage("OnDie");
        }

        if (time > 20f)
        {
          ai.transform.parent.gameObject.BroadcastMessage("OnDelete");
          // Destroying the parent removes the whole hierarchy that holds the boss, not just the AI
          // object.
          Object.Destroy(ai.transform.parent.gameObject);
        }
    }
}
