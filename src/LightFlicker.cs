/*
 * Makes a light flicker by picking a random target intensity at random intervals and easing toward
 * it.
 */
using System;
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	public Light flickerLight;

	public float maxOffset = 3f;
	public float minOffset = 0;
	public float minWait = 0.1f;
	public float maxWait = 0.5f;
	public float speed = 5f;

	float wait;
	float initIntensity;
	float target;

	public void Start() {
		initIntensity = flickerLight.intensity;
		target = initIntensity;
	}

	public void Update() {
		wait -= Time.deltaTime;
		if (wait <= 0) {
			wait = UnityEngine.Random.Range(minWait, maxWait);
			// The range runs minOffset below and maxOffset above the starting intensity, so with
			// the defaults it never dims below it.
			target = UnityEngine.Random.Range(initIntensity - minOffset, initIntensity + maxOffset);
		}
		// Lerping by deltaTime times speed eases the light toward the target rather than jumping
		// to it.
		flickerLight.intensity = Mathf.Lerp(flickerLight.intensity, target, Time.deltaTime * speed);

	}

}
