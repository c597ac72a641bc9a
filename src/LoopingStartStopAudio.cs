/*
 * Plays a one-shot clip when a sound starts or stops, with a fading, pitch-adjustable loop in
 * between. Awake builds the audio components, and On, Off and SetPitch drive them.
 */
using UnityEngine;

public class LoopingStartStopAudio : MonoBehaviour {

	[Header("Start/Stop Audio")]
	public AudioClip start;
	public AudioClip stop;

	[Header("Loop Audio")]
	public AudioClip loopClip;

	AudioLoopFader loop;

	AudioSource source;

	[Header("Pitch Settings")]
	public float pitchScale = 1f;
	public float pitchOffset = 0.3f;

	public float startVolume = 1f;
	public float stopVolume = 1f;
	public float loopVolume = 0.8f;

	public float warmUpTime = 0.2f;
	public float coolDownTime = 0.2f;

	void Awake() {
		// The fader and both sources are created at runtime, so warm-up, cool-down and loop volume
		// are copied only here; changing those fields after Awake has no effect.
		loop = gameObject.AddComponent<AudioLoopFader>();
		loop.warmUpTime = warmUpTime;
		loop.coolDownTime = coolDownTime;
		loop.loopingSource = gameObject.AddComponent<AudioSource>();
		loop.loopingSource.clip = loopClip;
		loop.loopingSource.volume = loopVolume;
		loop.loopingSource.loop = true;
		
		source = gameObject.AddComponent<AudioSource>();
		// A spatial blend of 0 makes the start and stop clips play as 2D sound, unaffected by
		// position.
		source.spatialBlend = 0;
		source.loop = false;
	}

	public void On() {
		source.PlayOneShot(start, startVolume);
		loop.play = true;
	}

	public void Off() {
		source.PlayOneShot(stop, stopVolume);
		loop.play = false;
	}

	public void SetPitch(float percent) {
		// With the defaults, a percent of 0.5 gives pitch 0.8, and a percent of 0 still leaves
		// pitch at 0.3.
		loop.loopingSource.pitch = percent * pitchScale + pitchOffset;
	}
}
