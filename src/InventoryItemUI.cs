/*
 * One cell of the crafting screen's inventory grid: it shows a resource's icon and count and,
 * while it is the selected cell, reads input to move the selection or act on the resource. Cells
 * are linked through up, down, left and right references, and moving hands selection to the
 * neighbor before clearing this cell. SetResource binds the CraftingUI and resource and picks full
 * or dimmed colors from the amount. SetSelected pushes the resource's recipes, description, label
 * and instructions into CraftingUI. Pressing use, confirm or clicking on the cell eats edible
 * resources or starts crafting when recipes exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemUI : MonoBehaviour {

    public CraftingUI craftingUI;

    public Collectables type;
    public PlayerResource resource;
    public GameObject outline;
    public Image icon;
    public TMPro.TextMeshProUGUI amountText;
    public int itemIndex;

    public RectTransform rectTransform;

    public InventoryItemUI up, down, left, right;
    public int row, col;

    bool selected;
    Color selectedColor = Color.white;
    Color deselectedColor = Color.grey;

    InputControl input;

    float timeSinceSelected;

    void Awake() {
        input = InputControl.instance;
        rectTransform = GetComponent<RectTransform>();
    }

    void Update() {
        if (!selected)
            return;

        // Unscaled time keeps counting while the time scale is zero.
        timeSinceSelected += Time.unscaledDeltaTime;

        // Navigation waits 0.2 s after selection, and the newly selected neighbor resets its own
        // timer, so a held direction steps one cell at a time.
        if (timeSinceSelected > 0.2f) {
            Vector2 inputVector = input.GetDigitalMoveVector();

            // Compares against exactly ±1, so a digital vector is expected; vertical is checked
            // first and wins on diagonals.
            if (inputVector.y == 1) {
                SelectNeightbor(up);
                return;
            } else if (inputVector.y == -1) {
                SelectNeightbor(down);
                return;
            } else if (inputVector.x == -1) {
                SelectNeightbor(left);
                return;
            } else if (inputVector.x == 1) {
                SelectNeightbor(right);
                return;
            }
        }

        // The press is read even inside the 0.2 s window; only a navigation move this frame skips
        // it.
        bool press = input.usePress || input.confirmPress || (input.mouseLeftButtonPress && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, input.mousePosition));
        
        // A non-edible item with no recipes ignores the press.
        if (!resource.isEdible && press && craftingUI.GetNumRecipes(resource.type) > 0) {
            craftingUI.StartCrafting();
        } else if (resource.isEdible && press) {
            craftingUI.ConsumeResource(resource);
        }
    }

    public void SetResource(CraftingUI crafting, PlayerResource inResource) {
        craftingUI = crafting;
        resource = inResource;
        icon.sprite = resource.amount > 0 ? resource.icon : resource.greyIcon;

        // Items in stock look the same whether selected or not; empty ones stay grey, at 0.5 alpha
        // when selected and 0.2 when not.
        if (resource.amount > 0) {
            selectedColor = Color.white;
            deselectedColor = Color.white;
            selectedColor.a = 1;
            deselectedColor.a = 1;
        } else {
            selectedColor = Color.grey;
            deselectedColor = Color.grey;
            selectedColor.a = 0.5f;
            deselectedColor.a = 0.2f;
        }

        icon.color = deselectedColor;

        amountText.text = resource.amount.ToString();

        // Reapplies styling with the new colors only while the inventory has focus; SetSelected
        // also reloads recipes for the new resource.
        if (craftingUI.inventorySelected)
            if (selected)
                SetSelected();
            else
                SetUnSelected();
    }

    /// <summary>
    /// Selecting the neighbor before clearing this cell leaves CraftingUI describing the neighbor.
    /// </summary>
    public void SelectNeightbor(InventoryItemUI neighbor) {
        neighbor.SetSelected();
        SetUnSelected();
    }

    public void SetSelected() {
        // Does nothing until SetResource has bound a CraftingUI.
        if (craftingUI == null) {
            return;
        }

        outline.SetActive(true);
        icon.color = selectedColor;

        craftingUI.ReloadRecipes(resource);
        craftingUI.lastSelectedItem = itemIndex;
        craftingUI.SetDescription(resource.amount > 0 ? resource.GetDescription() : string.Empty);
        craftingUI.SetItemLabel(resource.label);


        // The third argument is true only for edible items in stock, or non-edible items in stock
        // that have recipes.
        if (resource.amount <= 0) {
            craftingUI.SetInventoryInstructions("View Crafting", string.Empty, false);
        } else if (resource.isEdible) {
            craftingUI.SetInventoryInstructions("Use", "Eat " + resource.label, true);
        } else {
            if (craftingUI.GetNumRecipes(resource.type) == 0)
                craftingUI.SetInventoryInstructions("View Crafting", string.Empty, false);
            else
                craftingUI.SetInventoryInstructions("View Crafting", "This item has crafting recipes.", true);
        }

        selected = true;
        // Restarts the 0.2 s navigation delay in Update.
        timeSinceSelected = 0;
    }

    public void SetUnSelected() {
        icon.color = deselectedColor;
        outline.SetActive(false);
        selected = false;
    }
}
