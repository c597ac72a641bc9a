/*
 * Keeps a single current ArgonSelectable and moves it by directional input along the neighbour
 * links, by mouse hover over registered selectables, or by explicit calls from menus. Confirm, or
 * a left click over the current item, fires its Click; cancel fires its Cancel, each with an
 * optional one-shot sound. A stack of earlier selections lets nested menus push a new selection
 * and later pop back to the one it replaced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;


public class ArgonSelectionManager : MonoBehaviour
{
    #region Exposed Vars

    public static ArgonSelectionManager instance;
    public ArgonSelectable firstSelected;
    [HideInInspector] public ArgonSelectable current;
    [HideInInspector] public bool pauseInput;

    [Header("Audio")]
    public float selectionDelay = 0.4f;
    public float mouseSelectDelay = 0.05f;
    public AudioSource source;
    public AudioClip selectClip;
    public AudioClip clickClip;
    public AudioClip cancelClip;
    public float selectVolume = 0.3f;
    public float clickVolume = 0.3f;
    public float cancelVolume = 0.3f;

    #endregion

    #region Private Vars

    private InputControl input;

    /// <summary>
    /// Selections saved by PushSelectionOntoStack; the stack is recreated on every enable.
    /// </summary>
    private Stack<ArgonSelectable> selectionStack;
    /// <summary>
    /// Selectables that are currently enabled, maintained by their OnEnable and OnDisable; this
    /// list is scanned for mouse hover.
    /// </summary>
    private List<ArgonSelectable> activeSelectables;

    private float timeSinceSelected;

    #endregion

    void Awake()
    {
        instance = this;

        activeSelectables = new List<ArgonSelectable>();

        input = InputControl.instance;
    }

    void Start ()
    {
        if ( firstSelected == null ) {
            throw new UnityException("Must assign first selected object.");
        }
    }

    /// <summary>
    /// Starts a fresh stack and selects firstSelected; the previous current, which is null the
    /// first time, is pushed beneath it.
    /// </summary>
    void OnEnable ()
    {
        selectionStack = new Stack<ArgonSelectable>();
        PushSelectionOntoStack(firstSelected);
    }

    void Update ()
    {
        if ( pauseInput ) return;

        // Update the current selection
        timeSinceSelected += Time.unscaledDeltaTime;

        // Navigation is allowed once selectionDelay has passed since the last change, or at once
        // on a new axis press, so holding a direction repeats every 0.4 seconds by default.
        if ( timeSinceSelected > selectionDelay || input.horizontalAxisPress || input.verticalAxisPress ) {
            Vector2 dir = input.GetDigitalMoveVector();

            // The exact comparisons rely on a digital vector of -1, 0 or 1; left is checked first,
            // then right, down and up, and at most one move happens per frame.
            if ( dir.x == -1.0f && current.left != null ) {
                SetCurrentSelection(current.left);
            }
            else if ( dir.x == 1.0f && current.right != null ) {
                SetCurrentSelection(current.right);
            }
            else if ( dir.y == -1.0f && current.down != null ) {
                SetCurrentSelection(current.down);
            }
            else if ( dir.y == 1.0f && current.up != null ) {
                SetCurrentSelection(current.up);
            }
        }

        // Check if mouse is hovering over a new selection
        if ( input.mouseMoved ) {
            // Every enabled selectable under the pointer is selected in turn, so when rects
            // overlap, the last one in the list ends up current.
            for ( int i = 0; i < activeSelectables.Count; ++i ) {
                ArgonSelectable selectable = activeSelectables[i];
                if ( !selectable.enabled ) continue;

                if ( selectable.rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(selectable.rectTransform, input.mousePosition) ) {
                    SetCurrentSelection(selectable);
                }
            }
        }

        // Check for selection interactions
        bool mouseOverSelection = false;
        if ( current.rectTransform != null ) {
            mouseOverSelection = RectTransformUtility.RectangleContainsScreenPoint(current.rectTransform, input.mousePosition);
        }

        // A click only counts when the pointer is over the current selection.
        bool mouseClicked = input.mouseLeftButtonPress && mouseOverSelection;

        // Confirm takes precedence; cancel is only checked when neither a confirm nor a click
        // happened.
        if ( input.confirmPress || mouseClicked ) {
            if ( source != null && clickClip != null ) {
                source.PlayOneShot(clickClip, clickVolume);
            }

            current.Click();

        } else if ( input.cancelPress ) {
            if ( source != null && cancelClip != null ) {
                source.PlayOneShot(cancelClip, cancelVolume);
            }

            current.Cancel();
        }
    }

    public void AddSelectable (ArgonSelectable selectable)
    {
        activeSelectables.Add(selectable);
    }

    public void RemoveSelectable (ArgonSelectable selectable)
    {
        activeSelectables.Remove(selectable);
    }

    public void SetCurrentSelection (ArgonSelectable newSelectable)
    {
        // Reselecting the current item does nothing: no sound plays, no events fire and the repeat
        // timer is not reset.
        if ( newSelectable == current ) return;

        // Deselect current
        if ( current != null ) {
            current.Deselect();
        }

        // Play sound
        if ( source != null && selectClip != null ) {
            source.PlayOneShot(selectClip, selectVolume);
        }

        // Set new current
        current = newSelectable;
        current.manager = this;
        current.Select();

        // Resetting the timer makes a held direction wait a full selectionDelay before the next
        // move.
        timeSinceSelected = 0.0f;
    }

    /// <summary>
    /// Saves the current selection before switching, so a later PopSelectionStack returns to it.
    /// </summary>
    public void PushSelectionOntoStack (ArgonSelectable newSelectable)
    {
        selectionStack.Push(current);
        SetCurrentSelection(newSelectable);
    }

    /// <summary>
    /// Restores the most recently pushed selection; each pop needs a matching push, because
    /// Stack.Pop throws when the stack is empty.
    /// </summary>
    public void PopSelectionStack ()
    {
        SetCurrentSelection(selectionStack.Pop());
    }
}
