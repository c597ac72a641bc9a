using UnityEngine;

/// <summary>
/// Applies the stored music_volume preference, a 0 to 100 integer, as a 0 to 1 volume every frame.
/// </summary>
public class MusicVolumeAdjuster : MonoBehaviour
{
	public AudioSource musicSource;
	
	// Update is called once per frame
	void Update ()
	{
		musicSource.volume = PlayerPrefs.GetInt("music_volume") * 0.01f;
	}
}
