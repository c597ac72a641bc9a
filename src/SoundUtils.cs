/*
 * Adds AudioSource components set up for this game: no autoplay, full 3D or 2D blend, and linear
 * falloff to 80 units. AddLoopFader pairs a looping source with a fader.
 */
using UnityEngine;

public class SoundUtils
{
	public static AudioSource AddAudioSource( GameObject obj, bool spatial )
	{
		AudioSource comp = obj.AddComponent<AudioSource>();
		comp.loop = false;
		comp.playOnAwake = false;
		comp.spatialBlend = spatial ? 1f : 0f;
		comp.rolloffMode = AudioRolloffMode.Linear;
		comp.maxDistance = 80f;
		return comp;
	}

	public static AudioLoopFader AddLoopFader( GameObject obj, AudioClip clip, bool spatial, float warmUp, float cooldown )
	{
		AudioSource src = AddAudioSource (obj, spatial);
		// Overrides the non-looping default set by AddAudioSource.
		src.loop = true;
		src.clip = clip;
		AudioLoopFader az = obj.AddComponent<AudioLoopFader> ();
		az.warmUpTime = warmUp;
		az.coolDownTime = cooldown;
		az.loopingSource = src;
		return az;
	}
}
