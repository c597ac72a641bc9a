using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTest : LevelWorld
{
	/// <summary>
	/// Launches a Florid Vale level as the globe does (saved, unbeaten), by a player who has seen
	/// the tutorial; confirms the ready prompt and returns the player once the HUD is up. Enemies
	/// don't choose the player as a target: on some worlds a warden near the shore shot it (10 a
	/// shot), changing the hit points that the tests check.
	/// </summary>
	FPSPlayer Spawn()
	{
		PlayerPrefs.SetInt("tutorial_played", 1);
		SaveLoad save = new GameObject("SaveLoad").AddComponent<SaveLoad>();
		save.CreateNewGameData();
		save.SetInt("current_level_biome", 1);
		save.SetInt("level_passed", 0);
		save.SaveCurrentGame();
		Engine.LoadScene("procedural_level");
		LevelStartingOnShip start = (LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip));
		Type("wait 1");
		RunUntil(() => start.ready.activeSelf);
		Type("Return");
		RunUntil(() => !ArgonMain.instance.loading);
		LocalPlayerRegistry.instance.player.GetComponent<AITarget>().targetActive = false;
		return LocalPlayerRegistry.instance.player;
	}

	[Fact]
	public void PlayerMovesLooksJumpsFliesSwimsAndIsHurtByFallsAndWater()
	{
		FPSPlayer player = Spawn();
		FPSMovement movement = player.fpsMovement;
		Vector3 start = player.transform.position;
		Type("hold 20 D");
		Assert.True(player.transform.position.x > start.x + 1f);

		Type("hold 30 L");
		Type("wait 2");
		Assert.InRange(player.transform.eulerAngles.y, 85f, 95f);
		Type("hold 30 Z");
		Assert.InRange(Camera.main.fieldOfView, 45f, 50f);

		float ground = player.transform.position.y;
		Type("Space");
		Assert.True(player.transform.position.y > ground + 0.3f);
		Type("wait 60");
		Assert.True(movement.touchingGround);
		// holding jump spends mana to rise faster than a jump alone (3.4 up after 12 frames)
		ground = player.transform.position.y;
		Type("hold 12 Space");
		Assert.True(player.GetMana() < 100f);
		Assert.True(player.transform.position.y > ground + 4.5f);
		Type("wait 60");

		// off the deck's side into the sea: under water the air lasts 6 s, then 20 every 2 s
		Type("hold 40 A");
		RunUntil(() => movement.belowWater);
		Type("wait 350");
		Assert.Equal(80f, player.damageable.hitPoints);
		Type("hold 100 Space");
		Assert.True(movement.inWater);
		Assert.False(movement.belowWater);

		// the view from over the world's top (192 m), which a boosted jump from the stump's keep (about 181 m) can pass
		player.transform.position = new Vector3(300f, TerrainManager.instance.wsWorldExtents.y + 10f, 300f);
		Assert.Contains("ground ahead", Type("look"));
		PlayerTeleporter.instance.TeleportPlayerToShip();
		player.transform.position += new Vector3(0f, 25f, 0f);
		Type("wait 120");
		Assert.True(movement.touchingGround);
		Assert.InRange(player.damageable.hitPoints, 50f, 70f);
	}

	[Fact]
	public void DamageHungerAndRegenerationShowOnTheHUD()
	{
		FPSPlayer player = Spawn();
		ArgonHUD hud = ArgonHUD.instance;
		player.damageable.AddDamage(30f, DamageType.BLUDGEON);
		player.UseMana(150f);
		Type("wait 10");
		Assert.Equal(50f, hud.manaBar.currentValue);
		Type("wait 200");
		Assert.Contains("Health: \"70\"", Type("look"));
		Assert.Equal(200f, hud.manaBar.currentValue);

		Assert.True(player.EatItem(player.inventory.GetResource(Collectables.SQUASH)));
		Type("wait 600");
		Assert.Contains("Health: \"80\"", Type("look"));
		Assert.InRange(hud.stomachTimer.fillAmount, 0.8f, 0.95f);
	}

	[Fact]
	public void PauseStopsTimeThenResumesOrQuitsToTheMenu()
	{
		Spawn();
		Type("wait 10");
		// the crafting screen, opened and closed first, has a selection of its own
		Type("Tab");
		Type("wait 30");
		Type("Tab");
		Type("wait 10");
		Type("P");
		float paused = Time.time;
		Type("wait 20");
		Assert.Equal(paused, Time.time);
		string screen = Type("look");
		Assert.Contains("PausePanel", screen);
		Assert.Contains("> ResumeButton: \"Resume\"", screen);

		Type("Return");
		Assert.DoesNotContain("PausePanel", Type("look"));
		Type("wait 10");
		Assert.True(Time.time > paused);

		Type("P");
		Type("DownArrow");
		Assert.Contains("> QuitToMenuButton", Type("look"));
		Type("Return");
		Assert.Equal("startup", Engine.sceneName);
	}

	[Fact]
	public void DeathRevivesOnTheShipWithANightmareElseShowsStatsDeletesTheSaveAndGoesToTheMenu()
	{
		FPSPlayer player = Spawn();
		Vector3 ship = player.transform.position;
		player.inventory.GainResource(Collectables.NIGHTMARE, 1);
		player.transform.position += new Vector3(0f, 0f, 8f);
		Type("wait 30");
		player.damageable.AddDamage(200f, DamageType.BLUDGEON);
		Type("wait 60");
		Assert.Equal(100f, player.damageable.hitPoints);
		Assert.Equal(0, player.inventory.GetResourceAmount(Collectables.NIGHTMARE));
		Assert.InRange(player.transform.position.z, ship.z - 1f, ship.z + 1f);

		string file = SaveLoad.instance.GetString("file_path");
		player.damageable.AddDamage(200f, DamageType.BLUDGEON);
		Type("wait 300");
		Assert.False(File.Exists(file));
		string screen = Type("look");
		Assert.Contains("DeathPanel", screen);
		Assert.Contains("YouDied: \"You Died\"", screen);
		Assert.Contains("Label: \"Time in Level :\"", screen);
		Assert.Contains("GoToMenu", screen);

		Type("Return");
		Assert.Equal("startup", Engine.sceneName);
	}

	[Fact]
	public void FuelledShipLeavesOnceTheQuestsAreDoneSavingTheLevel()
	{
		FPSPlayer player = Spawn();
		player.inventory.GainResource(Collectables.SHIP_FUEL, 1);
		Type("hold 25 D");
		Type("wait 30");
		Assert.Contains("InteractionText: \"Fuel the furnace\"", Type("look"));
		Type("E");
		Assert.True(Ship.instance.furnaceOn);

		Type("hold 45 A");
		Type("wait 30");
		Type("E");
		Type("wait 30");
		Assert.Contains("Cannot leave. You have unfinished business here.", Type("look"));
		Type("wait 200");
		QuestManager.instance.CompleteQuest(Quest.FIND_SPIRIT_TREE);
		QuestManager.instance.CompleteQuest(Quest.MEDITATE_ON_TREE);
		Type("E");
		Type("wait 400");
		string screen = Type("look");
		Assert.Contains("Title: \"Island Complete\"", screen);
		Assert.Contains("Label: \"Time in Level :\"", screen);
		Assert.Contains("Instructions", screen);

		Type("Return");
		Type("wait 30");
		Assert.Equal("level_select", Engine.sceneName);
		SaveGame file = new SaveGame();
		SaveLoad.instance.LoadFileIntoSaveGame(SaveLoad.instance.GetString("file_path"), file);
		Assert.Equal(1, file.ints["level_passed"]);
		Assert.True(file.ints["seconds_played"] > 0);
		Assert.Equal(file.ints["seconds_played"], file.ints["seconds_played_total"]);
	}
}
