/*
 * Counts a displayed integer toward a target one step at a time and redraws it in a TextMeshPro
 * label every frame. Update waits a per-direction interval and then starts ChangeNumeral. That
 * coroutine moves the shown value by one, plays a sound on every Nth step, and swells the font and
 * eases it back within the same interval. SetValue jumps straight to a value, while UpdateValue
 * only moves the target so the count animates there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class AnimatedNumerals : MonoBehaviour {
    [Header("Numeric Value")]
    public int targetValue;

    int currentAmount;

    [Header("Sound to Play When Changing")]
    public AudioClip clipUp;
    public AudioClip clipDown;

    public float volumeUp = 0.5f;
    public float volumeDown = 0.5f;

    public int playSoundEveryNUp = 1;
    public int playSoundEveryNDown = 1;

    AudioSource source;

    int stepsUp;
    int stepsDown;

    [Header("Text Animation")]
    public float speedUpPerSec = 2;
    public float speedDownPerSec = 10;
    public float sizeAnimationFactor = 1.4f;

    public bool hideWhenNotAnimating;

    float originalSize;
    float maxSize;

    TextMeshProUGUI text;

    float timePerChangeUp;
    float timePerChangeDown;

    float timeSinceNumberUpdated;

    void Start() {
        text = GetComponent<TextMeshProUGUI>();
        currentAmount = targetValue;

        originalSize = text.fontSize;
        maxSize = originalSize * sizeAnimationFactor;
        // Steps per second become seconds per step. The default 2 up gives 0.5 s, so counting from
        // 3 to 6 takes about 1.5 s. The default 10 down gives 0.1 s.
        timePerChangeUp = 1.0f / speedUpPerSec;
        timePerChangeDown = 1.0f / speedDownPerSec;

        source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = 0;

        source.loop = false;
    }

    void Update () {
        // This reads as (target below and down interval elapsed) or (target above and up interval
        // elapsed). While the values match, the timer keeps growing, so a new target takes its
        // first step on the next frame.
        if (targetValue < currentAmount && timeSinceNumberUpdated >= timePerChangeDown || targetValue > currentAmount && timeSinceNumberUpdated >= timePerChangeUp) {
            StartCoroutine(ChangeNumeral());
            timeSinceNumberUpdated = 0;
        }

        text.text = currentAmount.ToString();
        timeSinceNumberUpdated += Time.unscaledDeltaTime;
	}

    public void SetValue(int value) {
        targetValue = value;
        currentAmount = value;
    }

    public void UpdateValue(int value) {
        targetValue = value;
    }

    public IEnumerator ChangeNumeral() {
        float timeSinceStart = 0;
        float half_time;
        float full_time;

        // numerical up
        if (currentAmount < targetValue) {
            // The value changes before the first yield, so the label drawn later in the same
            // Update already shows it.
            currentAmount++;

            full_time = timePerChangeUp;
            half_time = timePerChangeUp * 0.5f;

            // With playSoundEveryNUp at 3, steps 0, 3, 6 and so on play the clip. stepsUp is never
            // reset between count-ups.
            if(clipUp != null && source != null && stepsUp % playSoundEveryNUp == 0) {
                source.PlayOneShot(clipUp, volumeUp);
            }

            stepsUp++;
            // numerical down
        } else {
            currentAmount--;

            full_time = timePerChangeDown;
            half_time = timePerChangeDown * 0.5f;

            if (clipDown != null && source != null && stepsDown % playSoundEveryNDown == 0) {
                source.PlayOneShot(clipDown, volumeDown);
            }

            stepsDown++;
        }

        // The first half of the step grows the font, and the second half shrinks it back. A 36 pt
        // font with factor 1.4 peaks at 50.4 pt at mid-step.
        while (true) {
            if (timeSinceStart < half_time) {
                // size up
                text.fontSize = Mathf.SmoothStep(originalSize, maxSize, timeSinceStart / half_time);
            } else {
                // shrink down
                text.fontSize = Mathf.SmoothStep(maxSize, originalSize, (timeSinceStart - half_time) / half_time);
            }

            timeSinceStart += Time.unscaledDeltaTime;

            if (timeSinceStart >= full_time) {
                break;
            }

            yield return null;
        }

        // The last frame can stop past or short of the peak curve, so the size is reset
        // explicitly.
        text.fontSize = originalSize;
    }
}
