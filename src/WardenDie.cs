/*
 * Die state: triggers the die animation, sends OnDie to everything under the parent object, and
 * destroys that parent after 10 seconds.
 */
using UnityEngine;

public class WardenDie : State
{
	public WardenAI ai;

	float time;

	public WardenDie()
	{
		label = StateLabel.Die;
	}

	public override void Initialize()
	{
		ai = (WardenAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		time = 0f;
		ai.animator.SetTrigger("die");
		ai.transform.parent.BroadcastMessage("OnDie");
	}
	
	public override void Update()
	{
		time += Time.deltaTime;

		if(time > 10f)
		{
			Object.Destroy(ai.transform.parent.gameObject);
		}
	}
}
