using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The food plants TerrainPrefabManager seeds, by prefab name, and what each gives.
		/// </summary>
		static readonly (string prefab, Collectables type)[] itemPlants =
		{
			("ripe_cob_prefab", Collectables.RIPE_COB), ("squash_prefab", Collectables.SQUASH),
			("wild_bulb_prefab", Collectables.WILD_BULB), ("puffed_beans_prefab", Collectables.PUFFED_BEANS),
			("scorched_peppers_prefab", Collectables.SCORCHED_PEPPER), ("peppy_acorn_prefab", Collectables.PEPPY_ACORN),
			("blood_cap_prefab", Collectables.BLOODCAP), ("briny_moss_prefab", Collectables.BRINY_MOSS),
			("gurgleweed_prefab", Collectables.GURGLEWEED),
		};

		/// <summary>
		/// The pooled pickups (shards, gems, spirit dust, wands) and what each gives.
		/// </summary>
		static readonly (PooledType pool, Collectables type)[] itemPickups =
		{
			(PooledType.DIAMOND_SHARD, Collectables.DIAMOND_SHARD), (PooledType.EMERALD_SHARD, Collectables.EMERALD_SHARD),
			(PooledType.RUBY_SHARD, Collectables.RUBY_SHARD), (PooledType.DIAMOND_GEMSTONE, Collectables.DIAMOND),
			(PooledType.EMERALD_GEMSTONE, Collectables.EMERALD), (PooledType.RUBY_GEMSTONE, Collectables.RUBY),
			(PooledType.SPIRIT_DUST, Collectables.SPIRIT_DUST), (PooledType.VITAL_TWIG, Collectables.VITAL_TWIG),
			(PooledType.CHARRED_SWITCH, Collectables.CHARRED_SWITCH),
		};

		/// <summary>
		/// Items in procedural_level: the pooled pickups and chests, the food plants, the treasure
		/// spawner, the HUD's item counts and the crafting screen in ArgonMain's crafting panel.
		/// </summary>
		static void LevelItems(ArgonMain main, ObjectPool pool)
		{
			GameObject drop = Make("ItemDrop");
			drop.AddComponent<ItemDrop>();
			pool.templates = pool.templates.Concat(itemPickups.Select(p => ItemPool(p.pool, ItemPickup(p.pool.ToString(), p.type, InteractionType.COLLECT, p.pool))))
				.Append(ItemPool(PooledType.ITEMDROP, drop))
				.Append(ItemPool(PooledType.TREASURE_CHEST, ItemChest())).ToArray();
			foreach (var plant in itemPlants)
			{
				GameObject go = ItemPickup(plant.prefab, plant.type, InteractionType.COLLECT_OR_USE, null);
				Engine.MakePrefab(go);
				Resources.Register("terrain_prefabs/static/" + plant.prefab, go);
			}
			Make("TreasureSpawner").AddComponent<TreasureSpawner>();
			foreach (var count in new[] { ("SpiritDust", Collectables.SPIRIT_DUST), ("Bitumen", Collectables.BITUMEN), ("ShipFuel", Collectables.SHIP_FUEL) })
			{
				GameObject text = LevelText(count.Item1, main.hudPanel.transform, "").gameObject;
				text.AddComponent<AnimatedNumerals>();
				text.AddComponent<CollectableAmountText>().type = count.Item2;
			}
			LevelCrafting(main);
		}

		/// <summary>
		/// A pickup that is collected (F) or, when it can be used, eaten (E); pooled ones fall and
		/// land on the terrain.
		/// </summary>
		static GameObject ItemPickup(string name, Collectables type, InteractionType how, PooledType? pooled)
		{
			GameObject go = Make(name);
			CollectableItem item = go.AddComponent<CollectableItem>();
			item.type = type;
			item.collectedClip = new AudioClip();
			InteractableItem interactable = go.AddComponent<InteractableItem>();
			interactable.interactionType = how;
			interactable.interactionEvent.AddListener(item.CollectItem);
			interactable.useEvent.AddListener(item.ConsumeItem);
			if (pooled != null)
			{
				item.isPooled = true;
				item.poolType = pooled.Value;
				go.AddComponent<Rigidbody>();
				go.AddComponent<SphereCollider>().radius = 0.25f;
				go.AddComponent<TerrainCollisionGenerator>();
			}
			return go;
		}

		/// <summary>
		/// A pool template, kept inactive so the clone wakes when handed out.
		/// </summary>
		static ObjectPool.PoolTemplate ItemPool(PooledType type, GameObject go)
		{
			go.SetActive(false);
			Engine.MakePrefab(go);
			return new ObjectPool.PoolTemplate { type = type, prefab = go };
		}

		/// <summary>
		/// The chest under the wrapper the pool takes back: used (E), it opens and sprays its loot.
		/// </summary>
		static GameObject ItemChest()
		{
			GameObject wrapper = Make("TreasureChest");
			TreasureChest chest = Make("Chest", wrapper.transform).AddComponent<TreasureChest>();
			chest.animator = chest.gameObject.AddComponent<Animator>();
			chest.openClip = new AudioClip();
			chest.gameObject.AddComponent<BoxCollider>();
			chest.loot = chest.gameObject.AddComponent<SprayLoot>();
			chest.loot.bundle = LootBundle.CUSTOM;
			chest.deathEffect = Make("DeathEffect", chest.transform);
			chest.deathEffect.SetActive(false);
			InteractableItem open = chest.gameObject.AddComponent<InteractableItem>();
			open.interactionType = InteractionType.USE;
			open.popUpMessage = "Open the chest";
			open.useEvent.AddListener(chest.OpenChest);
			return wrapper;
		}

		/// <summary>
		/// The crafting screen: the tab bar, the inventory tab (grid, item text, recipe list,
		/// instructions, craft confirmation), the spell book tab's panel and the gem tab, whose
		/// GemCrafting shares the screen's selection manager.
		/// </summary>
		static void LevelCrafting(ArgonMain main)
		{
			// nothing in src opens GemCrafting: it sits on the panel, sharing the selection manager (its
			// Awake reads it), and is readied as the screen opens on the inventory, so it wakes first
			GameObject panel = main.craftingPanel;
			GemCrafting gems = panel.AddComponent<GemCrafting>();
			ArgonSelectionManager manager = panel.AddComponent<ArgonSelectionManager>();
			CraftingUI ui = panel.AddComponent<CraftingUI>();
			ui.selectionManager = manager;
			ui.selectedListColor = new Color(1f, 0.682f, 0f);
			ui.deselectedListColor = Color.grey;
			ui.confirmClip = ui.cancelItemClip = ui.craftedItemClip = ui.eatItemClip = new AudioClip();

			ui.tabsPanel = UI("Tabs", panel.transform);
			string[] titles = { "Inventory", "Spell Book", "Gems" };
			ui.tabTitles = new TextMeshProUGUI[3];
			ui.tabPanels = new GameObject[3];
			ui.tabSelectables = new ArgonSelectable[3];
			for (int i = 0; i < 3; i++)
			{
				int tab = i;
				ui.tabTitles[i] = LevelText(titles[i].Replace(" ", "") + "Tab", ui.tabsPanel.transform, titles[i]);
				ui.tabTitles[i].gameObject.AddComponent<ArgonClickableButton>().onClick.AddListener(() => ui.SetTab(tab));
				ui.tabPanels[i] = UI(titles[i].Replace(" ", "") + "Panel", panel.transform);
			}
			// the spell book's part fills tab 1
			ui.tabSelectables[1] = ui.tabPanels[1].AddComponent<ArgonSelectable>();

			// the inventory tab
			ui.craftingView = UI("CraftingView", ui.tabPanels[0].transform);
			GameObject inventory = UI("Inventory", ui.craftingView.transform);
			ui.inventoryCanvas = inventory.AddComponent<CanvasGroup>();
			ui.inventorySelectable = inventory.AddComponent<ArgonSelectable>();
			ui.inventorySelectable.onSelect.AddListener(gems.ShowCraftingUI);
			manager.firstSelected = ui.inventorySelectable;
			ui.inventoryGrid = UI("Grid", inventory.transform);
			ui.inventoryItem = ItemCell();
			ui.itemLabel = LevelText("ItemLabel", ui.craftingView.transform, "");
			ui.description = LevelText("Description", ui.craftingView.transform, "");

			GameObject recipes = UI("Recipes", ui.craftingView.transform);
			ui.recipeCanvas = recipes.AddComponent<CanvasGroup>();
			ui.recipeSelectable = recipes.AddComponent<ArgonSelectable>();
			ui.recipeBG = recipes.AddComponent<Image>();
			ui.recipeTitle = LevelText("RecipeTitle", recipes.transform, "Recipes");
			ui.recipeList = UI("RecipeList", recipes.transform).AddComponent<ArgonScrollList>();
			ui.recipeList.maskTransform = ui.recipeList.GetComponent<RectTransform>();
			ui.recipeList.itemContainer = UI("Items", ui.recipeList.transform).GetComponent<RectTransform>();
			ui.recipeList.itemPrefab = ItemRecipeRow();
			ui.recipeList.selectedColor = ui.selectedListColor;
			ui.recipeList.deselectedColor = Color.white;
			ui.craftWarningText = LevelText("CraftWarning", recipes.transform, "");
			ui.craftingButtons = UI("CraftingButtons", recipes.transform);

			GameObject instructions = UI("Instructions", ui.craftingView.transform);
			ui.useText = ItemInstruction("UseInstruction", instructions.transform, "Use", "Use");
			ui.useInstruction = ui.useText.gameObject;
			ui.cancelText = ItemInstruction("CancelInstruction", instructions.transform, "Cancel", "Back to Game");
			ui.cancelInstruction = ui.cancelText.gameObject;
			ui.instructionsText = LevelText("InstructionsText", instructions.transform, "");

			ui.confirmView = UI("ConfirmView", ui.tabPanels[0].transform);
			ui.confirmRecipeText = LevelText("ConfirmRecipe", ui.confirmView.transform, "");
			ui.confirmCostText = LevelText("ConfirmCost", ui.confirmView.transform, "");
			ui.confirmCraftingSelectable = LevelText("ConfirmCraftButton", ui.confirmView.transform, "Craft").gameObject.AddComponent<ArgonSelectable>();
			ui.confirmCraftingSelectable.onClick.AddListener(ui.CraftRecipe);
			ui.confirmCraftingSelectable.onCancel.AddListener(ui.ExitCraftingConfirmation);
			ui.confirmView.SetActive(false);

			// the gem tab: the buttons of the nine gems, three a row, each opening its two options
			Transform gemPanel = ui.tabPanels[2].transform;
			gems.craftingUI = ui.tabPanels[2];
			gems.assignmentUI = ui.tabPanels[1];
			gems.firstSelectedAssignment = ui.tabSelectables[1];
			gems.hud = main.hudPanel;
			gems.blurCamera = main.blur.gameObject;
			gems.spiritDustNumeral = LevelText("SpiritDust", gemPanel, "").gameObject.AddComponent<AnimatedNumerals>();
			Collectables[] gemTypes =
			{
				Collectables.DIAMOND_SHARD, Collectables.DIAMOND, Collectables.IMBUED_DIAMOND,
				Collectables.EMERALD_SHARD, Collectables.EMERALD, Collectables.IMBUED_EMERALD,
				Collectables.RUBY_SHARD, Collectables.RUBY, Collectables.IMBUED_RUBY,
			};
			ArgonSelectable[] buttons = gemTypes.Select(type => ItemGemButton(type, gemPanel)).ToArray();
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].left = buttons[i % 3 == 0 ? i + 2 : i - 1];
				buttons[i].right = buttons[i % 3 == 2 ? i - 2 : i + 1];
				buttons[i].up = buttons[(i + 6) % 9];
				buttons[i].down = buttons[(i + 3) % 9];
			}
			gems.firstSelectedCrafting = ui.tabSelectables[2] = buttons[0];
			TextMeshProUGUI errors = LevelText("Errors", gemPanel, "");
			errors.gameObject.AddComponent<CraftingErrors>().text = errors;
		}

		/// <summary>
		/// The inventory grid's cell template: its icon and amount, and the outline shown while selected.
		/// </summary>
		static GameObject ItemCell()
		{
			TextMeshProUGUI amount = LevelText("InventoryItem", null, "");
			GameObject go = amount.gameObject;
			InventoryItemUI cell = go.AddComponent<InventoryItemUI>();
			go.AddComponent<ArgonSelectable>();
			cell.amountText = amount;
			cell.icon = go.AddComponent<Image>();
			cell.outline = UI("Outline", go.transform);
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// A recipe row template: two inputs and the output, each an icon and an amount.
		/// </summary>
		static GameObject ItemRecipeRow()
		{
			GameObject go = UI("Recipe", null);
			RecipeItem row = go.AddComponent<RecipeItem>();
			row.bg = go.AddComponent<Image>();
			row.bgSelectedColor = Color.white;
			row.bgDeselectedColor = Color.grey;
			row.yesOutline = UI("CanCraft", go.transform);
			row.noOutline = UI("CannotCraft", go.transform);
			row.inputALabelText = LevelText("InputA", go.transform, "");
			row.inputAIcon = Make("Icon", row.inputALabelText.transform).AddComponent<Image>();
			row.inputBLabelText = LevelText("InputB", go.transform, "");
			row.inputBIcon = Make("Icon", row.inputBLabelText.transform).AddComponent<Image>();
			row.outputText = LevelText("Output", go.transform, "");
			row.outputIcon = Make("Icon", row.outputText.transform).AddComponent<Image>();
			Engine.MakePrefab(go);
			return go;
		}

		/// <summary>
		/// A footer instruction: the action's key and what it does.
		/// </summary>
		static ArgonInstructionText ItemInstruction(string name, Transform parent, string action, string label)
		{
			ArgonInstructionText instruction = UI(name, parent).AddComponent<ArgonInstructionText>();
			instruction.actionName = action;
			instruction.actionDesc = label;
			instruction.descText = LevelText("Label", instruction.transform, "");
			instruction.keyboardText = LevelText("Key", instruction.transform, "");
			instruction.joystickText = LevelText("Button", instruction.transform, "");
			return instruction;
		}

		/// <summary>
		/// A gem's button showing its count, with its two options (merge or imbue or apply, and crush).
		/// </summary>
		static ArgonSelectable ItemGemButton(Collectables type, Transform parent)
		{
			GameObject go = LevelText(string.Concat(type.ToString().Split('_').Select(w => w[0] + w.Substring(1).ToLower())), parent, "").gameObject;
			go.AddComponent<AnimatedNumerals>();
			GemUIButton button = go.AddComponent<GemUIButton>();
			button.gemType = type;
			button.anim = UI("Gem", go.transform).AddComponent<ProceduralAnim>();
			button.anim.speed = 0f;
			button.gemOptions = UI("Options", go.transform).transform;
			ArgonSelectable selectable = go.AddComponent<ArgonSelectable>();
			selectable.onSelect.AddListener(button.OnSelect);
			selectable.onDeselect.AddListener(button.OnDeselect);
			selectable.onClick.AddListener(button.OnClick);
			ArgonSelectable[] options = new ArgonSelectable[2];
			for (int i = 0; i < 2; i++)
			{
				GemOptionButton option = LevelText("Option" + (i + 1), button.gemOptions, "").gameObject.AddComponent<GemOptionButton>();
				options[i] = option.gameObject.AddComponent<ArgonSelectable>();
				options[i].onClick.AddListener(option.OnClick);
				options[i].onCancel.AddListener(option.Cancel);
			}
			options[0].down = options[0].up = options[1];
			options[1].down = options[1].up = options[0];
			button.gemOptions.gameObject.SetActive(false);
			return selectable;
		}
	}
}
