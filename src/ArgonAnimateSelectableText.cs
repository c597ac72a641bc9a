/*
 * Highlights a label while it is selected by pulsing its font size on a sine wave and tinting it.
 * After OnDeselect, it eases the size from its last pulsed value, and the color, back to the
 * originals over a quarter second.
 */
using UnityEngine;
using TMPro;

public class ArgonAnimateSelectableText : MonoBehaviour {
    public bool showHideTextOnSelect;

    TextMeshProUGUI text;

    bool highlighted;

    float origSize;
    float lastSize;
    float sizeRestoreRate = 0.25f;
    float deselectTime;
    float speed = 17;
    float mag = 1;

    // pulsing between whiteToColor
    public bool changeColorOnSelect = true;
    public Color origColor = Color.white;
    public Color color = new Color(1.0f, 0.682f, 0.0f);

    void Awake () {
        text = GetComponent<TextMeshProUGUI>();
        origSize = text.fontSize;

        lastSize = origSize;
        // Turns 0.25 seconds into a rate of 4 per second for deselectTime, which runs from 0 to 1.
        sizeRestoreRate = 1.0f / sizeRestoreRate;
	}

    public void OnSelect() {
        highlighted = true;
        if (showHideTextOnSelect) {
            text.enabled = true;
        }
    }

    public void OnDeselect() {
        highlighted = false;
        deselectTime = 0;

        if (showHideTextOnSelect) {
            text.enabled = false;
        }
    }

    void Update () {
        // pulsing text
        if (highlighted) {
            // Realtime keeps the pulse running at any time scale. A mag of 1 swings the size one
            // point either side.
            text.fontSize = Mathf.Sin(Time.realtimeSinceStartup * speed) * mag + origSize;
            lastSize = text.fontSize;

            if (changeColorOnSelect) {
                text.color = color;
            }

        // reset it
        } else {
            if (deselectTime < 1.0f) {
                deselectTime += Time.unscaledDeltaTime * sizeRestoreRate;
                text.fontSize = Mathf.Lerp(lastSize, origSize, deselectTime);

                if (changeColorOnSelect) {
                    text.color = Color.Lerp(color, origColor, deselectTime);
                }
            }
        }
	}
}
