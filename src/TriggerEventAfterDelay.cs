/*
 * Invokes a UnityEvent once, secondsToDelay seconds after each enable. OnEnable resets the timer
 * and the flag, so re-enabling arms it again.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerEventAfterDelay : MonoBehaviour {

	public UnityEvent triggerEvent;
	public float secondsToDelay = 2;
	float timeSinceStart;
	bool triggered;
	
	void OnEnable () {
		timeSinceStart = 0;
		triggered = false;
	}

	void Update () {
		if (triggered)
			return;
		timeSinceStart += Time.deltaTime;
		if (timeSinceStart > secondsToDelay) {
			triggerEvent.Invoke();
			triggered = true;
		}
		
	}
}
