/*
 * Hover-and-click button that moves an ArgonScrollList selection by one step, polling
 * InputControl's mouse state each frame instead of using Unity UI events. It tints its Image while
 * hovered and shows a clicked colour for 0.2 seconds after each press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ArgonScrollListButton : MonoBehaviour
{
    #region Exposed Vars

    [Header("Scroll List")]
    public ScrollDirection direction;
    public ArgonScrollList scrollList;

    [Header ("Hovering Image")]
    public Color hoveringColor = new Color(1.0f, 0.682f, 0.0f);
    public Color clickedColor = new Color(0.682f, 1.0f, 0.0f);

    #endregion

    #region Private Vars

    private Image image;
    private Color defaultColor;
    private InputControl input;
    private RectTransform rectTransform;
    private float timeSinceClicked;

    #endregion

    public enum ScrollDirection
    {
        UP,
        DOWN
    }

    void Start ()
    {
        input = InputControl.instance;
        rectTransform = GetComponent<RectTransform>();

        image = GetComponent<Image>();
        defaultColor = image.color;
    }

    /// <summary>
    /// Infinity keeps the clicked tint off when the button is re-enabled; adding delta time to
    /// infinity leaves it infinite.
    /// </summary>
    void OnEnable ()
    {
        timeSinceClicked = Mathf.Infinity;
    }
    
    void Update ()
    {
        // Check if mouse is interacting with this button
        bool overlapping = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, input.mousePosition);
        image.color = overlapping ? hoveringColor : defaultColor;

        // UP moves the list by +1 and DOWN by -1.
        if ( overlapping && input.mouseLeftButtonPress ) {
            // Set the new selection on the scroll list
            scrollList.ChangeSelection( direction == ScrollDirection.UP ? 1 : -1 );
            timeSinceClicked = 0.0f;
        }

        // Applied after the hover tint, so the click colour wins for the first 0.2 seconds.
        if ( timeSinceClicked < 0.2f ) {
            image.color = clickedColor;
        }

        // Unscaled, so the flash timing holds while the game is paused.
        timeSinceClicked += Time.unscaledDeltaTime;
    }
}
