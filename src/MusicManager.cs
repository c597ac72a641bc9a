/*
 * Layers a looping combat track over a looping peace track for the current biome, and fades the
 * combat layer in or out based on a danger level. Callers raise that level through
 * PlayerIsInDanger, and Update lets it decay. Update turns sustained danger into a fade coroutine,
 * and the transitioning flag stops a second fade from starting until the first has run its full
 * length. A third looping source plays an altitude ambience whose volume follows the camera
 * height. Every frame, each music volume is written as its base volume times masterMusicVolume.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
	public AudioMixerGroup mixerGroup;
	AudioSource combatSource;
	AudioSource peaceSource;

	float normalizedCombatVolume;
	float baseCombatVolume;
	float basePeaceVolume;

	public float masterMusicVolume = 1f;

	[Header("Source Music Tracks")]

	float maxCombatVolume = 0.4f;
	float maxPeaceVolume = 0.4f;

	[Header("High Altitude")]
	public Transform mainCamera;
	public AudioClip altitudeClip;
	AudioSource altitudeSource;
	public float altitudeVol = 1f;

	[Range(0, 1)]
	[Header("Amount of Danger")]
	public float dangerLevel;
	public float timeSinceDangerApplied;
	public float timeInDanger;

	public float timeToReturnToPeace = 3f;

	float peaceReturnSpeed;
	float fadeTime = 6f;

	bool playingDangerTrack;
	bool transitioning;
	float crossfadeSpeed;

	/// <summary>
	/// Assigned in Awake; if several exist, the last one to wake is the one callers reach.
	/// </summary>
	public static MusicManager instance;

	void Awake()
	{
		instance = this;
		combatSource = SoundUtils.AddAudioSource(gameObject, false);
		combatSource.loop = true;

		peaceSource = SoundUtils.AddAudioSource(gameObject, false);
		peaceSource.loop = true;

		combatSource.outputAudioMixerGroup = mixerGroup;
		peaceSource.outputAudioMixerGroup = mixerGroup;

		altitudeSource = SoundUtils.AddAudioSource(gameObject, false);
		altitudeSource.loop = true;
		altitudeSource.clip = altitudeClip;
	}

	void Start()
	{
		// Peace starts at its maximum and combat starts silent; later, only the combat base volume
		// changes, through FadeCombatTrack.
		basePeaceVolume = maxPeaceVolume;
		baseCombatVolume = 0;

		peaceSource.volume = basePeaceVolume * masterMusicVolume;
		combatSource.volume = baseCombatVolume * masterMusicVolume;

		switch (TerrainManager.instance.biome)
		{
			// Deeproot Grove reuses the Florid Vale tracks; a biome not listed here leaves both
			// clips unset.
			case BiomeEnum.DEEPROOT_GROVE:
				LoadMusicTracks("01_florid_vale_peace", "01_florid_vale_combat");
				break;
			case BiomeEnum.FLORID_VALE:
				LoadMusicTracks("01_florid_vale_peace", "01_florid_vale_combat");
				break;
			case BiomeEnum.FLORID_PEAKS:
				LoadMusicTracks("02_florid_peaks_peace", "02_florid_peaks_combat");
				break;
			case BiomeEnum.GOLDEN_FOREST:
				LoadMusicTracks("03_golden_forest_peace", "03_golden_forest_combat");
				break;
			case BiomeEnum.GOLDEN_WASTE:
				LoadMusicTracks("04_golden_waste_peace", "04_golden_waste_combat");
				break;
			case BiomeEnum.MOTTLED_SWAMP:
				LoadMusicTracks("05_mottled_swamp_peace", "05_mottled_swamp_combat");
				break;
			case BiomeEnum.MOTTLED_SLAG:
				LoadMusicTracks("06_mottled_slag_peace", "06_mottled_slag_combat");
				break;
			case BiomeEnum.SINKING_WOOD:
				LoadMusicTracks("07_sinking_wood_peace", "07_sinking_wood_combat");
				break;
			case BiomeEnum.SINKING_CLIFFS:
				LoadMusicTracks("08_sinking_cliffs_peace", "08_sinking_cliffs_combat");
				break;
			case BiomeEnum.GASPING_BURROWS:
				LoadMusicTracks("09_gasping_burrows_peace", "09_gasping_burrows_combat");
				break;
		}

		peaceSource.Play();
		combatSource.Play();
		altitudeSource.Play();

		// With the default 3 s, a danger level of 1 decays to 0 in 3 s; the 6 s fadeTime gives a
		// crossfade rate of 1/6 per second.
		peaceReturnSpeed = 1f / timeToReturnToPeace;
		crossfadeSpeed = 1f / fadeTime;

		// Starts at the top of its range, so the first fade in reaches full combat volume on its
		// first frame: 1 clamped, times 0.4, gives 0.4.
		normalizedCombatVolume = 1;

		// In the editor with the debug flag set, the object is deactivated after playback starts,
		// so Update no longer runs.
		if (Application.isEditor && ArgonDebugMode.instance.developing)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Loads both clips by name from Resources under sounds/music.
	/// </summary>
	void LoadMusicTracks(string peace, string combat)
	{
		peaceSource.clip = (AudioClip) Resources.Load("sounds/music/" + peace, typeof(AudioClip));
		combatSource.clip = (AudioClip) Resources.Load("sounds/music/" + combat, typeof(AudioClip));
	}

	void Update()
	{
		// Height is floored at 1, and volume is height / 180 scaled by altitudeVol, so y = 90 with
		// altitudeVol 1 gives 0.5.
		float altitude = Mathf.Max(1f, mainCamera.position.y);
		altitudeSource.volume = (altitude / 180f) * altitudeVol;

		timeSinceDangerApplied += Time.deltaTime;
		
		// Danger holds for 1.5 s after the last PlayerIsInDanger call, then falls by
		// peaceReturnSpeed per second and is clamped at 0.
		if(timeSinceDangerApplied > 1.5f)
		{
			dangerLevel -= peaceReturnSpeed * Time.deltaTime;
		}
		dangerLevel = Mathf.Max(0f, dangerLevel);

		if (dangerLevel > 0.5f)
		{
			timeInDanger += Time.deltaTime;
		}
		else
		{
			timeInDanger = 0f;
		}

		// Combat fades in once danger has stayed above 0.5 for 2.5 s, and fades out once danger
		// drops below 0.05. Example with defaults: one call at time 0 keeps danger above 0.5 until
		// 3 s, so the fade in starts at 2.5 s. Danger reaches 0.05 at about 4.35 s, but the fade
		// out waits until the 6.2 s fade in has finished.
		if (timeInDanger > 2.5f && !playingDangerTrack && !transitioning)
		{
			playingDangerTrack = true;
			StartCoroutine(FadeCombatTrack());
		} else if(dangerLevel < 0.05f && playingDangerTrack && !transitioning)
		{
			playingDangerTrack = false;
			StartCoroutine(FadeCombatTrack());
		}

		// Reapplied every frame, so changes to masterMusicVolume and the fading base volume take
		// effect at once.
		combatSource.volume = baseCombatVolume * masterMusicVolume;
		peaceSource.volume = basePeaceVolume * masterMusicVolume;
	}

	IEnumerator FadeCombatTrack()
	{
		transitioning = true;

		// The direction is fixed when the fade starts: up if danger is above 0.5, otherwise down.
		float combat = dangerLevel > 0.5f ? 1f : -1f;
		float timeTransitioning = 0f;

		while(true)
		{
			timeTransitioning += Time.deltaTime;

			// Moves at crossfadeSpeed per second, clamped to 0..1; over fadeTime + 0.2 s that is
			// enough to cross the whole range, ending at silence or at maxCombatVolume.
			normalizedCombatVolume += combat * crossfadeSpeed * Time.deltaTime;
			normalizedCombatVolume = Mathf.Min(1, normalizedCombatVolume);
			normalizedCombatVolume = Mathf.Max(0, normalizedCombatVolume);

			baseCombatVolume = normalizedCombatVolume * maxCombatVolume;

			if(timeTransitioning > fadeTime + .2f)
			{
				transitioning = false;
				break;
			}

			yield return null;
		}
	}

	public void PlayerIsInDanger()
	{
		// Sets danger to its maximum and restarts the 1.5 s hold, so calling it every frame keeps
		// danger at 1.
		dangerLevel = 1;
		timeSinceDangerApplied = 0;
	}

}
