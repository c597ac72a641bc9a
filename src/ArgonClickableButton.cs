/*
 * Polls the mouse against this rectangle each frame and tints an image and/or a label with the
 * hover or default color. A left press over it invokes onClick. For 0.2 s after a click, the
 * clicked color overrides the tint and further presses are ignored.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArgonClickableButton : MonoBehaviour {
    public UnityEvent onClick;

    [Header("Hovering Image/Text")]
    public Image image;
    public Color hoveringColor = new Color(1.0f, 0.682f, 0.0f);
    public Color clickedColor = new Color(0.682f, 1.0f, 0.0f);

    TextMeshProUGUI text;

    InputControl input;
    RectTransform rectTransform;
    float timeSinceClicked;
    Color defaultColor = Color.white;

    void Start () {
        input = InputControl.instance;
        rectTransform = GetComponent<RectTransform>();

        if (image == null) {
            image = GetComponent<Image>();
        }

        if (image != null) {
            defaultColor = image.color;
        }

        text = GetComponent<TextMeshProUGUI>();

        if(text != null) {
            // When both are present, the text's color becomes the one shown when not hovering.
            defaultColor = text.color;
        }
    }

    void OnEnable () {
        // Infinity lets the first press after enabling fire at once, with no clicked tint
        // beforehand.
        timeSinceClicked = float.PositiveInfinity;
    }

    void Update() {
        bool hovering = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, input.mousePosition);

        Color a = hovering ? hoveringColor : defaultColor;

        if (image != null) {
            image.color = a;
        }

        if(text != null) {
            text.color = a;
        }

        if (hovering && input.mouseLeftButtonPress) {
            if (timeSinceClicked > 0.2f) {
                onClick.Invoke();
                timeSinceClicked = 0.0f;
            }
        }

        if(timeSinceClicked < 0.2f) {
            if (image != null) {
                image.color = clickedColor;
            }

            if (text != null) {
                text.color = clickedColor;
            }
        }

        timeSinceClicked += Time.unscaledDeltaTime;
    }
}
