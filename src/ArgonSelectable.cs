/*
 * Navigable menu element for ArgonSelectionManager: it holds explicit up, down, left and right
 * neighbours and exposes UnityEvents that the manager fires on select, deselect, click and cancel.
 * It registers itself with the manager while enabled, so mouse hovering can find it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ArgonSelectable : MonoBehaviour
{
    #region Exposed Vars

    [Header("Selectable Neighbors")]
    public ArgonSelectable up;
    public ArgonSelectable down;
    public ArgonSelectable left;
    public ArgonSelectable right;

    [Header("Event Callbacks")]
    public UnityEvent onSelect;
    public UnityEvent onDeselect;
    public UnityEvent onClick;
    public UnityEvent onCancel;

    [HideInInspector] public bool isSelected;
    [HideInInspector] public ArgonSelectionManager manager;
    [HideInInspector] public RectTransform rectTransform;


    #endregion

    /// <summary>
    /// Reads ArgonSelectionManager.instance here, so the manager's Awake has to run before this one
    /// or OnEnable will use a null manager.
    /// </summary>
    void Awake ()
    {
        rectTransform = GetComponent<RectTransform>();
        manager = ArgonSelectionManager.instance;

        if (onSelect == null) onSelect = new UnityEvent();
        if (onClick == null) onClick = new UnityEvent();
    }

    void OnEnable ()
    {
        manager.AddSelectable(this);
    }

    void OnDisable ()
    {
        manager.RemoveSelectable(this);
    }

    //:: Event Callbacks

    public void Click ()
    {
        onClick.Invoke();
    }

    public void Cancel ()
    {
        onCancel.Invoke();
    }

    /// <summary>
    /// isSelected is updated before the listeners run, so they see the new state.
    /// </summary>
    public void Select ()
    {
        isSelected = true;
        onSelect.Invoke();
    }

    public void Deselect ()
    {
        isSelected = false;
        onDeselect.Invoke();
    }
}
