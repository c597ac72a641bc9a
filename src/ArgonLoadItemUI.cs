/*
 * A save-game list entry that launches the load through its ArgonLoadGame when the left mouse
 * button is pressed over its rectangle. This only works while the entry is marked selected from
 * outside, and loadGame must be set before a click can be handled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ArgonLoadItemUI : MonoBehaviour {
    public Image itemBackground;
    [HeaderAttribute("Attributes of the saved game")]
    public TextMeshProUGUI locationText;
    public TextMeshProUGUI hoursPlayedText;
    public TextMeshProUGUI dateStartedText;

    [HideInInspector] public ArgonLoadGame loadGame;

    bool selected;
    float timeSelected;
    RectTransform rectTransform;
    InputControl input;

    void Awake()
    {
        input = InputControl.instance;
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (!selected)
        {
            return;
        }
        timeSelected += Time.unscaledDeltaTime;
        // Clicks within 0.1 unscaled seconds of becoming selected are ignored. SetSelected resets
        // the timer only when the entry was unselected, so repeated calls do not restart it.
        if (timeSelected > 0.1f)
        {
            bool hovered = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, input.mousePosition);
            if (hovered && input.mouseLeftButtonPress)
            {
                loadGame.LaunchLoadGame();
            }
        }
    }
    
    public void SetSelected()
    {
        if (!selected)
        {
            timeSelected = 0f;
        }
        selected = true;
    }

    public void SetUnSelected()
    {
        selected = false;
    }
}
