/*
 * Keeps one of several ArgonSelectable buttons chosen, wiring each button's click, select and
 * deselect events to handlers by index. The chosen button keeps the clicked sprite whether hovered
 * or left. The others swap between the selected and deselected sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArgonRadioGroup : MonoBehaviour {
    public ArgonSelectable[] buttons;

    public Sprite selected;
    public Sprite deselected;
    public Sprite clicked;

    public int currentButton;

    List<Image> imageComponents;

    void Awake () {
        imageComponents = new List<Image>(buttons.Length);

        for (int i = 0; i < buttons.Length; i++) {
            // A per-iteration copy is captured because the loop variable itself would equal
            // buttons.Length by the time a listener runs.
            int _i = i;
            buttons[i].onClick.AddListener(() => OnClick(_i));
            buttons[i].onSelect.AddListener(() => OnSelect(_i));
            buttons[i].onDeselect.AddListener(() => OnDeselect(_i));

            // imageComponents shares its indices with buttons.
            imageComponents.Add(buttons[i].gameObject.GetComponent<Image>());
        }

        // Applies the starting sprites for the inspector's currentButton.
        OnClick(currentButton);
    }

    public void OnSelect(int button) {
        if(button == currentButton) {
            imageComponents[button].sprite = clicked;
        } else {
            imageComponents[button].sprite = selected;
        }
    }

    public void OnDeselect(int button) {
        if(button == currentButton) {
            imageComponents[button].sprite = clicked;
        } else {
            imageComponents[button].sprite = deselected;
        }
    }

    public void OnClick(int button) {
        currentButton = button;

        for (int i = 0; i < buttons.Length; i++) {
            if(i == currentButton) {
                imageComponents[i].sprite = clicked;
            } else {
                imageComponents[i].sprite = deselected;
            }
        }
    }
}
