/*
 * Plays short sounds through a fixed pool of audio sources on one GameObject, so a new sound can
 * start while earlier ones still ring. Every PlayOneShot overload advances the shared counter idx
 * and uses the source at idx modulo the pool size. It also sets that source's pitch, since a
 * reused source keeps the pitch from its last use. The clip-array overloads first pick one clip at
 * random.
 */
using UnityEngine;

public class AudioSourceBank {
	
	public AudioSource[] sources;

	/// <summary>
	/// Round-robin counter shared by all PlayOneShot overloads. It is incremented before use, so
	/// with three sources the first play uses sources[1].
	/// </summary>
	int idx;
	
	public AudioSourceBank(GameObject obj, bool spatial, int numSources) {

		// A numSources of zero leaves the array empty, and the modulo in any PlayOneShot then
		// throws DivideByZeroException.
		sources = new AudioSource[numSources];

		for(int i = 0; i < numSources; i++)
			sources[i] = SoundUtils.AddAudioSource(obj, spatial);
		
	}
	
	public void SetFalloffDistance(float distance) {
		
		for(int i = 0; i < sources.Length; i++)
			sources[i].maxDistance = distance;
		
	}

	public void PlayOneShot(AudioClip clip, float volume) {

		idx++;
		AudioSource s = sources[idx % sources.Length];
		// Reset to 1 because the random-pitch overloads may have changed this source's pitch
		// earlier.
		s.pitch = 1f;
		s.PlayOneShot(clip, volume);

	}
	
	public void PlayOneShot(AudioClip[] clips, float volume, float minPitch, float maxPitch) {

		// Random.Range with int arguments excludes the upper bound, so every index from 0 to
		// clips.Length-1 can be picked.
		AudioClip clip = clips[Random.Range(0, clips.Length)];
		idx++;
		AudioSource s = sources[idx % sources.Length];
		s.pitch = Random.Range(minPitch, maxPitch);
		s.PlayOneShot(clip, volume);

	}
	
	public void PlayOneShot(AudioClip[] clips, float volume, float pitch) {

		AudioClip clip = clips[Random.Range(0, clips.Length)];
		idx++;
		AudioSource s = sources[idx % sources.Length];
		s.pitch = pitch;
		s.PlayOneShot(clip, volume);
		
	}

	public void PlayOneShot(AudioClip clip, float volume, float minPitch, float maxPitch) {
		
		idx++;
		AudioSource s = sources[idx % sources.Length];
		s.pitch = Random.Range(minPitch, maxPitch);
		s.PlayOneShot(clip, volume);
		
	}
	
	public void PlayOneShot(AudioClip clip, float volume, float pitch) {
		
		idx++;
		AudioSource s = sources[idx % sources.Length];
		s.pitch = pitch;
		s.PlayOneShot(clip, volume);
	}
	
	public void PlayOneShot(AudioClip[] clips, float volume) {
		
		AudioClip clip = clips[Random.Range(0, clips.Length)];
		
		PlayOneShot(clip, volume);

	}
	
}
