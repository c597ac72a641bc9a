/*
 * Shows a sequence of tutorial panels the first time StartTutorial is called, tracked by a
 * PlayerPrefs flag. While the panels are open, the game is paused with timeScale 0, player
 * movement is held and the gameplay overlay is swapped for a blur. Confirm, use or a left click
 * steps to the next panel, and cancel or stepping past the last panel closes the tutorial. On
 * closing, the pause and overlay are restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour 
{
	public GameObject panel;
	public GameObject[] panels;
	public AudioClip nextClip;
	public AudioClip startTutorial;

	private InputControl input;
	private AudioSource source;
	private bool playTutorial;

	void Awake()
	{
		input = InputControl.instance;
		panel.SetActive(false);

		source = SoundUtils.AddAudioSource(gameObject,false);

		// An unset key reads as 0, which converts to false, so the tutorial plays on a first run.
		playTutorial = !System.Convert.ToBoolean(PlayerPrefs.GetInt("tutorial_played"));

		for (int i=0; i< panels.Length; ++i)
		{
			panels[i].SetActive(false);
		}
	}

	public void StartTutorial()
	{
		if(playTutorial)
		{
			StartCoroutine(FirstTutorial());
		}
	}

	IEnumerator FirstTutorial()
	{
		// This wait runs before timeScale is set to 0, so it takes the normal one second.
		yield return new WaitForSeconds(1);
		StartCoroutine(PlayTutorial(panels));
	}

	IEnumerator PlayTutorial(GameObject[] panels)
	{
		// The flag is saved as soon as the tutorial starts, so closing it early still prevents it
		// from showing again.
		PlayerPrefs.SetInt("tutorial_played",1);

		ArgonMain.instance.forceStationary = true;

		source.PlayOneShot(startTutorial,1);

		panel.SetActive(true);
		panels[0].SetActive(true);
		ArgonMain.instance.gameplayOverlay.SetActive(false);
		ArgonMain.instance.blur.enabled = true;
		// With timeScale at 0, the loop below still advances because yield return null resumes
		// every frame.
		Time.timeScale = 0;

		int currentPanel = 0;
		while(true)
		{
			if(input.confirmPress || input.usePress || input.mouseLeftButtonPress)
			{
				// With 3 panels, the first two presses show panels 1 and 2, and the third press
				// ends the loop.
				currentPanel++;

				if(currentPanel < panels.Length) // play the next in our array
				{
					panels[currentPanel-1].SetActive(false);
					panels[currentPanel].SetActive(true);

					source.PlayOneShot(nextClip,1);
				}
				else // break out if we've played all of them
				{
					break;
				}
			}

			// Cancel is checked after advancing, so one frame with both presses both steps forward
			// and exits.
			if(input.cancelPress) 
			{
				// break out entirely if you press cancel.
				break;
			}

			yield return null;
		}

		// ensure they are all off
		for (int i=0; i< panels.Length; ++i)
		{
			// Every panel is switched off, whichever one was showing when the loop ended.
			panels[i].SetActive(false);
		}

		panel.SetActive(false);
		ArgonMain.instance.gameplayOverlay.SetActive(true);
		ArgonMain.instance.blur.enabled = false;
		// Time scale is set back to 1 regardless of its value before the tutorial began.
		Time.timeScale = 1;
		ArgonMain.instance.forceStationary = false;
	}
}
