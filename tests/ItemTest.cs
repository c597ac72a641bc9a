/*
 * Drives a started island through item pickup, chests, the crafting screen, gem handling and HUD
 * notifications by typing keys and reading back the screen dump from "look". Most tests begin with
 * StartIsland, which returns the local player's inventory so amounts can be set directly and
 * checked after each keypress. When an item is needed within reach, PlantInFront places a food
 * plant before the camera. Each "wait N" runs frames so the UI and physics catch up before the
 * next look or assertion.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ItemTest : LevelWorld
{
	/// <summary>
	/// Starts a small Florid Vale island (tutorial already seen), whose ship sets sail once its 36
	/// chunks are up rather than the 600 of a full island, and runs until the player is on board.
	/// </summary>
	PlayerInventory StartIsland()
	{
		// Set ahead of LoadLevel so it is already in place when the level starts.
		PlayerPrefs.SetInt("tutorial_played", 1);
		LoadLevel(1, 6);
		LevelStartingOnShip start = (LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip));
		// The field is private, hence the reflection; it is written before any frame runs so the
		// ship's start check uses the lowered count of 36.
		typeof(LevelStartingOnShip).GetField("numChunkBeforeStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(start, 36f);
		Type("wait 1");
		// Runs frames until the ready panel is active, however long generation takes.
		RunUntil(() => start.ready.activeSelf);
		// Return dismisses the ready panel, and the 150 frames let the player come on board before
		// the inventory is read from the registry.
		Type("Return");
		Type("wait 150");
		return LocalPlayerRegistry.instance.inventory;
	}

	/// <summary>
	/// Puts a seeded food plant in front of the camera and waits until it offers itself.
	/// </summary>
	void PlantInFront()
	{
		Transform cam = Camera.main.transform;
		// One unit along the camera's forward keeps the plant within the player's interaction
		// reach.
		Object.Instantiate(Resources.Load<GameObject>("terrain_prefabs/static/ripe_cob_prefab"), cam.position + cam.forward, Quaternion.identity);
		Type("wait 40");
	}

	[Fact]
	public void ItemsInRangeAreCollectedOrEatenUntilFull()
	{
		PlayerInventory inventory = StartIsland();
		PlantInFront();
		Assert.Contains("InteractionText: \"Ripe Cob\"", Type("look"));
		Type("F");
		Type("wait 30");
		// F collects, so both the held amount and the saved ripe_cob count go from 0 to 1.
		Assert.Equal(1, inventory.GetResourceAmount(Collectables.RIPE_COB));
		Assert.Equal(1, SaveLoad.instance.GetInt("ripe_cob"));
		Assert.Contains("\"+1 Ripe Cob\"", Type("look"));

		PlantInFront();
		// E eats instead, so the held amount stays at 1 and only the eat message appears.
		Type("E");
		Type("wait 30");
		Assert.Equal(1, inventory.GetResourceAmount(Collectables.RIPE_COB));
		Assert.Contains("\"Ate Ripe Cob\"", Type("look"));

		// With 2 already held, the next pickup is refused and the amount stays at 2, which this
		// test treats as the carry limit for the item.
		inventory.SetResourceAmount(Collectables.RIPE_COB, 2);
		PlantInFront();
		Type("F");
		Type("wait 30");
		Assert.Equal(2, inventory.GetResourceAmount(Collectables.RIPE_COB));
		Assert.Contains("\"I can't carry anymore Ripe Cobs\"", Type("look"));
	}

	[Fact]
	public void ChestsStandAtChestVoxelsAndSprayTheirLoot()
	{
		StartIsland();
		TreasureChest chest = Object.FindObjectsOfType<TreasureChest>().First();
		// The chest must sit two levels under PREFABS, where the placed objects are kept.
		Assert.Equal("PREFABS", chest.transform.parent.parent.name);
		FPSPlayer player = LocalPlayerRegistry.instance.player;
		// Made kinematic so the player neither falls nor gets pushed while placed beside the
		// chest.
		player.GetComponent<Rigidbody>().isKinematic = true;
		// Offsets of 1.5 to the side and 0.5 up put the player next to the chest, within opening
		// range.
		player.transform.position = chest.transform.position + new Vector3(1.5f, 0.5f, 0f);
		// a far chest checks every 2 s, and its half-second grace after spawning counts only the
		// frames it checks on, so a chest spawned late may take up to 225 frames to offer itself
		Type("wait 250");
		Assert.Contains("InteractionText: \"Open the chest\"", Type("look"));
		Type("E");
		Type("wait 60");
		CollectableItem[] loot = Object.FindObjectsOfType<CollectableItem>();
		Assert.Contains(loot, item => item.type == Collectables.VITAL_TWIG);
		Assert.Contains(loot, item => item.type == Collectables.SPIRIT_DUST);
		Assert.DoesNotContain(loot, item => item.type == Collectables.CHARRED_SWITCH);
	}

	[Fact]
	public void CraftingScreenEatsAndCraftsAndTellsWhatIsMissing()
	{
		PlayerInventory inventory = StartIsland();
		inventory.SetResourceAmount(Collectables.RIPE_COB, 1);
		// 30 shards and 40 dust cover the first recipe's cost of 15 and 20 exactly twice.
		inventory.SetResourceAmount(Collectables.DIAMOND_SHARD, 30);
		inventory.SetResourceAmount(Collectables.SPIRIT_DUST, 40);
		Type("Tab");
		Type("wait 30");
		string screen = Type("look");
		Assert.Contains("ItemLabel: \"Diamond Shard\"", screen);
		Assert.Contains("InventoryItem(Clone): \"30\"", screen);

		Type("E");
		Type("wait 10");
		Assert.Contains("CraftWarning: \"You can craft this recipe.\"", Type("look"));
		Type("Return");
		Type("wait 5");
		Assert.Contains("ConfirmCost: \"x15 Diamond Shard + x20 Spirit Dust\"", Type("look"));
		Type("Return");
		Type("wait 30");
		// One craft leaves 30 − 15 = 15 shards and 40 − 20 = 20 dust.
		Assert.Equal(15, inventory.GetResourceAmount(Collectables.DIAMOND_SHARD));
		Assert.Equal(20, inventory.GetResourceAmount(Collectables.SPIRIT_DUST));
		Assert.Equal(2, SaveLoad.instance.GetInt("diamond"));
		Assert.Contains("\"Crafted 1 Diamond\"", Type("look"));

		// back on the grid, confirm opens the recipes again rather than crafting unasked
		Type("Return");
		Type("wait 10");
		Assert.Equal(15, inventory.GetResourceAmount(Collectables.DIAMOND_SHARD));
		Assert.Contains("> Recipes", Type("look"));
		// left for another tab, the recipes no longer keep cancel from closing the screen
		Type("Period");
		Type("wait 12");
		Type("Escape");
		Type("wait 10");
		Assert.DoesNotContain("CraftingPanel", Type("look"));
		Type("Tab");
		Type("wait 30");
		Type("Comma");
		Type("Return");
		Type("wait 10");
		Assert.Contains("> Recipes", Type("look"));
		// Dust is dropped to 5, below the 20 the recipe needs.
		inventory.SetResourceAmount(Collectables.SPIRIT_DUST, 5);
		// Stepping down and back up reselects the recipe, so its warning is rebuilt against the
		// new amount.
		Type("DownArrow");
		Type("UpArrow");
		Type("wait 10");
		Assert.Contains("CraftWarning: \"Not enough materials!  /  / 5 / 20 Spirit Dust\"", Type("look"));

		Type("Escape");
		Type("wait 15");
		// Three steps down the grid reach the Ripe Cob entry.
		for (int i = 0; i < 3; i++)
		{
			Type("DownArrow");
			Type("wait 12");
		}
		Assert.Contains("InstructionsText: \"Eat Ripe Cob\"", Type("look"));
		Type("E");
		Type("wait 30");
		// Eating from the screen takes the single cob, 1 → 0.
		Assert.Equal(0, inventory.GetResourceAmount(Collectables.RIPE_COB));
		Assert.Contains("\"Ate Ripe Cob\"", Type("look"));
	}

	[Fact]
	public void GemsAreMergedCrushedAndImbuedOrRefused()
	{
		PlayerInventory inventory = StartIsland();
		inventory.SetResourceAmount(Collectables.DIAMOND_SHARD, 30);
		inventory.SetResourceAmount(Collectables.SPIRIT_DUST, 80);
		Type("Tab");
		Type("wait 30");
		// Two Period presses move two tabs right, and Return opens the options for the selected
		// shards.
		Type("Period");
		Type("Period");
		Type("Return");
		Assert.Contains("> Option1: \"Combine 25 To Make Gem\"", Type("look"));
		Type("Return");
		// Combining uses 25 of the 30 shards, leaving 5, and the diamond count rises to 2.
		Assert.Equal(5, inventory.GetResourceAmount(Collectables.DIAMOND_SHARD));
		Assert.Equal(2, inventory.GetResourceAmount(Collectables.DIAMOND));
		Type("Return");
		// With only 5 shards left, a second combine is refused.
		Assert.Contains("Errors: \"Requires 25 Shards!\"", Type("look"));
		Type("DownArrow");
		Type("Return");
		// The second option turns one shard into dust: shards 5 → 4, and dust 80 + 25 = 105.
		Assert.Equal(4, inventory.GetResourceAmount(Collectables.DIAMOND_SHARD));
		Assert.Equal(105, inventory.GetResourceAmount(Collectables.SPIRIT_DUST));

		Type("Escape");
		Type("wait 10");
		Type("Tab");
		Type("wait 30");
		Type("RightArrow");
		Type("Return");
		Type("Return");
		// Imbuing turns one of the 2 diamonds into an imbued one and costs 100 dust, so 105 − 100
		// = 5 remains.
		Assert.Equal(1, inventory.GetResourceAmount(Collectables.DIAMOND));
		Assert.Equal(1, inventory.GetResourceAmount(Collectables.IMBUED_DIAMOND));
		Assert.Equal(5, inventory.GetResourceAmount(Collectables.SPIRIT_DUST));
		Assert.Equal(1, SaveLoad.instance.GetInt("imbued_diamond"));
	}

	[Fact]
	public void NotificationsQueuedTogetherShowOneAtATime()
	{
		StartIsland();
		for (int i = 1; i <= 5; i++)
		{
			HUDNotifications.instance.AddMessage("Message " + i, true);
		}
		// After 10 frames only the first of the five queued messages may be up, so Message 2 must
		// not appear yet.
		Assert.DoesNotContain("\"Message 2\"", Type("wait 10") + Type("look"));
		// By 50 frames in, both messages have shown in the joined output of the wait and the look.
		string screen = Type("wait 40") + Type("look");
		Assert.Contains("\"Message 1\"", screen);
		Assert.Contains("\"Message 2\"", screen);
	}
}
