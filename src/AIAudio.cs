/*
 * Plays an enemy's one-shot sounds (footsteps, death, aggro, attack) through a small pool of 3D
 * audio sources built in Awake, and manages one optional ambient loop on its own source and fader.
 * Each one-shot picks a random clip from its array and takes the next pooled source with a fresh
 * random pitch, so Awake must run before any Play method.
 */
using UnityEngine;

public class AIAudio : MonoBehaviour 
{
	public GameObject audioLocation; // where to put the sounds

	AudioSource[] sources;
	/// <summary>
	/// Size of the source pool built in Awake; GetNextSource wraps its index with this count.
	/// </summary>
	int numSources = 4;
	int currentSource = 0;

	[Header("Audio Source Settings")]
	public float maxDistance = 55;

	public bool playFoostepSounds;
	[Header("Footstep Sounds")]
	public float footstepVolume = 1f;
	public int chanceOfPlaying = 6; // this is the denominator
	public AudioClip[] footsteps;

	[Header("Death Sounds")]
	public float deathVolume = 1f;
	public AudioClip[] deathClips;

	[Header("Aggro Sounds")]
	public float aggroVolume = 1f;
	public AudioClip[] aggroClips;

	[Header("Attack Sounds")]
	public float attackVolume = 1f;
	public AudioClip[] attackClips;

	[Header("Ambient Loop")]
	public float ambientLoopVolume = 1f;
	public float ambientMaxDistance = 45;
	public AudioClip ambientLoop;
	AudioLoopFader ambientFader;
	public float ambientCooldown = 0.3f, ambientWarmup = 0.3f;

	public void Awake()
	{
		if(audioLocation == null)
		{
			audioLocation = gameObject;
		}
		
		sources = new AudioSource[numSources];

		for(int i = 0; i < numSources; i++)
		{
			AudioSource source = audioLocation.AddComponent<AudioSource>();
			source.volume = 1f;
			source.loop = false;
			source.playOnAwake = false;
			source.rolloffMode = AudioRolloffMode.Linear;
			source.maxDistance = maxDistance;
			source.spatialBlend = 1f;

			sources[i] = source;
		}
	}

	public void PlayFootstep()
	{
		if(!playFoostepSounds)
			return;

		// With the default 6, Random.Range(0, 6) yields 0 to 5, so about one call in six plays a
		// step; a value of 1 makes every call play.
		if(Random.Range(0, chanceOfPlaying) == 0)
		{
			int i = Random.Range(0, footsteps.Length);
			AudioSource source = GetNextSource();
			source.PlayOneShot(footsteps[i], footstepVolume);
		}
	}

	public void PlayDeathSound()
	{
		AudioSource source = GetNextSource();
		// Each one-shot method expects a non-empty clip array for its sound.
		int r = Random.Range(0, deathClips.Length);
		source.PlayOneShot(deathClips[r], deathVolume);
	}

	public void PlayAggroSound()
	{
		AudioSource source = GetNextSource();
		int r = Random.Range(0, aggroClips.Length);
		source.PlayOneShot(aggroClips[r], aggroVolume);
	}

	public void PlayAttackSound()
	{
		AudioSource source = GetNextSource();
		int r = Random.Range(0, attackClips.Length);
		source.PlayOneShot(attackClips[r], attackVolume);
	}

	public void PlayAmbientLoop()
	{
		// The looping source and fader are created only on the first call that finds an
		// ambientLoop clip; later calls just set the play flag again, and with no clip nothing
		// happens.
		if(ambientFader == null && ambientLoop != null)
		{
			AudioSource source = audioLocation.AddComponent<AudioSource>();
			source.volume = ambientLoopVolume;
			source.loop = true;
			source.clip = ambientLoop;
			source.rolloffMode = AudioRolloffMode.Linear;
			source.maxDistance = ambientMaxDistance;
			source.spatialBlend = 1f;

			ambientFader = audioLocation.AddComponent<AudioLoopFader>();
			ambientFader.loopingSource = source;
			ambientFader.coolDownTime = ambientCooldown;
			ambientFader.warmUpTime = ambientWarmup;
		}
		if(ambientFader != null)
			ambientFader.play = true;
	}

	public void StopAmbientLoop()
	{
		// Does nothing when PlayAmbientLoop never created the fader.
		if(ambientFader != null)
			ambientFader.play = false;
	}

	AudioSource GetNextSource()
	{
		// Increments before indexing, so with four sources the order is 1, 2, 3, 0, 1 and so on;
		// each returned source gets a pitch between 0.85 and 1.15.
		currentSource += 1;
		AudioSource source = sources[currentSource%numSources];
		source.pitch = Random.Range(0.85f, 1.15f);
		return source;
	}
	
}
