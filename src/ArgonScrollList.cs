/*
 * Builds a vertical list of prefab instances and tracks one selected item. ClearItems must run
 * first because it creates the item list; until then SetSelection does nothing. Vertical input,
 * the mouse wheel over the mask, or a click on an item all go through SetSelection. It wraps the
 * index, recolors and messages each item, and sets a scroll target that Update eases the container
 * toward.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// This is a struct, so copies taken from the list carry the same object references.
/// </summary>
public struct ArgonScrollListItem {
    public GameObject gameObject;
    public RectTransform rectTransform;
    public Image image;

    public void SetColor(Color color) {
        if (image == null) {
            return;
        }
        image.color = color;
    }
}

public class ArgonScrollList : MonoBehaviour {
    public bool canScroll;

    [Header("Items Scroll List")]
    public GameObject itemPrefab;
    public RectTransform itemContainer;
    public RectTransform maskTransform;
    public Color selectedColor;
    public Color deselectedColor;
    public bool applyColors = true;
    List<ArgonScrollListItem> items;

    int currentItemIdx;

    Vector2 targetScroll;
    Vector2 scrollVelocity;

    [Header("Scroll Settings")]
    public float scrollMinMultiplier = 1.65f;
    [Header("Spacing of list elements")]
    public float scrollMaxOffsetItems = 2.0f;
    public float elementSpacing = 120;

    [Header("Callbacks")]
    public UnityEvent selectionChanged;

    float selectionDelay = 0.2f;
    [Header("Selection delay for items")]
    float timeSinceSelected;

    InputControl input;

    void OnEnable () {
        input = InputControl.instance;
        scrollVelocity = Vector2.zero;
        // Reapplies the stored selection on enable and scrolls to it.
        SetSelection(currentItemIdx, true);
    }

    public void Update() {
        UpdateSelection();

        // Eases toward targetScroll with 0.1 s smoothing and at most 2000 units per second, on
        // unscaled time.
        itemContainer.anchoredPosition = Vector2.SmoothDamp(itemContainer.anchoredPosition, targetScroll, ref scrollVelocity, 0.1f, 2000, Time.unscaledDeltaTime);
    }

    public void UpdateSelection() {
        timeSinceSelected += Time.unscaledDeltaTime;

        if (!canScroll) {
            return;
        }

        // A held direction steps once per selectionDelay, and a fresh press steps at once.
        if (timeSinceSelected > selectionDelay || input.verticalAxisPress) {
            Vector2 move = input.GetDigitalMoveVector();

            if (move.y != 0) {
                ChangeSelection((int)move.y);
                return;
            }
        }

        bool mouseHover = RectTransformUtility.RectangleContainsScreenPoint(maskTransform, input.mousePosition);

        if (timeSinceSelected > selectionDelay && mouseHover) {
            if (input.mouseWheelDown) {
                ChangeSelection(-1);
                return;
            }

            if (input.mouseWheelUp) {
                ChangeSelection(1);
                return;
            }
        }

        // A click picks the first item under the cursor without moving the scroll target.
        if(mouseHover && input.mouseLeftButtonPress) {
            for(int i = 0; i < items.Count; i++) {
                bool contains = RectTransformUtility.RectangleContainsScreenPoint(items[i].rectTransform, input.mousePosition);
                if (contains) {
                    SetSelection(i, false);
                    break;
                }
            }
        }
    }

    public void ChangeSelection(int move) {
        // The sign flips, so up (+1) moves to a lower index and the wheel down moves to a higher
        // one.
        int next = currentItemIdx + (move * -1);
        SetSelection(next, true);
    }

    public void SetSelection(int index, bool scroll) {
        if(items == null) {
            return;
        }

        currentItemIdx = index;
        
        // Any negative index, such as -1 or -5, wraps to the last item.
        if (currentItemIdx < 0) {
            currentItemIdx = items.Count - 1;
        }

        // wrap around past end
        if (currentItemIdx >= items.Count) {
            currentItemIdx = 0;
        }

        if (scroll) {
            // With 10 items, spacing 120, offset 2 and multiplier 1.65, max is 960 and min is 198.
            // So index 0 targets 198, index 5 targets 600 and index 9 targets 960. With few items
            // max falls under min, and the Max applied last lets min win.
            float maxScroll = (items.Count - scrollMaxOffsetItems) * elementSpacing;
            float minScroll = elementSpacing * scrollMinMultiplier;

            float value = currentItemIdx * elementSpacing;
            value = Mathf.Min(value, maxScroll);
            value = Mathf.Max(value, minScroll);
            targetScroll.Set(0.0f, value);
        }

        for (int i = 0; i < items.Count; i++) {
            if (i == currentItemIdx) {
                if (applyColors) {
                    items[i].SetColor(selectedColor);
                }
                // BroadcastMessage reaches the item and all its children. DontRequireReceiver
                // stays silent when nothing handles it.
                items[i].gameObject.BroadcastMessage("SetSelected", SendMessageOptions.DontRequireReceiver);
            } else {
                if (applyColors) {
                    items[i].SetColor(deselectedColor);
                }
                items[i].gameObject.BroadcastMessage("SetUnSelected", SendMessageOptions.DontRequireReceiver);
            }
        }

        timeSinceSelected = 0; // avoid multiple selections issue
        // This is raised even when the index didn't change, as on enable.
        selectionChanged.Invoke();
    }

    /// <summary>
    /// Resets the index to 0 without raising selectionChanged.
    /// </summary>
    public void DeselectAll() {
        for (int i = 0; i < items.Count; i++) {
            if (applyColors) {
                items[i].SetColor(deselectedColor);
            }
            items[i].gameObject.BroadcastMessage("SetUnSelected", SendMessageOptions.DontRequireReceiver);
        }
        currentItemIdx = 0;
    }

    public void ScrollInstantly() {
        itemContainer.anchoredPosition = targetScroll;
    }

    public ArgonScrollListItem AddItem() {
        ArgonScrollListItem a = new ArgonScrollListItem();

        a.gameObject = Instantiate(itemPrefab);
        a.gameObject.SetActive(true);
        a.gameObject.transform.SetParent(itemContainer.transform);
        a.rectTransform = a.gameObject.GetComponent<RectTransform>();
        a.rectTransform.localScale = new Vector3(1, 1, 1);
        // Each item sits one spacing below the previous, starting two slots down. With spacing
        // 120, the first is at -240 and the next at -360.
        a.rectTransform.anchoredPosition = new Vector2(0, (items.Count + 2) * -elementSpacing);
        a.image = a.gameObject.GetComponent<Image>();

        items.Add(a);

        return a;
    }

    public int GetSelectedIndex() {
        return currentItemIdx;
    }

    public ArgonScrollListItem GetSelectedItem() {
        return items[currentItemIdx];
    }

    public List<ArgonScrollListItem> GetItems() {
        return items;
    }

    public void ClearItems() {
        if (items == null) {
            items = new List<ArgonScrollListItem>();
        }

        for (int i = 0; i < items.Count; i++) {
            // Destroy takes effect at the end of the frame, while the list is cleared at once.
            Destroy(items[i].gameObject);
        }

        items.Clear();
    }
}
