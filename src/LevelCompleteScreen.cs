/*
 * Plays the level-complete sequence from Start. Music fades out while a loop plays, the player is
 * hidden and the camera switched, and play time and stats are saved. The title, stats, upgrades
 * and instructions then appear on a timeline. Only once the instructions show does Update accept a
 * press, which fades to level select or, on the last biome, to the end cutscene.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelCompleteScreen : MonoBehaviour {

	public GameObject[] stats;
	public GameObject title;
	public GameObject upgrades;
	public GameObject instructions;

	public ToggleTargetCam camToggle;

	public AudioClip levelDoneClip;
	float levelDoneVolume = 1f;
	public AudioClip statPopupClip;
	float statPopupVolume = 0.25f;
	AudioSourceBank sources;

	public AudioClip levelDoneLoop;
	AudioLoopFader loopFader;

	InputControl input;
	bool useable;

	// Use this for initialization
	void Awake () {
		input = InputControl.instance;
		sources = new AudioSourceBank (gameObject, false, 4);
		loopFader = SoundUtils.AddLoopFader (gameObject, levelDoneLoop, false, 4f, 3f);
	}

	void Start()
	{
		StartCoroutine (LevelDoneSequence ());
	}

	// Update is called once per frame
	void Update () {
		if (useable)
		{
			if (input.usePress || input.confirmPress || input.mouseLeftButtonPress)
			{
				// The flag is cleared first so a single fade is started.
				useable = false;
				// Fade out, end level.
				if (SaveLoad.instance.GetInt("current_level_biome") != Biome.Labels.Length-1)
					ArgonMain.instance.StartCoroutine ("FadeToLevelSelect");
				else
					ArgonMain.instance.StartCoroutine ("FadeToEndCutscene");
			}
		}		
	}

	/// <summary>
	/// Music volume ramps from 1 to 0 over 5 s while the loop plays, holds for 15 s, then the loop
	/// stops and music ramps back to 1 over 5 s, all on scaled time.
	/// </summary>
	IEnumerator FadeOutInMusic()
	{
		// Music
		loopFader.play = true;
		float fadeOut = 5f;
		while (fadeOut > 0f)
		{
			MusicManager.instance.masterMusicVolume = fadeOut / 5f; 
			fadeOut -= Time.deltaTime;
			yield return null;
		}		
		yield return new WaitForSeconds (15f);
		loopFader.play = false;
		float fadeIn = 0f;
		while (fadeIn < 5f)
		{
			MusicManager.instance.masterMusicVolume = fadeIn / 5f; 
			fadeIn += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator LevelDoneSequence()
	{
		StartCoroutine (FadeOutInMusic ());
		TerrainManager.instance.lod0Distance = 900f;
		sources.PlayOneShot (levelDoneClip, levelDoneVolume);
		// The player is hidden by deactivating the parent object of its transform.
		LocalPlayerRegistry.instance.player.transform.parent.gameObject.SetActive (false);
		camToggle.target = ToggleTargetCam.TargetCameraEnum.LEVELDONE;

		int secondsInLevel = (int)ArgonMain.instance.timeInLevel;
		SaveLoad.instance.SetInt ("seconds_played", secondsInLevel);
		SaveLoad.instance.AddToInt ("seconds_played_total", secondsInLevel);
		SaveLoad.instance.SetInt ("level_passed", 1);	

		// Set stats
		for (int i = 0; i < stats.Length; i++)
		{
			stats [i].GetComponent<LevelStat> ().UpdateStats ();
		}
		// The stats are updated before SaveCurrentGame is called.
		SaveLoad.instance.SaveCurrentGame();
		title.SetActive (false);
		upgrades.SetActive (false);
		instructions.SetActive (false);
		// Timeline: the title shows at 2 s, and stats follow from 3.25 s at 0.25 s steps. With 4
		// stats the last shows at 4 s, upgrades at 4.5 s, and the prompt becomes usable at 6 s.
		yield return new WaitForSeconds (2f);

		title.SetActive (true);
		yield return new WaitForSeconds (1f);

		for (int i = 0; i < stats.Length; i++)
		{
			yield return new WaitForSeconds (0.25f);
			sources.PlayOneShot (statPopupClip, statPopupVolume);
			stats[i].SetActive(true);
		}
		yield return new WaitForSeconds (0.5f);
		upgrades.SetActive (true);
		yield return new WaitForSeconds (1.5f);
		useable = true;
		instructions.SetActive (true);
	}
}
