/*
 * Death state for a bloat. On entry it triggers the die animation, broadcasts OnDie through the
 * parent hierarchy and starts the AI's death sequence. It destroys the parent object once more
 * than 13 seconds have passed.
 */
using UnityEngine;

/// <summary>
/// Bloat death behaviour.
/// </summary>
public class BloatDie : State
{
    public BloatAI ai;
    float time;
    bool screamed;

    public BloatDie() { label = StateLabel.Die;  }

    public override void Initialize()
    {
        ai = (BloatAI)parent.monoBehavior;
    }

    public override void EnterState()
    {
        ai.animator.SetTrigger("die");

        ai.transform.parent.BroadcastMessage("OnDie");
        ai.StartCoroutine(ai.DeathSequence());

        time = 0;
        screamed = false;
    }

    public override void Update()
    {
        time += Time.deltaTime;

        if (time > 1 && !screamed)
        {
            screamed = true;
        }
            

        if (time > 13f)
        {
            MonoBehaviour.Destroy(ai.transform.parent.gameObject);
        }
    }
}
