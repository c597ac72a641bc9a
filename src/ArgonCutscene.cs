/*
 * Plays a movie texture on this object's RawImage, with the movie's audio on an added AudioSource,
 * and fades the image in from black over one second. Each frame, a cancel press or reaching
 * movieDuration seconds of playing time loads levelToLoad. A confirm press pauses or resumes the
 * movie and its sound together.
 */
using UnityEngine;
using System.Collections;

public class ArgonCutscene : MonoBehaviour {
    public string levelToLoad = "level_select";
    public MovieTexture movie;
    public float movieDuration = 30f;
    AudioSource source;
    InputControl input;
    /// <summary>
    /// Seconds the movie has actually played. It only grows while the movie is playing, so paused
    /// time does not count toward movieDuration.
    /// </summary>
    float duration;
    UnityEngine.UI.RawImage image;

    void Start()
    {
        input = InputControl.instance;
        // The movie's sound plays through a separately added source, so it is paused and resumed
        // alongside the movie.
        source = gameObject.AddComponent<AudioSource>();
        source.clip = movie.audioClip;
        image = GetComponent<UnityEngine.UI.RawImage>();
        image.texture = movie;
        movie.Play();
        source.Play();

        StartCoroutine(BlendInMovie());
    }

    void Update()
    {
        if (input.cancelPress || duration >= movieDuration)
        {
            Application.LoadLevel(levelToLoad);
        }

        if(input.confirmPress && movie.isPlaying)
        {
            movie.Pause();
            source.Pause();
        }
        else if (input.confirmPress && !movie.isPlaying )
        {
            movie.Play();
            source.UnPause();
        }

        if(movie.isPlaying)
        {
            duration += Time.deltaTime;
        }
    }

    IEnumerator BlendInMovie()
    {
        float blendTime = 1.0f;
        float timeBlending = 0f;
        image.color = Color.black;
        while (true)
        {
            // The Lerp fraction runs from 0 to 1 over blendTime. For example, 0.5 s in gives
            // mid-grey, and at 1 s the image is full white with no tint.
            image.color = Color.Lerp(Color.black, Color.white, timeBlending/blendTime);
            timeBlending += Time.deltaTime;
            if (timeBlending >= blendTime)
            {
                break;
            }
            yield return null;
        }
        yield break;
    }
}
