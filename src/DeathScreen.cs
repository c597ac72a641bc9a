/*
 * Runs the death sequence. OnDie deletes the current save, jolts the camera, silences music, plays
 * a chime and starts two coroutines. FadeTextIn fades in the title and a random message on
 * unscaled time, and shows the menu prompt after buttonTime; from then on Update quits to the menu
 * on any confirm, use, cancel or left-click press. BringUpStats waits 4 seconds, writes play time
 * to the save data, refreshes each LevelStat, then reveals the stats one at a time with a popup
 * sound. Awake fills the message list and the audio bank, and OnDie needs both.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class DeathScreen : MonoBehaviour {

	public SmoothMouseLook look;
	public TextMeshProUGUI youDied;
	public TextMeshProUGUI deathText;
	public GameObject goToMenu;
	public bool canGoToMenu;

	public CanvasGroup deathCanvas;

	public GameObject[] stats;

	[Header("Death Audio Chime")]	
	AudioSourceBank sources;
	public AudioClip deathClip;
	public float deathVolume = 1f;
	public AudioClip statPopupClip;
	float statPopupVolume = 1f;

	List<string> deathMessages;

	// Use this for initialization
	public void Awake () {

		input = InputControl.instance;			
		sources = new AudioSourceBank (gameObject, false, 5);
		canGoToMenu = false;
		goToMenu.SetActive(false);
		deathMessages = new List<string>();
		deathMessages.Add("a sinister darkness fractures your mind.\nthe prime torment invites you into the aether...\n...to witness his dominion");	
		deathMessages.Add("a black void invades your conscience.\n your vitality slips into the aether...\nwhere a dark presence watches...");	
		deathMessages.Add("you taste blood.\nthe pain is ethereal...\nas agony fades into nothingness...");	
		deathMessages.Add("reality splinters into abstract chaos.\nthe void tempts you...\na sweet release from this nightmare...");	
		deathMessages.Add("your mind races into oblivion.\nvisions of your family...\ntempt you into the eternal abyss... ");	
		deathMessages.Add("your heart seizes.\nyour mind races...\nbut darkness envelopes the world...");	
		deathMessages.Add("your vision is shattered.\ndarkness encroaches on your mind...\nas your existence grows dim...");	
		deathMessages.Add("you hear singing.\nthe tones echo through eternity...\nwelcoming you into nothingness...");	
		deathMessages.Add("darkness floods your vision.\nthe material realm fades beyond time...\nas you transcend into the aether...");	
		deathMessages.Add("a blinding light consumes you.\nthe illusory divisions crumble...\nas your body returns from whence it came...");	
		deathMessages.Add("blinding pain sears your mind.\nthe agony rings through time...\nas nothingness replaces everything.");	
		deathMessages.Add("you lie there unable to move.\nyour family comes into focus...\nthey will never know your fate...");	
		deathMessages.Add("the vitality bleeds from your mind.\npain is replaced with fear...\nThe Prime Torment comes into focus...");	
	}
	
	// Update is called once per frame
	void Update () {
		// Input is ignored until FadeTextIn has passed buttonTime and set this flag, so a press
		// during the early fade does not leave the screen.
		if (!canGoToMenu)
			return;
		if (input.usePress || input.confirmPress || input.cancelPress || input.mouseLeftButtonPress)
			ArgonMain.instance.QuitToMenu();
	}

	public void OnDie()
	{
		// The current game's save is deleted as soon as death is handled, before any animation
		// starts.
		SaveLoad.instance.DeleteCurrentGame();
		StartCoroutine(FadeTextIn());
		StartCoroutine(BringUpStats());
		c = Color.white;
		c.a = 0f;
		youDied.color = c;
		deathText.color = c;
		// The camera is thrown by a random recoil, X in -180..180 and Y in 45..120, as part of the
		// death effect.
		look.recoilX += Random.Range(-180,180f);
		look.recoilY += Random.Range(45f,120f);
		look.smoothSpeed = 0.05f;
		// Music is zeroed here, and nothing in this class turns it back up.
		MusicManager.instance.masterMusicVolume = 0f;
		sources.PlayOneShot(deathClip, deathVolume);
	}

	/// <summary>
	/// Times in seconds. The title starts fading youDiedDelay after death and takes youDiedTime.
	/// The message starts after msgDelay and takes msgTime. The menu prompt appears after
	/// buttonTime.
	/// </summary>
	float youDiedTime = 6f;
	float youDiedDelay = 0.1f;
	float msgTime = 8f;
	float msgDelay = 1.5f;
	float buttonTime = 3f;
	InputControl input;
	Color c;
	IEnumerator FadeTextIn()
	{
		// The int overload of Random.Range excludes the upper bound, so with 13 messages the index
		// is 0..12.
		int deathMsg = Random.Range(0,deathMessages.Count);
		deathText.text = deathMessages[deathMsg];

		bool flailed = false;
		float timer = 0f;
		Color c = Color.black;
		c.a = 0f;
		youDied.color = c;
		deathText.color = c;
		while (true)
		{
			// An unscaled timer keeps the sequence running whatever Time.timeScale is set to.
			timer += Time.unscaledDeltaTime;
			// The canvas fades in over the first second. At timer 0.5 the alpha is 0.5, and Lerp
			// clamps it to 1 after that.
			deathCanvas.alpha = Mathf.Min(Mathf.Lerp(0f, 1f, timer/1f),1f);
			// A second, smaller recoil is applied once, 0.1 s in.
			if (timer > 0.1f && !flailed)
			{
				flailed = true;
				look.recoilX += Random.Range(-30,30f);
			}
			if (timer > youDiedDelay)
			{
				// Example at timer 3.1: (3.1-0.1)/6 = 0.5, and SmoothStep gives alpha 0.5. Full
				// opacity comes at 6.1 s, while the scale grows from 0 to 1 during the first
				// second after the delay.
				c.a = Mathf.SmoothStep(0f, 1f, (timer - youDiedDelay) / youDiedTime);
				youDied.color = c;
				float s = Mathf.SmoothStep(0f, 1f, (timer - youDiedDelay) / 1f);
				youDied.rectTransform.localScale = new Vector3(s, s, 1f);
			}

			if (timer > msgDelay)
			{
				// The message alpha reaches 1 at 1.5+8 = 9.5 s. Its scale eases from 0.5 to 0.8
				// over 25 s, ending at 26.5 s.
				c.a = Mathf.SmoothStep(0f, 1f, (timer-msgDelay) / msgTime);
				deathText.color = c;
				float s = Mathf.SmoothStep(0.5f, 0.8f, (timer - msgDelay) / 25f);
				deathText.rectTransform.localScale = new Vector3(s, s, 1f);
			}

			// The activeSelf check makes this fire once. At 3 s the prompt shows and Update starts
			// accepting input.
			if (!goToMenu.activeSelf && timer > buttonTime)
			{
				canGoToMenu = true;
				goToMenu.SetActive(true);
			}

			if (timer >= 12f)
				ArgonHUD.instance.deadForAWhile = true;

			// After 30 s the coroutine ends and the text keeps its last colour and scale.
			if (timer >= 30f)
				yield break;
			yield return null;
		}
	}

	IEnumerator BringUpStats()
	{	
		// WaitForSeconds runs on scaled time, unlike FadeTextIn's unscaled timer.
		yield return new WaitForSeconds(4f);
		int secondsInLevel = (int)ArgonMain.instance.timeInLevel;
		SaveLoad.instance.SetInt ("seconds_played", secondsInLevel);
		SaveLoad.instance.AddToInt ("seconds_played_total", secondsInLevel);
		// These are the same save writes the level-complete screen makes, including level_passed
		// set to 1.
		SaveLoad.instance.SetInt ("level_passed", 1);	

		// Set stats
		for (int i = 0; i < stats.Length; i++)
		{
			// Every stat is computed before any is shown. The reveal loop then spaces them 0.25 s
			// apart, so 4 stats finish 5 s after death.
			stats [i].GetComponent<LevelStat> ().UpdateStats ();
		}
		for (int i = 0; i < stats.Length; i++)
		{
			yield return new WaitForSeconds (0.25f);
			sources.PlayOneShot (statPopupClip, statPopupVolume);
			stats[i].SetActive(true);
		}

	}
}
