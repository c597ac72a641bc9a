/*
 * Die state: on entry it sends OnDie to every component under the parent object, then destroys
 * that parent after 20 seconds.
 */
using UnityEngine;

public class VileShamanDie : State
{
	public VileShamanAI ai;

	float time;

	public VileShamanDie()
	{
		label = StateLabel.Die;
	}

	public override void Initialize()
	{
		ai = (VileShamanAI)parent.monoBehavior;
	}
	
	public override void EnterState()
	{
		ai.transform.parent.BroadcastMessage("OnDie");
		time = 0;
	}
	
	public override void Update()
	{
		time += Time.deltaTime;

		if(time > 20)
		{
			Object.Destroy(ai.transform.parent.gameObject);
		}
	}
}
