/*
 * Shows one of several menu panels at a time and keeps a stack of panel indices, so GoBack
 * retraces the path taken. Switching panels turns off all the others, hides the back button on the
 * root panel, hands the selection manager the panel's remembered default selectable and raises
 * panelSwitched. defaultSelectables is indexed by panel number, so it needs an entry for every
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class ArgonTabbedPanels: MonoBehaviour
{
    #region Exposed Vars

    public ArgonSelectionManager selectionManager;
    public GameObject backButton;
    public GameObject[] panels;
    public ArgonSelectable[] defaultSelectables;


    /// <summary>
    /// Index into panels of the one showing; 0 is the root panel.
    /// </summary>
    [HideInInspector] public int currentMenu;
    [Header("Callback")]
    public UnityEvent panelSwitched;

    #endregion

    #region Private Vars

    private bool goingBack;
    private int prevMenu;
    /// <summary>
    /// Panel indices in visiting order; the bottom entry is always the root 0 pushed in OnEnable.
    /// </summary>
    private Stack<int> panelStack = new Stack<int>();

    #endregion

    /// <summary>
    /// Restores normal time speed whenever a scene finishes loading.
    /// </summary>
    void OnLevelWasLoaded()
    {
        Time.timeScale = 1.0f;
    }

    void OnEnable()
    {
        prevMenu = 0;
        currentMenu = 0;
        // panelStack is cleared, so each enable starts again from a single 0.
        panelStack.Clear();
        panelStack.Push(currentMenu);

        for (int i = 0; i < panels.Length; ++i) {
            panels[i].SetActive(false);
        }

        panels[0].SetActive(true);

        if (backButton != null) {
            backButton.SetActive(false);
        }
    }

    /// <summary>
    /// Opens a panel as a child of the current one; opening the panel already showing pushes a
    /// duplicate, so the first GoBack afterwards stays on that panel.
    /// </summary>
    public void ShowPanel (int menu)
    {
        // The selection on the panel being left is stored, and SwitchPanels reapplies it when the
        // user returns to that panel.
        prevMenu = currentMenu;
        currentMenu = menu;
        panelStack.Push(menu);

        goingBack = false;

        defaultSelectables[prevMenu] = selectionManager.current; // Set default selectable for next time
        SwitchPanels();
    }

    /// <summary>
    /// Returns to the panel below the top of the stack; at the root, where only 0 remains, it does
    /// nothing. Unlike ShowPanel, it does not store the current selection as the panel's default.
    /// </summary>
    public void GoBack ()
    {
        if ( panelStack.Count == 1 ) return;

        prevMenu = panelStack.Pop();
        currentMenu = panelStack.Peek();

        goingBack = true;
        SwitchPanels();
    }

    /// <summary>
    /// Requires currentMenu to be a valid index into both panels and defaultSelectables.
    /// </summary>
    private void SwitchPanels ()
    {
        for ( int i = 0; i < panels.Length; ++i ) {
            panels[i].SetActive(false);
        }

        panels[currentMenu].SetActive(true);

        if ( backButton != null ) {
            backButton.SetActive(currentMenu != 0);
        }

        // A null default leaves the manager's current selection unchanged.
        if ( defaultSelectables[currentMenu] != null ) {
            selectionManager.SetCurrentSelection(defaultSelectables[currentMenu]);
        }

        panelSwitched.Invoke();
    }

    IEnumerator Transition()
    {
        selectionManager.pauseInput = true;

        panelSwitched.Invoke();

        for (int i = 0; i < panels.Length; ++i) {
            panels[i].SetActive(false);
        }

        panels[currentMenu].SetActive(true);
        panels[prevMenu].SetActive(true);

        CanvasGroup currentCanvas = panels[currentMenu].GetComponent<CanvasGroup>();
        CanvasGroup prevCanvas = panels[prevMenu].GetComponent<CanvasGroup>();

        currentCanvas.interactable = true;
        prevCanvas.interactable = false;

        // Back button visibility
        if ( backButton != null ) {
            if ( currentMenu == 0 ) {
                backButton.SetActive(false);
            }
            else {
                backButton.SetActive(true);
            }
        }

        // Transition
        RectTransform prev = panels[prevMenu].gameObject.GetComponent<RectTransform>();
        RectTransform next = panels[currentMenu].gameObject.GetComponent<RectTransform>();
        
        float x = goingBack ? -1920 : 1920;
        Vector3 right = new Vector3(x, 0.0f, 0.0f);
        Vector3 center = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 left = new Vector3(-x, 0.0f, 0.0f);

        float blendTime = 0.25f;
        float timer = 0.0f;

        while ( true ) {
            timer += Time.unscaledDeltaTime;
            float t = timer / blendTime;

            currentCanvas.alpha = t;
            prevCanvas.alpha = 1.0f - t;

            next.localPosition = Vector3.Lerp(right, center, t);
            prev.localPosition = Vector3.Lerp(center, left, t);

            if ( t >= 1.0f ) {
                if ( defaultSelectables[currentMenu] != null ) {
                    selectionManager.SetCurrentSelection(defaultSelectables[currentMenu]);
                }

                selectionManager.pauseInput = false;

                yield break;
            }

            yield return null;
        }
    }
}
