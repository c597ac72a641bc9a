/*
 * Death state: on entry it broadcasts OnDie through the parent object's hierarchy, then destroys
 * that parent once more than ten seconds of frame time have passed.
 */
using UnityEngine;

public class SilkenMotherDie : State {
	public SilkenMotherAI ai;
	float time;

	public SilkenMotherDie() {
		label = StateLabel.Die;
	}

	public override void Initialize() {
		ai = (SilkenMotherAI)parent.monoBehavior;
	}

	public override void EnterState() {
		ai.transform.parent.BroadcastMessage("OnDie", SendMessageOptions.DontRequireReceiver);
		time = 0;
	}

	public override void Update() {
		time += Time.deltaTime;
		if(time > 10) {
			GameObject.Destroy(ai.transform.parent.gameObject);
		}
	}
}
