/*
 * Plays a random clip at a random pitch and volume, then waits a random delay before the next one.
 * It is not a MonoBehaviour, so its owner must call Update each frame.
 */
using UnityEngine;

public class RandomAudioPlayer
{
	AudioSource source;
	AudioClip[] clips;

	public float minPitch = 0.4f;
	public float maxPitch = 3.0f;
	public float minVol = 0.4f;
	public float maxVol = 1.1f;
	public float minDelay = 0.5f;
	public float maxDelay = 2.0f;

	/// <summary>
	/// This starts at zero, so the first Update plays a clip immediately.
	/// </summary>
	float timeTillRandClip;

	public RandomAudioPlayer( GameObject obj, bool spatial, AudioClip[] inClips )
	{
		source = SoundUtils.AddAudioSource (obj, spatial);
		clips = inClips;
	}

	public void Update()
	{
		timeTillRandClip -= Time.deltaTime;
		if (timeTillRandClip <= 0f)
		{
			source.pitch = Random.Range (minPitch, maxPitch);
			source.PlayOneShot (clips[Random.Range (0, clips.Length)], Random.Range (minVol, maxVol));
			timeTillRandClip = Random.Range (minDelay, maxDelay);
		}
	}
}
