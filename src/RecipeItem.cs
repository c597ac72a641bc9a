/*
 * One row in the crafting screen's recipe list, showing a recipe's inputs and output in selected
 * or unselected style. SetRecipe binds the recipe and CraftingUI. SetSelected paints the row and
 * shows green or red instructions depending on whether the recipe can be built. While the row is
 * selected and the inventory does not have focus, Update crafts on use, confirm or a click over
 * the row, and returns focus to the inventory on cancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeItem : MonoBehaviour {
    public CraftingRecipe recipe;
    public CraftingUI craftingUI;

    public GameObject yesOutline;
    public GameObject noOutline;

    public Image bg;
    public Image inputAIcon;
    public TMPro.TextMeshProUGUI inputALabelText;

    public Image inputBIcon;
    public TMPro.TextMeshProUGUI inputBLabelText;

    public TMPro.TextMeshProUGUI outputText;
    public Image outputIcon;
    
    public Color bgSelectedColor;
    public Color bgDeselectedColor;
    bool selected;

    Color selectedColor = Color.white;
    Color deselectedColor = Color.grey;

    float timeSelected;

    RectTransform rectTransform;

    InputControl input;

    void Awake() {
        // Unselected icons are grey at 0.8 alpha; selected ones are full white.
        deselectedColor.a = 0.8f;
        rectTransform = GetComponent<RectTransform>();

        input = InputControl.instance;
    }

    void Update() {
        if (craftingUI.inventorySelected)
            return;

        if (!selected)
            return;

        timeSelected += Time.unscaledDeltaTime;

        // Input is ignored during the first 0.1 s of a selection, so a press in that window does
        // nothing.
        if (timeSelected > 0.1f) {
            bool mouseOver = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, input.mousePosition);

            if ((mouseOver && input.mouseLeftButtonPress) || input.usePress || input.confirmPress) {
                craftingUI.CraftCurrentRecipe();
            } else if (input.cancelPress) {
                craftingUI.SelectInventory();
            }
        }
    }

    public void SetRecipe(CraftingUI ui, CraftingRecipe r) {
        recipe = r;
        craftingUI = ui;
    }

    public void SetSelected() {
        // The timer restarts only on a fresh selection, so repeated calls while already selected
        // don't delay input again.
        if (!selected)
            timeSelected = 0;

        selected = true;

        // While the inventory has focus the row is drawn unselected, and SetUnSelected also clears
        // the flag set just above.
        if (craftingUI.inventorySelected) {
            SetUnSelected();
            return;
        }

        inputAIcon.color = selectedColor;
        inputBIcon.color = selectedColor;
        outputIcon.color = selectedColor;
        bg.color = bgSelectedColor;

        // Only one outline is switched on here; SetUnSelected turns both off.
        if (recipe.CanBeBuilt()) {
            yesOutline.SetActive(true);
            craftingUI.SetCraftingInstructions("Craft Item", "You can craft this recipe.", Color.green, true);
        } else {
            noOutline.SetActive(true);
            craftingUI.SetCraftingInstructions("Craft Item", recipe.GetCraftMessage(), Color.red, false);
        }
    }

    public void SetUnSelected() {
        selected = false;

        inputAIcon.color = deselectedColor;
        inputBIcon.color = deselectedColor;
        outputIcon.color = deselectedColor;
        bg.color = bgDeselectedColor;

        yesOutline.SetActive(false);
        noOutline.SetActive(false);
    }
}
