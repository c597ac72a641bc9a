/*
 * A horizontal slider that picks an index into the values strings, reacting only while its
 * ArgonSelectable reports selected. Digital or analog horizontal input steps the index, and a
 * mouse drag across the background sets it. Every change goes through UpdateSliderUI, which shows
 * the string, slides the handle and raises valueChanged.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;

public class ArgonScrollBar : MonoBehaviour {
    public ArgonSelectable selectable;

    [Header("Text Label")]
    public TextMeshProUGUI text;

    public string[] values;

    int currentValue;

    [Header("Background of Scrollbar")]
    public Image background;

    [Header("Slider Handle")]
    public Image sliderHandle;

    Color backgroundSelected = Color.black;
    Color backgroundDeselected = Color.grey;
    Color sliderSelected = new Color(1.0f, 0.682f, 0.0f);
    Color sliderDeselected = Color.white;

    public float handleWidth = 100;

    [Header("Event Callbacks")]
    public UnityEvent valueChanged;

    public bool useDigitalInput = true;
    public float analogSpeed = 5;
    public float selectionDelay = 0.4f;
    /// <summary>
    /// Mouse input is ignored for 0.2 s after enabling, so a press in that window cannot start a
    /// drag.
    /// </summary>
    float enabledDelay = 0.2f;

    float timeSinceSelected;
    float timeSinceEnabled;
    bool dragging;

    InputControl input;

    void Start() {
        input = InputControl.instance;
        if(valueChanged == null) {
            valueChanged = new UnityEvent();
        }
    }

    void OnEnable () {
        timeSinceEnabled = 0;
    }

    void Update() {
        timeSinceSelected += Time.unscaledDeltaTime;
        timeSinceEnabled += Time.unscaledDeltaTime;

        if (!selectable.isSelected) {
            sliderHandle.color = sliderDeselected;
            background.color = backgroundDeselected;
            return;
        } else {
            sliderHandle.color = sliderSelected;
            background.color = backgroundSelected;
        }

        // A held direction repeats once per selectionDelay, because AdjustValue resets the timer.
        // A fresh axis press steps at once.
        if (timeSinceSelected > selectionDelay || input.horizontalAxisPress) {
            if (useDigitalInput) {
                Vector2 a = input.GetDigitalMoveVector();
                if (a.x != 0) {
                    AdjustValue((int)a.x);
                }

            } else {
                Vector2 a = input.GetAnalogMoveVector();
                if (a.x != 0) {
                    // The cast truncates toward zero. With analogSpeed 5, a tilt of 0.3 steps by 1
                    // and any tilt below 0.2 does nothing.
                    AdjustValue((int)(a.x * analogSpeed));
                }
            }
        }

        // easy controls for mouse dragging handle                        
        if (timeSinceEnabled > enabledDelay) {
            // A held left button moves the handle while this bar is selected, if the press began
            // over the bar.
            Rect mouseMask = RectTransformToScreenSpace(background.rectTransform);
            if (input.mouseLeftButtonPress) {
                // A drag is decided only at the press, so pressing elsewhere and moving onto the
                // bar does nothing.
                dragging = mouseMask.Contains(input.mousePosition);
            }
            if ((input.mouseLeftButtonHold || input.mouseLeftButtonPress) && dragging) {
                float x = input.mousePosition.x;

                x -= mouseMask.xMin;
                float relativeMouseX = x / mouseMask.width;

                relativeMouseX = Mathf.Min(Mathf.Max(relativeMouseX, 0), 1);
                // The clamped fraction becomes an index by truncation. With 101 values, a cursor
                // 42.7% across gives 42, and the last value needs the right edge.
                int index = (int)((values.Length - 1) * relativeMouseX);
                SetSliderValue(index);
            }
        }
    }

    public void AdjustValue(int amount) {
        timeSinceSelected = 0;

        currentValue += amount;

        currentValue = Mathf.Min(values.Length - 1, currentValue);
        currentValue = Mathf.Max(0, currentValue);

        UpdateSliderUI();
    }

    void UpdateSliderUI() {
        if (values.Length == 0) {
            return;
        }

        if (text) {
            text.text = values[currentValue];
        }

        float parentWidth = sliderHandle.GetComponent<RectTransform>().parent.GetComponent<RectTransform>().rect.width;
        // This is the inset from the parent's left edge. With a 500-wide parent, handleWidth 100
        // and 101 values, index 50 gives 0.5 × 400 = 200.
        float x = (float)(currentValue) / (values.Length - 1) * (parentWidth - handleWidth);
        sliderHandle.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, handleWidth);
        valueChanged.Invoke();
    }

    /// <summary>
    /// The index is taken as given, so val must lie within values.
    /// </summary>
    public void SetSliderValue(int val) {
        currentValue = val;
        UpdateSliderUI();
    }

    public int GetCurrentIndex() {
        return currentValue;
    }

    public string GetCurrentValue() {
        return values[currentValue];
    }

    /// <summary>
    /// Fills values with "0" through "100" without moving the handle or changing the index.
    /// </summary>
    public void SetRangeZeroToHundred() {
        values = new string[101];
        for (int i = 0; i <= 100; i++) {
            values[i] = i.ToString();
        }
    }

    /// <summary>
    /// Treats the position as the center in screen pixels. That holds for a centered pivot on a
    /// screen-space overlay canvas.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform) {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }
}
