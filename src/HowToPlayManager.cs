/*
 * Steps through the tutorial panels each time the object is enabled. Each confirm, use or click
 * press shows the next panel with a sound, and cancel ends early. Afterwards every panel is hidden
 * and tab 0 is shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HowToPlayManager : MonoBehaviour {

	public ArgonTabbedPanels tabbledPanels;
	public GameObject panel;
	public GameObject[] panels;
	InputControl input;

	public AudioClip nextClip;
	public AudioClip startTutorial;
	AudioSource source;

	// Use this for initialization
	void Awake () 
	{
		input = InputControl.instance;
		panel.SetActive (false);
		source = SoundUtils.AddAudioSource (gameObject, false);
		for (int i = 0; i < panels.Length; i++)
			panels [i].SetActive (false);
	}

	public void OnEnable()
	{
		StartCoroutine (PlayTutorial (panels));
	}

	IEnumerator PlayTutorial(GameObject[] panels)
	{
		source.PlayOneShot (startTutorial, 1f);
		panel.SetActive (true);
		panels [0].SetActive (true);
		// Input is first polled on the frame after the tutorial starts, not on the one where it is
		// enabled.
		yield return null;
		int id = 0;

		while (true)
		{
			if (input.confirmPress || input.usePress || input.mouseLeftButtonPress)
			{
				// With 3 panels, presses move 0→1→2, and the third press makes id 3, which exits
				// the loop.
				id++;
				if (id < panels.Length)
				{
					panels [id - 1].SetActive (false);
					panels [id].SetActive (true);
					source.PlayOneShot (nextClip, 1f);
				}
				else
				{
					break;
				}
			}
			if (input.cancelPress)
				break;
			yield return null;
		}

		// This cleanup runs on both exits, finishing the panels and cancelling.
		for (int i = 0; i < panels.Length; i++)
			panels [i].SetActive (false);
		panel.SetActive (false);
		tabbledPanels.ShowPanel (0);

	}
}
