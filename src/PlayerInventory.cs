/*
 * Stores the player's item counts and statistics counters, with one PlayerResource for each
 * registered Collectables value. Every change to an amount is written straight to SaveLoad under
 * that resource's own key. PlayerInventory.Awake builds and registers all resources, so
 * SaveLoad.instance must already exist, because each constructor reads its saved amount. Gains go
 * through GainResource, which adds with clamping, raises the matching collection counter and then
 * re-checks the crafting and imbuing hints that post HUD messages. Every lookup indexes the
 * dictionary directly, so asking for a type that was never registered throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerResource
{
	/// <summary>
	/// Also serves as this resource's key in the PlayerInventory dictionary and selects the
	/// branches in UpdateStats, NotifyCraftingOptions and GetDescription.
	/// </summary>
	public Collectables type;
	public int amount;
	public int max;
	public string label;
	public Sprite icon;
	public Sprite greyIcon;
	/// <summary>
	/// Used as the SaveLoad key for amount and as the file name for both icon lookups.
	/// </summary>
	string saveName;
	/// <summary>
	/// Assigned by PlayerInventory.AddResourceType after construction, so it is null inside the
	/// constructor; UpdateStats and NotifyCraftingOptions dereference it.
	/// </summary>
	public PlayerInventory inventory;
	public bool isEdible;

	// Acquisition hints
	public bool craftingOptionsNotified;

	/// <summary>
	/// The starting amount comes from SaveLoad, where a missing key reads as 0, and it is not
	/// clamped to maxAmount here; only later Add and Set calls apply the cap.
	/// </summary>
	public PlayerResource(Collectables n, int maxAmount, string name, string saveAs, bool isConsumable)
	{
		type = n;
		amount = SaveLoad.instance.GetInt(saveAs);
		max = maxAmount;
		label = name;
		saveName = saveAs;
		isEdible = isConsumable;
		craftingOptionsNotified = false;
		
		// Load icon
		LoadIcon(saveName);
	}

	/// <summary>
	/// Loads a normal and a greyed sprite from Resources under inventory_icons/&lt;name&gt; and
	/// inventory_icons/grey/&lt;name&gt;. A missing asset leaves that field null.
	/// </summary>
	void LoadIcon(string fileName)
	{
		string path = "inventory_icons/" + fileName;
		icon = Resources.Load<Sprite>(path);
		
		string greyPath = "inventory_icons/grey/" + fileName;
		greyIcon = Resources.Load<Sprite>(greyPath);
		
		bool quickTest = false;
		if (quickTest) {
			if (icon == null){
				Debug.LogError("Missing inventory icon: " + path);
			}
			if (greyIcon == null){
				Debug.LogError("Missing inventory grey icon: " + greyPath);
			}
		}
	}

	/// <summary>
	/// Caps at max, persists the result and then adds n to the matching collection counter. The
	/// counter gets the requested n, not the amount actually kept: with 98 of 99 shards, adding 5
	/// stores 99 but adds 5 to the counter.
	/// </summary>
	public void AddAmount(int n)
	{
		amount += n;
		amount = Mathf.Min (amount, max);		// so we never go over
		SaveLoad.instance.SetInt(saveName, amount);
		UpdateStats(n);
	}

	/// <summary>
	/// Caps at max and persists, but unlike AddAmount it touches no counter.
	/// </summary>
	public void SetAmount(int n)
	{
		amount = n;
		amount = Mathf.Min (amount, max);		// so we never go over
		SaveLoad.instance.SetInt(saveName, amount);
	}

	/// <summary>
	/// Floors at zero and persists, so with 3 held, removing 5 leaves 0.
	/// </summary>
	public void RemoveAmount(int n)
	{
		amount -= n;
		amount = Mathf.Max (amount, 0);		// so we never go under
		SaveLoad.instance.SetInt(saveName, amount);
	}

	public void RemoveAll()
	{
		amount = 0;
		SaveLoad.instance.SetInt(saveName, amount);
	}


	/// <summary>
	/// Forwards gains of shards, gems and dust to their _COLLECTED counters. The counter's own
	/// AddAmount lands in the default case and its NotifyCraftingOptions matches no branch, so the
	/// chain stops after one step.
	/// </summary>
	public void UpdateStats(int n)
	{
		// Update Stats
		switch (type) {
			case Collectables.DIAMOND_SHARD: inventory.GainResource(Collectables.DIAMOND_SHARD_COLLECTED, n); break;
			case Collectables.EMERALD_SHARD: inventory.GainResource(Collectables.EMERALD_SHARD_COLLECTED, n); break;
			case Collectables.RUBY_SHARD: inventory.GainResource(Collectables.RUBY_SHARD_COLLECTED, n); break;
			case Collectables.DIAMOND: inventory.GainResource(Collectables.DIAMOND_COLLECTED, n); break;
			case Collectables.EMERALD: inventory.GainResource(Collectables.EMERALD_COLLECTED, n); break;
			case Collectables.RUBY: inventory.GainResource(Collectables.RUBY_COLLECTED, n); break;
			case Collectables.SPIRIT_DUST: inventory.GainResource(Collectables.SPIRIT_DUST_COLLECTED, n); break;
			default: break;
		}
	}
	
	/// <summary>
	/// Posts a HUD hint only when an item changes from "cannot craft or imbue" to "can", and uses
	/// craftingOptionsNotified to remember that the hint was already shown. When the condition goes
	/// false again the flag is cleared, so the next time it becomes true the hint is posted again.
	/// </summary>
	public void NotifyCraftingOptions()
	{
		if (type == Collectables.DIAMOND_SHARD || type == Collectables.EMERALD_SHARD || type == Collectables.RUBY_SHARD) {
			// A shard hint needs both enough shards of this colour and enough spirit dust, checked
			// against CraftingUI's per-gem costs.
			bool canCraft = amount >= CraftingUI.SHARDS_PER_GEM && inventory.GetResourceAmount(Collectables.SPIRIT_DUST) >= CraftingUI.DUST_PER_GEM;
			// Clearing the flag only when crafting is no longer possible keeps the message from
			// repeating on every gain while the player stays above the threshold.
			if (craftingOptionsNotified && !canCraft) {
				craftingOptionsNotified = false;
			}
			else if (!craftingOptionsNotified && canCraft) {
				craftingOptionsNotified = true;
				string gemType = "Diamond";
				if (type == Collectables.EMERALD_SHARD) {
					gemType = "Emerald";
				} else if (type == Collectables.RUBY_SHARD) {
					gemType = "Ruby";
				}
				HUDNotifications.instance.AddMessage("I have the materials to craft a " + gemType + "!", icon, true);
			}
		}
		else if (type == Collectables.DIAMOND || type == Collectables.EMERALD || type == Collectables.RUBY) {
			// A gem can be imbued when at least one is held and the dust covers
			// CraftingUI.DUST_TO_IMBUE.
			bool canImbue = inventory.GetResourceAmount(Collectables.SPIRIT_DUST) >= CraftingUI.DUST_TO_IMBUE && amount > 0;
			if (craftingOptionsNotified && !canImbue) {
				craftingOptionsNotified = false;
			}
			// This is a separate if, not else-if, but a flag cleared just above implies canImbue
			// is false, so both branches never fire in the same call.
			if (!craftingOptionsNotified && canImbue) {
				string gemType = "Diamond";
				if (type == Collectables.EMERALD) {
					gemType = "Emerald";
				}
				else if (type == Collectables.RUBY) {
					gemType = "Ruby";
				}
				HUDNotifications.instance.AddMessage("I have the materials to imbue my " + gemType + "!", icon, true);
				craftingOptionsNotified = true;
			}
		}
		else if (type == Collectables.SPIRIT_DUST) {
			// Refresh all gems AND shards when getting dust
			
			if (amount >= CraftingUI.DUST_TO_IMBUE){
				// A dust gain can newly enable crafting or imbuing for other items, so the gems
				// are re-checked here. Below each threshold those items are not visited, and their
				// flags are left as they are.
				PlayerResource diamond = inventory.GetResource(Collectables.DIAMOND);
				diamond.NotifyCraftingOptions();
				
				PlayerResource emerald = inventory.GetResource(Collectables.EMERALD);
				emerald.NotifyCraftingOptions();
				
				PlayerResource ruby = inventory.GetResource(Collectables.RUBY);
				ruby.NotifyCraftingOptions();
			}
			if (amount >= CraftingUI.DUST_PER_GEM){
				PlayerResource diamondShard = inventory.GetResource(Collectables.DIAMOND_SHARD);
				diamondShard.NotifyCraftingOptions();
				
				PlayerResource emeraldShard = inventory.GetResource(Collectables.EMERALD_SHARD);
				emeraldShard.NotifyCraftingOptions();
				
				PlayerResource rubyShard = inventory.GetResource(Collectables.RUBY_SHARD);
				rubyShard.NotifyCraftingOptions();
			}
		}
	}

	/// <summary>
	/// Returns the flavour text for items and gear shown to the player.
	/// </summary>
	public string GetDescription()
	{
		switch (type)
		{
		case Collectables.RUBY_SHARD:
			return "A small glowing red rock. Warm to the touch.";
		case Collectables.RUBY:
			return "A glowing blood-red gemstone, born from deep in the earth. Capable of imbuement.";
		case Collectables.IMBUED_RUBY:
			return "A roiling, hot jewel with a heart of fire. Capable of channeling elemental flame.";
		case Collectables.EMERALD_SHARD:
			return "An earthly green rock with an unnatural density.";
		case Collectables.EMERALD:
			return "A magnificent green gemstone with a heavy core. Capable of imbuement.";
		case Collectables.IMBUED_EMERALD:
			return "A gleaming green jewel that trembles when touched. Capable of channeling earthly energies.";
		case Collectables.DIAMOND_SHARD:
			return "A chipped slice of clear rock. Crackles with a faint energy.";
		case Collectables.DIAMOND:
			return "A dazzling clear gemstone that buzzes aloud. Capable of imbuement.";
		case Collectables.IMBUED_DIAMOND:
			return "A perfect twinkling jewel with a heart of star light. Capable of channeling raw mana.";
		case Collectables.SPIRIT_DUST:
			return "The raw essence of all life in Vitalor.";
		
		case Collectables.ADAMANT:
			return "Glowing green pebbles imbued with earthly powers. Used to power earth spells.";
		case Collectables.FLAMESTONE:
			return "Tiny hot pebbles with a faint red glow. Used to power pyromancy spells.";
		case Collectables.MANA:
			return "Small purple pebbles that absorb ambient raw mana. Increases mana storage capacity.";
		case Collectables.BITUMEN:
			return "The energy of ancient life condensed into a sticky black deposit. Once imbued and burned it releases immense power.";
		case Collectables.SHIP_FUEL:
			return "A potent mixture of ancient and eternal life forces. Used as fuel for ships.";
		
			
		case Collectables.BLOODCAP:
			return "A squishy fat mushroom with a pleasant aroma. Only found on rocks.";
		case Collectables.BRINY_MOSS:
			return "A soggy thick moss that grows under rocks.";
		case Collectables.JUICY_ROOT:
			return "A thick crispy tuber. Good for your eyesight.";
		case Collectables.LUCENT_CHERRY:
			return "The cherries grow plump and juicy. Delicious.";
		case Collectables.PEPPY_ACORN:
			return "A big crunchy nut found in evergreens.";
		case Collectables.PUFFED_BEANS:
			return "A light fluffy bean found at high altitudes.";
		case Collectables.RIPE_COB:
			return "A tall stalk with bright yellow, juicy seeds. A welcome treat.";
		case Collectables.SCORCHED_PEPPER:
			return "A fiery hot pepper found at high altitudes.";
		case Collectables.WILD_BULB:
			return "Goes great in soups or fried with butter. Can be eaten raw in a pinch.";
		case Collectables.SQUASH:
			return "A large fleshy vegetable. Good for pies.";
		case Collectables.GURGLEWEED:
			return "A buoyant airy weed found in shallow waters.";
		case Collectables.RYE:
			return "A hearty grain.";
		
		case Collectables.VITAL_TWIG:
			return "A legendary wand of ancient origins. Crafted from the remnants of the First Great Tree.";
		case Collectables.CHARRED_SWITCH:
			return "A mythical wand, thought to be lost forever. Perpetually on fire, it never burns but is always warm to the touch.";
		case Collectables.RADIANT_STALK:
			return "A beloved heirloom of the Deeproot Clan. The stalk has been honed over the ages to channel raw mana with ease.";
			
		case Collectables.SILKEN_WEB:
			return "An abysmal relic with an aura of pure malice.";
		case Collectables.HORIKS_CROWN:
			return "A symbol of his opulence and vanity.";
		case Collectables.PUTRID_BILE:
			return "A horrific vile of unspeakable filth.";
		case Collectables.GOLDEN_SHACKLES:
			return "For a prisoner of the highest esteem.";
			
		case Collectables.NIGHTMARE:
			return "Awake from death, as if it were a nightmare.";
			
		case Collectables.ANCIENT_SCROLL:
			return "Speaks of the history of Vitalor.";
		}
		// Types with no text, such as the statistics counters, get an empty string.
		return string.Empty;
	}
}

public class PlayerInventory : MonoBehaviour
{
	/// <summary>
	/// Holds exactly one PlayerResource for each registered type; it is filled once in Awake and
	/// never shrinks.
	/// </summary>
	Dictionary<Collectables, PlayerResource> resources;

	/// <summary>
	/// Creates and registers every resource with its display label, save key and cap. Each
	/// constructor reads its saved amount, so this must run after SaveLoad.instance is set.
	/// </summary>
	void Awake()
	{
		resources = new Dictionary<Collectables, PlayerResource>();

		// Edible items share this cap, so at most 2 of each food can be carried.
		int stackSize = 2;
		
		int smallStack = 99;
		int bigStack = 9999;

		AddResourceType(new PlayerResource(Collectables.SCORCHED_PEPPER, stackSize, "Scorched Peppers", "scorched_peppers", true));
		AddResourceType(new PlayerResource(Collectables.LUCENT_CHERRY, stackSize, "Lucent Cherry", "lucent_cherry", true));
		AddResourceType(new PlayerResource(Collectables.BRINY_MOSS, stackSize, "Briny Moss", "briny_moss", true));
		AddResourceType(new PlayerResource(Collectables.SQUASH, stackSize, "Squash", "squash", true));
		AddResourceType(new PlayerResource(Collectables.GURGLEWEED, stackSize, "Gurgleweed", "gurgleweed", true));
		AddResourceType(new PlayerResource(Collectables.PUFFED_BEANS, stackSize, "Puffed Beans", "puffed_beans", true));
		AddResourceType(new PlayerResource(Collectables.WILD_BULB, stackSize, "Wild Bulb", "wild_bulb", true));
		AddResourceType(new PlayerResource(Collectables.JUICY_ROOT, stackSize, "Juicy Root", "juicy_root", true));
		AddResourceType(new PlayerResource(Collectables.RIPE_COB, stackSize, "Ripe Cob", "ripe_cob", true));
		AddResourceType(new PlayerResource(Collectables.PEPPY_ACORN, stackSize, "Peppy Acorn", "peppy_acorn", true));
		AddResourceType(new PlayerResource(Collectables.RYE, stackSize, "Rye Grass", "rye_grass", true));
		AddResourceType(new PlayerResource(Collectables.BLOODCAP, stackSize, "Bloodcap", "bloodcap", true));
		
		AddResourceType(new PlayerResource(Collectables.RUBY_SHARD, smallStack, "Ruby Shard", "ruby_shard", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD_SHARD, smallStack, "Emerald Shard", "emerald_shard", false));
		AddResourceType(new PlayerResource(Collectables.DIAMOND_SHARD, smallStack, "Diamond Shard", "diamond_shard", false));

		AddResourceType(new PlayerResource(Collectables.RUBY, smallStack, "Ruby", "ruby", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD, smallStack, "Emerald", "emerald", false));
		AddResourceType(new PlayerResource(Collectables.DIAMOND, smallStack, "Diamond", "diamond", false));

		AddResourceType(new PlayerResource(Collectables.IMBUED_RUBY, smallStack, "Imbued Ruby", "imbued_ruby", false));
		AddResourceType(new PlayerResource(Collectables.IMBUED_EMERALD, smallStack, "Imbued Emerald", "imbued_emerald", false));
		AddResourceType(new PlayerResource(Collectables.IMBUED_DIAMOND, smallStack, "Imbued Diamond", "imbued_diamond", false));

		// Spirit dust uses a cap of 999, between smallStack and bigStack.
		AddResourceType(new PlayerResource(Collectables.SPIRIT_DUST, 999, "Spirit Dust", "spirit_dust", false));
		
		AddResourceType(new PlayerResource(Collectables.MANA, 500, "Mana Charge", "mana", false));
		AddResourceType(new PlayerResource(Collectables.ADAMANT, 500, "Adamant", "adamant", false));
		AddResourceType(new PlayerResource(Collectables.FLAMESTONE, 500, "Flamestone", "flamestone", false));
		AddResourceType(new PlayerResource(Collectables.BITUMEN, 20, "Bitumen", "bitumen", false));
		
		AddResourceType(new PlayerResource(Collectables.SHIP_FUEL, 2, "Ship Fuel", "ship_fuel", false));
		
		AddResourceType(new PlayerResource(Collectables.VITAL_TWIG, 1, "Vital Twig", "vital_twig", false));
		AddResourceType(new PlayerResource(Collectables.CHARRED_SWITCH, 1, "Charred Switch", "charred_switch", false));
		AddResourceType(new PlayerResource(Collectables.RADIANT_STALK, 1, "Radiant Stalk", "radiant_stalk", false));
		
		AddResourceType(new PlayerResource(Collectables.SILKEN_WEB, 1, "Silken Web", "silken_web", false));
		AddResourceType(new PlayerResource(Collectables.HORIKS_CROWN, 1, "Horik's Crown", "horiks_crown", false));
		AddResourceType(new PlayerResource(Collectables.PUTRID_BILE, 1, "Putrid Bile", "putrid_bile", false));
		AddResourceType(new PlayerResource(Collectables.GOLDEN_SHACKLES, 1, "Golden Shackles", "golden_shackles", false));
		AddResourceType(new PlayerResource(Collectables.NIGHTMARE, 1, "Nightmare", "nightmare", false));
		
		AddResourceType(new PlayerResource(Collectables.ANCIENT_SCROLL, 1, "Ancient Scroll", "ancient_scroll", false));
		
		
		// These counters are filled by UpdateStats from shard, gem and dust gains, plus whatever
		// code updates the enemy and time entries.
		AddResourceType(new PlayerResource(Collectables.DIAMOND_SHARD_COLLECTED, bigStack, "Diamond Shards", "diamond_shards_collected", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD_SHARD_COLLECTED, bigStack, "Emerald Shards", "emerald_shards_collected", false));
		AddResourceType(new PlayerResource(Collectables.RUBY_SHARD_COLLECTED, bigStack, "Ruby Shards", "ruby_shards_collected", false));
		AddResourceType(new PlayerResource(Collectables.DIAMOND_COLLECTED, bigStack, "Diamonds", "diamond_collected", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD_COLLECTED, bigStack, "Emeralds", "emerald_collected", false));
		AddResourceType(new PlayerResource(Collectables.RUBY_COLLECTED, bigStack, "Rubies", "ruby_collected", false));
		AddResourceType(new PlayerResource(Collectables.SPIRIT_DUST_COLLECTED, bigStack, "Spirit Dust", "spirit_dust_collected", false));
		AddResourceType(new PlayerResource(Collectables.ENEMY_COLLECTED, bigStack, "Enemies Killed", "enemy_collected", false));
		AddResourceType(new PlayerResource(Collectables.SECONDS_IN_LEVEL, bigStack, "Time in Level", "seconds_in_level", false));
		
		// A second set of counters with their own save keys, separate from the entries above.
		AddResourceType(new PlayerResource(Collectables.DIAMOND_SHARD_COLLECTED_TOTAL, bigStack, "Diamond Shards", "diamond_shards_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD_SHARD_COLLECTED_TOTAL, bigStack, "Emerald Shards", "emerald_shards_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.RUBY_SHARD_COLLECTED_TOTAL, bigStack, "Ruby Shards", "ruby_shards_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.DIAMOND_COLLECTED_TOTAL, bigStack, "Diamonds", "diamond_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.EMERALD_COLLECTED_TOTAL, bigStack, "Emeralds", "emerald_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.RUBY_COLLECTED_TOTAL, bigStack, "Rubies", "ruby_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.SPIRIT_DUST_COLLECTED_TOTAL, bigStack, "Spirit Dust", "spirit_dust_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.ENEMY_COLLECTED_TOTAL, bigStack, "Enemies Killed", "enemy_collected_total", false));
		AddResourceType(new PlayerResource(Collectables.SECONDS_TOTAL, bigStack, "Seconds Total", "seconds_total_total", false));
	}

	/// <summary>
	/// Dictionary.Add throws if the same type is registered twice. Setting the back-reference here
	/// is what lets the resource call GainResource and GetResourceAmount later.
	/// </summary>
	void AddResourceType(PlayerResource r)
	{
		resources.Add(r.type, r);
		r.inventory = this;
	}

	/// <summary>
	/// Returns the live dictionary itself, so callers that modify it change the inventory.
	/// </summary>
	public Dictionary<Collectables, PlayerResource> GetAllResources()
	{
		return resources;
	}

	public string GetLabel(Collectables type)
	{
		return resources[type].label;
	}

	public Sprite GetIcon(Collectables type)
	{
		return resources[type].icon;
	}

	public PlayerResource GetResource(Collectables type)
	{
		return resources[type];
	}

	public int GetResourceAmount(Collectables type)
	{
		return resources[type].amount;
	}

	public int GetResourceMax(Collectables type)
	{
		return resources[type].max;
	}

	/// <summary>
	/// True once the amount has reached the cap; for example, Ship Fuel with a cap of 2 is full at
	/// 2.
	/// </summary>
	public bool GetResourceFull(Collectables type)
	{
		return resources[type].amount >= resources[type].max;
	}
	
	/// <summary>
	/// The single path that both records statistics and refreshes crafting hints; SetResourceAmount
	/// and the consume methods do neither.
	/// </summary>
	public void GainResource(Collectables type, int amount)
	{
		PlayerResource r = resources[type];
		r.AddAmount(amount);
		r.NotifyCraftingOptions();
	}

	/// <summary>
	/// Bypasses the collection counters and crafting hints, so it suits loading or restoring values
	/// rather than pickups.
	/// </summary>
	public void SetResourceAmount(Collectables type, int amount)
	{
		resources[type].SetAmount(amount);
	}

	/// <summary>
	/// All or nothing: with 3 held, a request for 5 returns false and leaves 3, while a request for
	/// 3 leaves 0 and returns true. It does not re-run NotifyCraftingOptions.
	/// </summary>
	public bool ConsumeResourceIfEnough(Collectables type, int amount)
	{
		if (GetResourceAmount(type) < amount) {
			return false;
		}

		resources[type].RemoveAmount(amount);
		return true;
	}

	/// <summary>
	/// Sets the amount to zero and persists it, with no check and no hint update.
	/// </summary>
	public void ConsumeAllResource(Collectables type)
	{
		resources[type].RemoveAll();
	}

}
