/*
 * Runs a gem-crafting overlay that crushes gems into spirit dust, merges shards into gems and
 * imbues gems, and publishes itself through a static instance that option buttons call into.
 * ShowCraftingUI must run before Update, because it fetches the inventory that Update and each
 * action read; it also blurs the scene, hides the HUD and holds the player stationary. Each action
 * checks amounts first and reports any shortfall through CraftingErrors without changing the
 * inventory. A 0.5-second timer gates both Deactivate and the restore in OnDisable.
 */
using UnityEngine;

public class GemCrafting : MonoBehaviour 
{
	/**
	 *	Global so that the buttons can communicate.
	 */
	public static GemCrafting instance;

	public GameObject craftingUI;
	public GameObject assignmentUI;
	public ArgonSelectable firstSelectedCrafting;
	public ArgonSelectable firstSelectedAssignment;

	[Header("Other Components")]
	public GameObject hud;
	public GameObject blurCamera;
	public ArgonSelectionManager selectionManager;

	[Header("Inventory Amounts")]
	public AnimatedNumerals spiritDustNumeral;

	private UnityStandardAssets.ImageEffects.BlurOptimized blur;
	private float timeSinceActive;

	private PlayerInventory inventory;

	[Header("Crafting Amounts")]
	public int dustCostToImbue = 100;
	public int dustFromShard = 25;
	public int dustFromGem = 50;
	public int dustFromImbued = 100;
	public int shardsPerGem = 25;

	void Awake()
	{
		instance = this;
		blur = blurCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
		selectionManager = GetComponent<ArgonSelectionManager>();
		craftingUI.SetActive(false);
		assignmentUI.SetActive(false);
	}

	void OnDisable()
	{
		// Blur, movement lock and HUD are restored only if the overlay was up for more than 0.5 s;
		// disabled sooner, they stay as ShowCraftingUI set them.
		if (timeSinceActive > 0.5f)
		{
			blur.enabled = false;
            ArgonMain.instance.forceStationary = false;
			hud.SetActive(true);
		}
	}

	void Update()
	{
		timeSinceActive += Time.deltaTime;
		spiritDustNumeral.UpdateValue(inventory.GetResourceAmount(Collectables.SPIRIT_DUST));
	}

	public void ShowCraftingUI()
	{
		inventory = LocalPlayerRegistry.instance.inventory;
		blur.enabled = true;
        ArgonMain.instance.forceStationary = true;
		hud.SetActive(false);
		timeSinceActive = 0f;
	}

	public void Deactivate()
	{
		if (timeSinceActive > 0.5f)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Dust yield depends on tier, with defaults of 25 per shard, 50 per gem and 100 per imbued
	/// gem; the type is checked first so the error message names the right tier.
	/// </summary>
	public void Crush(Collectables gemType)
	{
		int gemAmt = inventory.GetResourceAmount(gemType);
		int dustMade = 0;
		if (gemType == Collectables.EMERALD_SHARD || gemType == Collectables.RUBY_SHARD || gemType == Collectables.DIAMOND_SHARD)
		{
			dustMade = dustFromShard;
			if (gemAmt < 1)
			{
				CraftingErrors.instance.AddError("Requires 1 Shard!");
				return;
			}
		}
		else if (gemType == Collectables.EMERALD || gemType == Collectables.RUBY || gemType == Collectables.DIAMOND)
		{
			dustMade = dustFromGem;
			if (gemAmt < 1)
			{
				CraftingErrors.instance.AddError("Requires 1 Gem!");
				return;
			}
		}
		else if (gemType == Collectables.IMBUED_EMERALD || gemType == Collectables.IMBUED_RUBY || gemType == Collectables.IMBUED_DIAMOND)
		{
			dustMade = dustFromImbued;
			if (gemAmt < 1)
			{
				CraftingErrors.instance.AddError("Requires 1 Imbued Gem!");
				return;
			}
		}
		inventory.ConsumeResourceIfEnough(gemType, 1);
		inventory.GainResource(Collectables.SPIRIT_DUST, dustMade);
	}

	public void MergeShards(Collectables shard)
	{
		Collectables gemType;
		// A shard other than emerald or ruby maps to diamond.
		if (shard == Collectables.EMERALD_SHARD)
		{
			gemType = Collectables.EMERALD;
		}
		else if (shard == Collectables.RUBY_SHARD)
		{
			gemType = Collectables.RUBY;
		}
		else
		{
			gemType = Collectables.DIAMOND;
		}

		int shardAmt = inventory.GetResourceAmount(shard);
		if (shardAmt < shardsPerGem)
		{
			CraftingErrors.instance.AddError("Requires " + shardsPerGem + " Shards!");
			return;
		}
		inventory.ConsumeResourceIfEnough(shard, shardsPerGem);
		inventory.GainResource(gemType, 1);
	}

	public void ImbueGem(Collectables gem)
	{
		Collectables imbued;
		if (gem == Collectables.EMERALD)
		{
			imbued = Collectables.IMBUED_EMERALD;
		}
		else if (gem == Collectables.RUBY)
		{
			imbued = Collectables.IMBUED_RUBY;
		}
		else
		{
			imbued = Collectables.IMBUED_DIAMOND;
		}

		int gemAmt = inventory.GetResourceAmount(gem);
		if (gemAmt < 1)
		{
			CraftingErrors.instance.AddError("Requires 1 Gem!");
			return;
		}
		// Both checks pass before anything is consumed, so a missing gem or a dust shortfall
		// leaves the inventory unchanged; 1 ruby with 80 dust fails on dust at the default cost of
		// 100.
		int dust = inventory.GetResourceAmount(Collectables.SPIRIT_DUST);
		if (dust < dustCostToImbue)
		{
			CraftingErrors.instance.AddError("Requires " + dustCostToImbue + " Spirit Dust!");
			return;
		}
		inventory.ConsumeResourceIfEnough(Collectables.SPIRIT_DUST, dustCostToImbue);
		inventory.ConsumeResourceIfEnough(gem, 1);
		inventory.GainResource(imbued, 1);
	}

    public void ShowGemAssignment()
    {
        // Switching panels also moves the selection to the first selectable of the panel being
        // shown.
        assignmentUI.SetActive(true);
		selectionManager.SetCurrentSelection(firstSelectedAssignment);
        craftingUI.SetActive(false);
    }

	public void ShowGemCrafting()
	{
		craftingUI.SetActive(true);
		selectionManager.SetCurrentSelection(firstSelectedCrafting);
		assignmentUI.SetActive(false);
	}
}
