/*
 * Runs a crafting screen that pairs a six-by-six inventory grid with a scrolling recipe list and a
 * confirmation view. Awake builds every recipe and files it under both of its ingredient types.
 * The grid is built on first use and linked into a wrapping navigation mesh. Focus moves between
 * two modes that share the inventorySelected flag: SelectInventory dims the recipe list and
 * enables the grid cells, and StartCrafting does the reverse. A craft goes from CraftCurrentRecipe
 * or TryBuildRecipe to AskToCraftRecipe, which opens the confirm view; CraftRecipe then spends the
 * inputs, adds the output, refreshes the grid and hands focus back to the inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CraftingUI : MonoBehaviour
{
    [Header("Tab View")]
    public TextMeshProUGUI[] tabTitles;
    public ArgonSelectable[] tabSelectables;
    public GameObject[] tabPanels;
    /// <summary>
    /// Index into tabPanels of the panel on show; SetTab and NextTab keep it within the panel
    /// count.
    /// </summary>
    public int currentTab;

    public ArgonSelectionManager selectionManager;

    [Header("Instructions")]
    public GameObject useInstruction;
    public GameObject cancelInstruction;
    public ArgonInstructionText useText;
    public ArgonInstructionText cancelText;
    public TextMeshProUGUI instructionsText;

    [Header("Inventory")]
    public ArgonSelectable inventorySelectable;
    public CanvasGroup inventoryCanvas;
    public GameObject inventoryGrid;
    public GameObject inventoryItem;
    /// <summary>
    /// Grid cells in creation order, so each cell's itemIndex equals its position here; the list is
    /// created by InitInventory and is null before that.
    /// </summary>
    private List<InventoryItemUI> items;
    private bool inventoryInitialized;
    /// <summary>
    /// Seconds of unscaled time since SelectInventory last reset it; cancel only closes the screen
    /// once this passes 0.2.
    /// </summary>
    private float timeInventorySelected;
    /// <summary>
    /// Index into items of the cell that SelectInventory highlights; it must stay below the 36
    /// cells the grid holds.
    /// </summary>
    [HideInInspector] public int lastSelectedItem = 0;

    [Header("Recipes")]
    public CanvasGroup recipeCanvas;
    public TextMeshProUGUI recipeTitle;
    public ArgonSelectable recipeSelectable;
    public ArgonScrollList recipeList;
    public Image recipeBG;
    public Color selectedListColor;
    public Color deselectedListColor;
    public TextMeshProUGUI craftWarningText;
    public TextMeshProUGUI description;
    public TextMeshProUGUI itemLabel;
    public GameObject craftingButtons;
    [Header("Confirm Crafting")]
    public AudioClip confirmClip;
    public ArgonSelectable confirmCraftingSelectable;
    public TextMeshProUGUI confirmRecipeText;
    public TextMeshProUGUI confirmCostText;
    public GameObject tabsPanel;
    public GameObject craftingView;
    public GameObject confirmView;
    public CraftingRecipe selectedRecipe;

    [Header("Audio")]
    public AudioClip cancelItemClip;
    public AudioClip craftedItemClip;
    public AudioClip eatItemClip;
    public AudioClip firstGemClip;
    public AudioClip secondGemClip;
    AudioSource source;

    PlayerInventory inventory;
    InputControl input;
    Dictionary<Collectables, PlayerResource> allResources;
    /// <summary>
    /// A cell's anchored position is baseOffset plus row times rowOffset plus col times colOffset,
    /// so rows step 130 units down and columns 130 units right.
    /// </summary>
    Vector2 baseOffset = new Vector3(62.5f, -62.5f);
    Vector2 rowOffset = new Vector3(0f, -130f);
    Vector2 colOffset = new Vector3(130f, 0f);
    /// <summary>
    /// Seconds of scaled time since OnEnable; Update ignores all input until it reaches 0.05.
    /// </summary>
    float timeActive;

    /// <summary>
    /// Each recipe appears once in the list of every ingredient type it uses; a type that is only
    /// ever produced, such as SHIP_FUEL, has no key.
    /// </summary>
    public Dictionary<Collectables, List<CraftingRecipe>> recipes;

    /// <summary>
    /// True while the grid has focus and false after StartCrafting; Update only handles pointer
    /// selection and closing while it is true.
    /// </summary>
    [HideInInspector] public bool inventorySelected = true;

    /// <summary>
    /// Recipe quantities, read when AddAllRecipes runs in Awake; the recipes receive int copies, so
    /// changing these fields later leaves recipes already built unchanged.
    /// </summary>
    public static int SHARDS_PER_GEM = 15;
    public static int DUST_PER_GEM = 20;
    public static int DUST_TO_IMBUE = 30;
    public static int COAL_IN_FUEL = 15;
    public static int DUST_IN_FUEL = 10;
    public static int DUST_FROM_SHARD = 5;
    public static int DUST_FROM_GEM = 10;

    // Generate the list of recipes
    void Awake()
    {
        // Retrieve the control input
        input = InputControl.instance;

        // Set up our audio source
        source = gameObject.AddComponent<AudioSource>();
        // A spatialBlend of 0 makes the clips play as 2D sound, unaffected by where the listener
        // is.
        source.spatialBlend = 0;
        source.loop = false;

        // Recipes are gathered in a flat list first and then indexed by ingredient.
        List<CraftingRecipe> recipes1 = new List<CraftingRecipe>();
        AddAllRecipes(recipes1);
        recipes = new Dictionary<Collectables, List<CraftingRecipe>>();
        // Example: the first recipe (diamond shards plus spirit dust making a diamond) goes into
        // both the DIAMOND_SHARD list and the SPIRIT_DUST list, so selecting either item shows it.
        for (int i = 0; i < recipes1.Count; ++i)
        {
            CraftingRecipe recipe = recipes1[i];
            if (!recipes.ContainsKey(recipe.a))
            {
                recipes[recipe.a] = new List<CraftingRecipe>();
            }
            recipes[recipe.a].Add(recipe);
            if (!recipes.ContainsKey(recipe.b))
            {
                recipes[recipe.b] = new List<CraftingRecipe>();
            }
            recipes[recipe.b].Add(recipe);
        }
    }

    private void InitInventory()
    {
        // ReloadInventory calls this every time, and the guard keeps the grid from being built
        // twice.
        if (inventoryInitialized)
        {
            return;
        }
        items = new List<InventoryItemUI>();
        // Create inventory items
        // Crystals
        AddNewInventoryItem(0, 0, Collectables.DIAMOND_SHARD);
        AddNewInventoryItem(0, 1, Collectables.DIAMOND);
        AddNewInventoryItem(0, 2, Collectables.IMBUED_DIAMOND);
        AddNewInventoryItem(0, 3, Collectables.EMERALD_SHARD);
        AddNewInventoryItem(0, 4, Collectables.EMERALD);
        AddNewInventoryItem(0, 5, Collectables.IMBUED_EMERALD);
        // Minerals
        AddNewInventoryItem(1, 0, Collectables.RUBY_SHARD);
        AddNewInventoryItem(1, 1, Collectables.RUBY);
        AddNewInventoryItem(1, 2, Collectables.IMBUED_RUBY);
        AddNewInventoryItem(1, 3, Collectables.MANA);
        AddNewInventoryItem(1, 4, Collectables.ADAMANT);
        AddNewInventoryItem(1, 5, Collectables.FLAMESTONE);
        // Plant-based Fuel
        AddNewInventoryItem(2, 0, Collectables.RADIANT_STALK);
        AddNewInventoryItem(2, 1, Collectables.VITAL_TWIG);
        AddNewInventoryItem(2, 2, Collectables.CHARRED_SWITCH);
        AddNewInventoryItem(2, 3, Collectables.SPIRIT_DUST);
        AddNewInventoryItem(2, 4, Collectables.BITUMEN);
        AddNewInventoryItem(2, 5, Collectables.SHIP_FUEL);
        // Top Plants
        AddNewInventoryItem(3, 0, Collectables.RIPE_COB);
        AddNewInventoryItem(3, 1, Collectables.WILD_BULB);
        AddNewInventoryItem(3, 2, Collectables.JUICY_ROOT);
        AddNewInventoryItem(3, 3, Collectables.SQUASH);
        AddNewInventoryItem(3, 4, Collectables.PUFFED_BEANS);
        AddNewInventoryItem(3, 5, Collectables.SCORCHED_PEPPER);
        // Bottom Plants
        AddNewInventoryItem(4, 0, Collectables.BLOODCAP);
        AddNewInventoryItem(4, 1, Collectables.BRINY_MOSS);
        AddNewInventoryItem(4, 2, Collectables.LUCENT_CHERRY);
        AddNewInventoryItem(4, 3, Collectables.PEPPY_ACORN);
        AddNewInventoryItem(4, 4, Collectables.GURGLEWEED);
        AddNewInventoryItem(4, 5, Collectables.RYE);
        // Weirdo Items
        AddNewInventoryItem(5, 0, Collectables.SILKEN_WEB);
        AddNewInventoryItem(5, 1, Collectables.HORIKS_CROWN);
        AddNewInventoryItem(5, 2, Collectables.PUTRID_BILE);
        AddNewInventoryItem(5, 3, Collectables.GOLDEN_SHACKLES);
        AddNewInventoryItem(5, 4, Collectables.NIGHTMARE);
        AddNewInventoryItem(5, 5, Collectables.ANCIENT_SCROLL);
        

        // Set everything's directions
        ConnectAllItemsToEachOther(5, 5);
        // Once the grid exists, slot 0 of tabSelectables is replaced with the first grid cell,
        // DIAMOND_SHARD.
        tabSelectables[0] = items[0].GetComponent<ArgonSelectable>();
        inventoryInitialized = true;
    }

    InventoryItemUI AddNewInventoryItem(int row, int col, Collectables type)
    {
        // The clone is activated explicitly, whatever the active state of the inventoryItem
        // template.
        GameObject newItem = Instantiate(inventoryItem);
        newItem.SetActive(true);
        // Passing false keeps the clone's local layout values, so the anchored position set next
        // is measured inside the grid.
        newItem.transform.SetParent(inventoryGrid.transform, false);
        // Example: row 2, col 3 gives (62.5, -62.5) + (0, -260) + (390, 0) = (452.5, -322.5).
        newItem.GetComponent<RectTransform>().anchoredPosition = baseOffset + row * rowOffset + col * colOffset;
        InventoryItemUI ui = newItem.GetComponent<InventoryItemUI>();
        ui.craftingUI = this;
        ui.type = type;
        ui.row = row;
        ui.col = col;
        // itemIndex is read before the Add, so it equals the cell's index in items.
        ui.itemIndex = items.Count;
        items.Add(ui);
        return ui;
    }

    /// <summary>
    /// Compares every pair of cells (36 × 36 checks) to set up, down, left and right links,
    /// wrapping at the edges. Example: the cell at row 0, col 3 (EMERALD_SHARD) gets up = row 5,
    /// col 3 (GOLDEN_SHACKLES) through the wrap, and down = row 1, col 3 (MANA).
    /// </summary>
    void ConnectAllItemsToEachOther(int maxRow, int maxCol)
    {
        for (int i = 0; i < items.Count; ++i)
        {
            for (int j = 0; j < items.Count; ++j)
            {
                // Connect Up
                if (items[i].row == 0)
                {
                    // Wrap connect top to bottom
                    if (items[j].col == items[i].col && items[j].row == maxRow)
                    {
                        items[i].up = items[j];
                    }
                }
                else
                {
                    // Normal connect up
                    if (items[j].col == items[i].col && items[j].row == items[i].row - 1)
                    {
                        items[i].up = items[j];
                    }
                }
                // Connect Down
                if (items[i].row == maxRow)
                {
                    // Wrap connect bottom to top
                    if (items[j].col == items[i].col && items[j].row == 0)
                    {
                        items[i].down = items[j];
                    }
                }
                else
                {
                    // Normal connect down
                    if (items[j].col == items[i].col && items[j].row == items[i].row + 1)
                    {
                        items[i].down = items[j];
                    }
                }
                // Connect Left
                if (items[i].col == 0)
                {
                    // Wrap connect left to right
                    if (items[j].row == items[i].row && items[j].col == maxCol)
                    {
                        items[i].left = items[j];
                    }
                }
                else
                {
                    // Normal connect left
                    if (items[j].row == items[i].row && items[j].col == items[i].col - 1)
                    {
                        items[i].left = items[j];
                    }
                }
                // Connect Right
                if (items[i].col == maxCol)
                {
                    // Wrap connect right to left
                    if (items[j].row == items[i].row && items[j].col == 0)
                    {
                        items[i].right = items[j];
                    }
                }
                else
                {
                    // Normal connect
                    if (items[j].row == items[i].row && items[j].col == items[i].col + 1)
                    {
                        items[i].right = items[j];
                    }
                }
            }
            // Once linked, each cell starts unhighlighted; SelectInventory highlights one of them
            // later.
            items[i].SetUnSelected();
        }
    }

    /**
     *  Adds every known crafting recipe to the given list.
     */
    void AddAllRecipes(List<CraftingRecipe> recipeList)
    {
        // Gem to home planet exchanges
        recipeList.Add(new CraftingRecipe(SHARDS_PER_GEM, Collectables.DIAMOND_SHARD, DUST_PER_GEM, Collectables.SPIRIT_DUST, 1, Collectables.DIAMOND));
        // Each entry gives the count and type of both ingredients, then the count and type
        // produced; with the defaults, 15 emerald shards and 20 spirit dust make 1 emerald.
        recipeList.Add(new CraftingRecipe(SHARDS_PER_GEM, Collectables.EMERALD_SHARD, DUST_PER_GEM, Collectables.SPIRIT_DUST, 1, Collectables.EMERALD));
        recipeList.Add(new CraftingRecipe(SHARDS_PER_GEM, Collectables.RUBY_SHARD, DUST_PER_GEM, Collectables.SPIRIT_DUST, 1, Collectables.RUBY));
        // Get imbued gems from gems
        recipeList.Add(new CraftingRecipe(1, Collectables.DIAMOND, DUST_TO_IMBUE, Collectables.SPIRIT_DUST, 1, Collectables.IMBUED_DIAMOND));
        recipeList.Add(new CraftingRecipe(1, Collectables.EMERALD, DUST_TO_IMBUE, Collectables.SPIRIT_DUST, 1, Collectables.IMBUED_EMERALD));
        recipeList.Add(new CraftingRecipe(1, Collectables.RUBY, DUST_TO_IMBUE, Collectables.SPIRIT_DUST, 1, Collectables.IMBUED_RUBY));

        // Mines: Mixing green crystals and green gems into adamant
        // Mines: Mixing red crystals and red gems into flamestones
        recipeList.Add(new CraftingRecipe(1, Collectables.EMERALD_SHARD, 5, Collectables.SPIRIT_DUST, 100, Collectables.ADAMANT));
        // Yield rises with the input's tier: a shard gives 100, a gem 200 and an imbued gem 500,
        // for 5, 10 and 15 dust.
        recipeList.Add(new CraftingRecipe(1, Collectables.EMERALD, 10, Collectables.SPIRIT_DUST, 200, Collectables.ADAMANT));
        recipeList.Add(new CraftingRecipe(1, Collectables.IMBUED_EMERALD, 15, Collectables.SPIRIT_DUST, 500, Collectables.ADAMANT));
        recipeList.Add(new CraftingRecipe(1, Collectables.RUBY_SHARD, 5, Collectables.SPIRIT_DUST, 100, Collectables.FLAMESTONE));
        recipeList.Add(new CraftingRecipe(1, Collectables.RUBY, 10, Collectables.SPIRIT_DUST, 200, Collectables.FLAMESTONE));
        recipeList.Add(new CraftingRecipe(1, Collectables.IMBUED_RUBY, 15, Collectables.SPIRIT_DUST, 500, Collectables.FLAMESTONE));

        // Mines: Mixing adamant to obtain a flamestone and vice versa
        recipeList.Add(new CraftingRecipe(100, Collectables.ADAMANT, 10, Collectables.SPIRIT_DUST, 100, Collectables.FLAMESTONE));
        // The two conversions are one-to-one, 100 for 100, so a round trip returns the same amount
        // of adamant and costs 20 dust.
        recipeList.Add(new CraftingRecipe(100, Collectables.FLAMESTONE, 10, Collectables.SPIRIT_DUST, 100, Collectables.ADAMANT));

        // Fuel farm: Mixing fuel remnants and spirit dust into SHIP_FUEL
        recipeList.Add(new CraftingRecipe(COAL_IN_FUEL, Collectables.BITUMEN, DUST_IN_FUEL, Collectables.SPIRIT_DUST, 1, Collectables.SHIP_FUEL));

        // Break down gems
        recipeList.Add(new CraftingRecipe(1, Collectables.DIAMOND_SHARD, 1, Collectables.BITUMEN, DUST_FROM_SHARD, Collectables.SPIRIT_DUST));
        // Shards break down with 1 bitumen into 5 dust each, and full gems with 3 bitumen into 10
        // dust each.
        recipeList.Add(new CraftingRecipe(1, Collectables.EMERALD_SHARD, 1, Collectables.BITUMEN, DUST_FROM_SHARD, Collectables.SPIRIT_DUST));
        recipeList.Add(new CraftingRecipe(1, Collectables.RUBY_SHARD, 1, Collectables.BITUMEN, DUST_FROM_SHARD, Collectables.SPIRIT_DUST));
        recipeList.Add(new CraftingRecipe(1, Collectables.DIAMOND, 3, Collectables.BITUMEN, DUST_FROM_GEM, Collectables.SPIRIT_DUST));
        recipeList.Add(new CraftingRecipe(1, Collectables.EMERALD, 3, Collectables.BITUMEN, DUST_FROM_GEM, Collectables.SPIRIT_DUST));
        recipeList.Add(new CraftingRecipe(1, Collectables.RUBY, 3, Collectables.BITUMEN, DUST_FROM_GEM, Collectables.SPIRIT_DUST));
        
        // Gurgleweed into nightmare
        recipeList.Add(new CraftingRecipe(5, Collectables.GURGLEWEED, 40, Collectables.SPIRIT_DUST, 1, Collectables.NIGHTMARE));
    }

    private void OnEnable()
    {
        // Resetting the timer makes Update ignore input for 0.05 s after opening; SelectInventory
        // also builds the grid on the first open, through ReloadInventory, before MoveTabs runs.
        timeActive = 0;
        SelectInventory();
        MoveTabs();
    }

    private void Update()
    {
        timeActive += Time.deltaTime;
        if (timeActive < 0.05f)
        {
            return;
        }
        if (inventorySelected)
        {
            // Select the clicked item
            if (input.mouseMoved)
            {
                // The first cell under the pointer wins. Every cell is cleared before it is
                // highlighted, so only one stays lit; a pointer over no cell leaves the highlight
                // unchanged.
                for (int i = 0; i < items.Count; ++i)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(items[i].rectTransform, input.mousePosition))
                    {
                        // Deselect everything else
                        for (int j = 0; j < items.Count; ++j)
                        {
                            items[j].SetUnSelected();
                        }
                        items[i].SetSelected();
                        break;
                    }
                }
            }
            // Unscaled time keeps this counting even when Time.timeScale is 0.
            timeInventorySelected += Time.unscaledDeltaTime;
            // The crafting toggle closes the screen at once, but cancel needs 0.2 s of inventory
            // focus since the last SelectInventory.
            if (input.openCraftingPress || (inventorySelected && input.cancelPress && timeInventorySelected > 0.2f))
            {
                ExitCrafting();
                // Returning here skips the tab handling below in the same frame as the exit.
                return;
            }
        }
        // Back and forth on crafting menu
        if (input.leftButtonPress)
        {
            // Tab switching runs whichever mode has focus.
            NextTab(-1);
        }
        else if (input.rightButtonPress)
        {
            NextTab(1);
        }
    }

    /// <summary>
    /// Any negative tab becomes 2 and the rest wrap by modulo; with three panels, -4 gives 2 and 4
    /// gives 1.
    /// </summary>
    public void SetTab(int tab)
    {
        currentTab = tab;
        if (currentTab < 0)
        {
            currentTab = 2;
        }
        currentTab = currentTab % tabPanels.Length;
        MoveTabs();
    }

    /// <summary>
    /// Steps the tab with wrapping; with three panels, 2 + 1 = 3 becomes 0, and 0 - 1 = -1 becomes
    /// 2.
    /// </summary>
    public void NextTab(int move)
    {
        currentTab += move;
        if (currentTab < 0)
        {
            currentTab = 2;
        }
        currentTab = currentTab % tabPanels.Length;
        MoveTabs();
    }

    /// <summary>
    /// Shows only the current panel, turns off the click button on the current title so it can't be
    /// clicked again, and gives it the selected colour.
    /// </summary>
    public void MoveTabs()
    {
        for (int i = 0; i < tabPanels.Length; ++i)
        {
            tabPanels[i].SetActive(i == currentTab);
        }
        for (int i = 0; i < tabTitles.Length; ++i)
        {
            (tabTitles[i].GetComponent<ArgonClickableButton>()).enabled = (i != currentTab);
            tabTitles[i].color = (i == currentTab) ? selectedListColor : Color.white;
        }
        // Each tab starts from the inventory's full selection setup, as the screen does on opening,
        // so leaving the recipe list for another tab still lets cancel close the screen.
        SelectInventory();
        // Tabs other than 0 then move the selection onto their own selectable, on top of the
        // inventory selectable that SelectInventory pushed.
        if (currentTab != 0)
        {
            selectionManager.SetCurrentSelection(tabSelectables[currentTab]);
        }
    }

    /// <summary>
    /// Builds the grid if needed, then gives each cell its current resource; with no local
    /// inventory registered the cells keep their old state.
    /// </summary>
    public void ReloadInventory()
    {
        InitInventory();
        PlayerInventory inventory = LocalPlayerRegistry.instance.inventory;
        if (!inventory)
        {
            return;
        }

        // Load all resources
        for (int i = 0; i < items.Count; ++i)
        {
            // For now, just set the inventory item
            items[i].SetResource(this, inventory.GetResource(items[i].type));
        }
    }

    /// <summary>
    /// The list is cleared before the inventory check, so a missing inventory, or a type with no
    /// key in recipes, leaves it empty.
    /// </summary>
    public void ReloadRecipes(PlayerResource resource)
    {
        // Get rid of all current recipes
        recipeList.ClearItems();

        // Load all recipes this resource is associated with
        PlayerInventory inventory = LocalPlayerRegistry.instance.inventory;
        if (!inventory)
        {
            return;
        }
        if (recipes.ContainsKey(resource.type))
        {
            for (int i = 0; i < recipes[resource.type].Count; ++i)
            {
                CraftingRecipe recipe = recipes[resource.type][i];
                // Each row shows the three icons with "x" counts; the first diamond recipe reads
                // x15, x20 and x1.
                GameObject newItem = recipeList.AddItem().gameObject;
                RecipeItem recipeItem = newItem.GetComponent<RecipeItem>();
                recipeItem.inputAIcon.sprite = inventory.GetIcon(recipe.a);
                recipeItem.inputALabelText.text = "x" + recipe.amountA.ToString();
                recipeItem.inputBIcon.sprite = inventory.GetIcon(recipe.b);
                recipeItem.inputBLabelText.text = "x" + recipe.amountB.ToString();
                recipeItem.outputIcon.sprite = inventory.GetIcon(recipe.output);
                recipeItem.outputText.text = "x" + recipe.amountOut.ToString();
                recipeItem.SetRecipe(this, recipe);
            }
            // Select the first recipe
            recipeList.SetSelection(0, true);
            // Selecting row 0 and scrolling instantly brings the list to its top, and DeselectAll
            // then clears the highlight, so no row looks chosen until StartCrafting selects row 0
            // again.
            recipeList.ScrollInstantly();
            recipeList.DeselectAll();
        }
    }

    /// <summary>
    /// Takes the recipe of the row the list has selected, so some row must be selected when this is
    /// called.
    /// </summary>
    public void CraftCurrentRecipe()
    {
        CraftingRecipe recipe = recipeList.GetSelectedItem().gameObject.GetComponent<RecipeItem>().recipe;
        TryBuildRecipe(recipe);
    }

    /// <summary>
    /// A recipe that fails CanBeBuilt only plays the cancel clip at half volume and leaves every
    /// view unchanged.
    /// </summary>
    public void TryBuildRecipe(CraftingRecipe recipe)
    {
        if (!recipe.CanBeBuilt())
        {
            source.PlayOneShot(cancelItemClip, 0.5f);
            return;
        }
        AskToCraftRecipe(recipe);
    }

    /// <summary>
    /// Stores the recipe for CraftRecipe, hides the tabs and the crafting view, and pushes the
    /// confirm selectable; ExitCraftingConfirmation reverses each of these steps.
    /// </summary>
    public void AskToCraftRecipe(CraftingRecipe recipe)
    {
        source.PlayOneShot(confirmClip);
        selectedRecipe = recipe;
        tabsPanel.SetActive(false);
        craftingView.SetActive(false);
        confirmView.SetActive(true);
        selectionManager.PushSelectionOntoStack(confirmCraftingSelectable);

        confirmRecipeText.text = "Craft " + recipe.GetOuputMessage() + "?";
        confirmCostText.text = recipe.GetCostMessage();
    }

    /// <summary>
    /// Pops the selectable that AskToCraftRecipe pushed, so each call must pair with one
    /// AskToCraftRecipe.
    /// </summary>
    public void ExitCraftingConfirmation()
    {
        confirmView.SetActive(false);
        tabsPanel.SetActive(true);
        craftingView.SetActive(true);
        selectionManager.PopSelectionStack();
    }

    /// <summary>
    /// Acts on selectedRecipe. Both amounts are checked before anything is consumed, so neither
    /// input is spent unless both are there. Example: 15 diamond shards and 20 dust are drained, 1
    /// diamond is added and a "Crafted 1 " notice with the diamond's label is shown.
    /// </summary>
    public void CraftRecipe()
    {
        // Actually consume materials
        PlayerInventory inventory = LocalPlayerRegistry.instance.inventory;
        bool haveA = inventory.GetResourceAmount(selectedRecipe.a) >= selectedRecipe.amountA;
        bool haveB = inventory.GetResourceAmount(selectedRecipe.b) >= selectedRecipe.amountB;
        if (haveA && haveB)
        {
            // Drain input A...
            inventory.ConsumeResourceIfEnough(selectedRecipe.a, selectedRecipe.amountA);
            // ...input B...
            inventory.ConsumeResourceIfEnough(selectedRecipe.b, selectedRecipe.amountB);
            // ...and output
            inventory.GainResource(selectedRecipe.output, selectedRecipe.amountOut);
            HUDNotifications.instance.AddMessage("Crafted " + selectedRecipe.amountOut.ToString() + " " + inventory.GetLabel(selectedRecipe.output), inventory.GetIcon(selectedRecipe.output), true);
        }

        // The confirm selection is popped by ExitCraftingConfirmation before SelectInventory
        // pushes the inventory selectable, and the grid reload comes first so the new counts are
        // shown.
        source.PlayOneShot(craftedItemClip, 1f);
        ReloadInventory();
        ExitCraftingConfirmation();
        SelectInventory();
    }

    /**
     *  Consumes one unit of a resource by having the player eat it.
     */
    public void ConsumeResource(PlayerResource resource)
    {
        // Returns with nothing changed when there is no inventory or player, or when none of the
        // resource is held; one unit is removed only after EatItem reports success, and the grid
        // is then reloaded to show the new count.
        PlayerInventory inventory = LocalPlayerRegistry.instance.inventory;
        if (!inventory)
        {
            return;
        }
        FPSPlayer player = LocalPlayerRegistry.instance.player;
        if (!player)
        {
            return;
        }
        if (inventory.GetResourceAmount(resource.type) <= 0)
        {
            // Tried to consume a resource the player doesn't have
            return;
        }
        bool success = player.EatItem(resource);
        if (success)
        {
            source.PlayOneShot(eatItemClip, 1f);
            inventory.ConsumeResourceIfEnough(resource.type, 1);
            ReloadInventory();
        }
    }

    /// <summary>
    /// Gives the grid focus: resets the cancel timer, dims the recipe list, re-enables the cells,
    /// highlights lastSelectedItem, pushes the inventory selectable and locks recipe scrolling.
    /// OnEnable, MoveTabs and CraftRecipe all call it.
    /// </summary>
    public void SelectInventory()
    {
        tabsPanel.SetActive(true);
        craftingView.SetActive(true);
        confirmView.SetActive(false);
        inventorySelected = true;
        timeInventorySelected = 0f;
        recipeCanvas.alpha = 0.25f;
        inventoryCanvas.alpha = 1f;
        // The reload comes before the loop because it builds items on the first open.
        ReloadInventory();

        // Enable all items to be selected
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].enabled = true;
        }

        // Only the remembered cell is highlighted here; the other cells keep their current state.
        items[lastSelectedItem].SetSelected();

        selectionManager.PushSelectionOntoStack(inventorySelectable);
        recipeList.canScroll = false;
        recipeList.DeselectAll();
        recipeBG.color = deselectedListColor;
        recipeTitle.color = Color.white;
        craftingButtons.SetActive(false);
    }

    /// <summary>
    /// The inverse of SelectInventory: the grid is dimmed and its cells disabled, and the recipe
    /// list becomes scrollable with row 0 selected.
    /// </summary>
    public void StartCrafting()
    {
        inventorySelected = false;
        recipeCanvas.alpha = 1f;
        inventoryCanvas.alpha = 0.25f;

        // Disallow doing things on items
        for (int i = 0; i < items.Count; ++i)
        {
            items[i].enabled = false;
        }

        craftingButtons.SetActive(true);
        // The recipe selectable is pushed only when it is not already selected.
        if (!recipeSelectable.isSelected)
        {
            selectionManager.PushSelectionOntoStack(recipeSelectable);
        }
        recipeList.canScroll = true;
        recipeList.SetSelection(0, true);
        recipeBG.color = selectedListColor;
        recipeTitle.color = selectedListColor;
    }

    /// <summary>
    /// Returns 0 for types with no key; for example SHIP_FUEL, which is only produced, gives 0, and
    /// BITUMEN gives 7 (the fuel recipe and six breakdowns).
    /// </summary>
    public int GetNumRecipes(Collectables type)
    {
        if (!recipes.ContainsKey(type))
        {
            return 0;
        }
        return recipes[type].Count;
    }

    /// <summary>
    /// The use prompt appears only when canCraft is true; the warning goes both to the instruction
    /// line and to the coloured craft warning.
    /// </summary>
    public void SetCraftingInstructions(string actionLabel, string warning, Color color, bool canCraft)
    {
        useInstruction.SetActive(canCraft);
        cancelInstruction.SetActive(true);
        useText.SetLabel(actionLabel);
        cancelText.SetLabel("Cancel Crafting");
        instructionsText.text = warning;
        craftWarningText.text = warning;
        craftWarningText.color = color;
    }

    /// <summary>
    /// Unlike the crafting version, leaves craftWarningText as it is.
    /// </summary>
    public void SetInventoryInstructions(string actionLabel, string warning, bool useable)
    {
        useInstruction.SetActive(useable);
        cancelInstruction.SetActive(true);
        useText.SetLabel(actionLabel);
        cancelText.SetLabel("Back to Game");
        instructionsText.text = warning;
    }

    public void SetDescription(string text)
    {
        description.text = text;
    }

    public void SetItemLabel(string text)
    {
        itemLabel.text = text;
    }

    /// <summary>
    /// Matches by reference identity and returns -1 when no row holds the recipe; the local items
    /// hides the grid field of the same name.
    /// </summary>
    int GetIndexOfRecipeItem(CraftingRecipe recipe)
    {
        List<ArgonScrollListItem> items = recipeList.GetItems();
        for (int i = 0; i < items.Count; ++i)
        {
            if (ReferenceEquals(recipe, items[i].gameObject.GetComponent<RecipeItem>().recipe))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Closing is handed to ArgonMain's crafting state.
    /// </summary>
    public void ExitCrafting()
    {
        ArgonMain.instance.SetCraftingState(false);
    }
}
