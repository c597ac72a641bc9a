/*
 * Pulses a label's font size one point around its starting size, on real time so the time scale
 * doesn't slow it.
 */
using UnityEngine;
using TMPro;

public class ArgonAnimateTextPulse : MonoBehaviour {
    TextMeshProUGUI text;
    float origSize;
    float speed = 17;
    float mag = 1;

    void Awake() {
        text = GetComponent<TextMeshProUGUI>();
        origSize = text.fontSize;
    }

    void Update() {
        // pulsing text
        text.fontSize = Mathf.Sin(Time.realtimeSinceStartup * speed) * mag + origSize;
    }
}
