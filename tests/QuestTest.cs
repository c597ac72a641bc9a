using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTest : LevelWorld
{
	/// <summary>
	/// Starts a full-size level of the biome and confirms the ready prompt, then the tutorial once it
	/// shows.
	/// </summary>
	FPSPlayer Start(int biome)
	{
		LoadLevel(biome, 0);
		LevelStartingOnShip start = (LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip));
		Type("wait 1");
		RunUntil(() => start.ready.activeSelf);
		Type("Return");
		RunUntil(() => LocalPlayerRegistry.instance.player != null);
		Type("wait 150");
		Type("Return");
		return LocalPlayerRegistry.instance.player;
	}

	static string[] Log()
	{
		return QuestManager.instance.logs.Select(t => t.text).ToArray();
	}

	/// <summary>
	/// Moves the player to the object the quest placed under PREFABS and runs frames.
	/// </summary>
	void GoTo(FPSPlayer player, string placed, float up, int frames)
	{
		player.transform.position = GameObject.Find("/PREFABS/" + placed + "(Clone)").transform.position + Vector3.up * up;
		Type("wait " + frames);
	}

	[Fact]
	public void FloridPeaksQuestsCompleteInTurnAndTheLastUnlocksTheShipDoor()
	{
		FPSPlayer player = Start(2);
		player.GetComponent<Damageable>().invincible = true;
		Type("wait 400");
		Assert.Equal(new[] { "Find the Silken Castle on this island.", "", "" }, Log());
		ShipDoor.instance.TryLeaveLevel();
		Assert.Contains("Cannot leave. You have unfinished business here.", Type("wait 30") + Type("look"));

		// the castle's web and altar and its spirit token all see the player: the find quest completes once
		GoTo(player, "SilkenCastle", 3f, 300);
		// the castle model's floor is right under its key point
		Vector3 castle = GameObject.Find("/PREFABS/SilkenCastle(Clone)").transform.position;
		Assert.InRange(castle.y - TerrainManager.instance.GetHighestPointAtPoint(castle).y, 0f, 1.5f);
		Assert.Equal(new[] { "Get the Silken Web from the castle.", "Find the Silken Castle on this island.", "" }, Log());
		// the wand's shots at the token's shield shatter it; a shot's impact falls off with distance
		// (about 7 of the shield's 10) and auto-aim may turn shots to a guardian, so it fires until then
		SpiritTreeToken token = Object.FindObjectOfType(typeof(SpiritTreeToken)) as SpiritTreeToken;
		for (int i = 0; i < 20 && Log()[0] != "Find the Silken Mother's Spirit Tree."; i++)
		{
			player.mouseLook.ForceFaceDirection(token.tokenShield.transform.position - Camera.main.transform.position);
			Type("hold 30 X");
			Type("wait 100");
		}
		Assert.Equal("Find the Silken Mother's Spirit Tree.", Log()[0]);

		// standing on the circle past its sight check's 10 s repeat, then using it
		GoTo(player, "SummonCircle", 1f, 700);
		Assert.Equal(new[] { "Use the Silken Web on the Summon Circle.", "Find the Silken Mother's Spirit Tree.", "Get the Silken Web from the castle." }, Log());
		// in loaded full suites the presses sometimes did not take (once even three in a row, in a CI
		// run; cause not found, it did not show in 9 loaded runs of the test with the prompt printed):
		// the player is set on the circle again before each of up to three presses
		for (int i = 0; i < 3 && Log()[0] != "Destroy the Silken Mother!"; i++)
		{
			GoTo(player, "SummonCircle", 1f, 50);
			Type("E");
			Type("wait 100");
		}
		Assert.Equal("Destroy the Silken Mother!", Log()[0]);
		Assert.NotNull(Object.FindObjectOfType(typeof(SilkenMotherAI)));

		// the boss's death completes its quest as SilkenMotherAI does
		QuestManager.instance.CompleteQuest(Quest.KILL_SILKEN_MOTHER);
		Type("wait 100");
		Assert.Equal("Meditate at top of Vita's tree.", Log()[0]);
		GoTo(player, "Meditation", 1.5f, 50);
		Type("E");
		Type("wait 200");
		string screen = Type("look");
		Assert.Equal("Fuel ship and leave island.", Log()[0]);
		Assert.Contains("Island Complete: Next Island Unlocked!", screen);
		ShipDoor.instance.TryLeaveLevel();
		Assert.Contains("Ship not powered. Add 1 Ship Fuel to furnace.", Type("wait 30") + Type("look"));
	}

	[Fact]
	public void TutorialShowsOnceAndEachVisitShowsTheNextStory()
	{
		LoadLevel(1, 10);
		Type("wait 1");
		Assert.Contains("StoryText: \"(story 1.1: placeholder text)\"", Type("look"));
		// as LevelStartingOnShip does once the player is aboard
		TutorialManager tutorial = ((LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip))).tutorialManager;
		tutorial.gameObject.SetActive(true);
		tutorial.StartTutorial();
		Type("wait 60");
		Assert.Contains("TutorialPage1", Type("look"));
		Assert.Equal(0f, Time.timeScale);
		Type("Return");
		Assert.DoesNotContain("TutorialPage1", Type("look"));
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_played"));

		LoadLevel(2, 10);
		Type("wait 1");
		Assert.Contains("StoryText: \"(story 1.2: placeholder text)\"", Type("look"));
		tutorial = ((LevelStartingOnShip)Object.FindObjectOfType(typeof(LevelStartingOnShip))).tutorialManager;
		tutorial.gameObject.SetActive(true);
		tutorial.StartTutorial();
		Type("wait 60");
		Assert.DoesNotContain("TutorialPage1", Type("look"));
	}

	[Fact]
	public void DayTurnsToNightWithItsLightsFogAndGhastsUnderDriftingCloudsAndWaterDimsTheView()
	{
		FPSPlayer player = Start(1);
		TimeOfDay sky = (TimeOfDay)Object.FindObjectOfType(typeof(TimeOfDay));
		Type("wait 100");
		Assert.InRange(sky.timeOfDay, 0.002f, 0.01f);
		// sunlight lit the columns from the top and spread dimmer into the air beside them
		Assert.Contains(TerrainManager.instance.chunks_active.Values, c => c.voxelLighting.Any(l => l > 0 && l < 255));
		Transform cloud = GameObject.Find("/Weather/Clouds").transform.GetChild(0);
		Vector3 drift = cloud.position;
		Type("wait 2");
		Assert.NotEqual(drift, cloud.position);
		// the rain keeps 30 above the camera as it stood in Update; the camera's follow moves it later in
		// the frame (LateUpdate) by what the player moved (a tenth of a metre was too strict, 2 runs in 25)
		Assert.InRange(GameObject.Find("/Weather/Rain").transform.position.y - Camera.main.transform.position.y, 29.5f, 30.5f);

		// the sky's time set as the dock cinematic sets it: midday, then a little before the ghasts' night
		sky.timeOfDay = 0.25f;
		Type("wait 2");
		Assert.True(sky.sunLight.intensity > 1f && sky.moonLight.intensity < 0.1f);
		Assert.Equal(sky.biomeSettings[1].horizonHighSun, RenderSettings.fogColor);
		sky.timeOfDay = 0.69f;
		Type("wait 600");
		Assert.True(sky.sunLight.intensity < 0.1f && sky.moonLight.intensity > 0.3f);
		Assert.Equal(sky.biomeSettings[1].horizonNight, RenderSettings.fogColor);
		Assert.Contains("You feel a cold presence on the island.", Type("look"));
		Assert.Contains(Object.FindObjectsOfType(typeof(GhastAI)), g => ((GhastAI)g).gameObject.activeInHierarchy);
		// one set down near the player sees it, shows in the view and breathes fire under it
		((GhastAI)Object.FindObjectOfType(typeof(GhastAI))).Deploy(player.transform.position + new Vector3(0f, 5f, 7f));
		float hitPoints = player.damageable.hitPoints;
		Type("wait 100");
		Assert.Contains("/GhastBody [Aggro]", Type("look"));
		Assert.True(player.damageable.hitPoints < hitPoints);

		player.GetComponent<Damageable>().invincible = true;
		player.transform.position = new Vector3(player.transform.position.x, 2f, player.transform.position.z);
		Type("wait 5");
		Assert.True(((CameraUnderwater)Object.FindObjectOfType(typeof(CameraUnderwater))).underwater);
		Assert.Equal(sky.underwaterAmbientColor, RenderSettings.ambientLight);
		Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
	}

	[Fact]
	public void MusicOfTheBiomePlaysAtTheSettingsVolumesAndFightingBringsTheCombatTrack()
	{
		PlayerPrefs.SetInt("music_volume", 50);
		PlayerPrefs.SetInt("master_volume", 80);
		LoadLevel(4, 10);
		Type("wait 2");
		MusicManager music = MusicManager.instance;
		AudioSource[] sources = music.GetComponents<AudioSource>();
		AudioSource combat = sources.First(s => s.clip != null && s.clip.name == "04_golden_waste_combat");
		AudioSource peace = sources.First(s => s.clip != null && s.clip.name == "04_golden_waste_peace");
		Assert.Equal(0.2f, peace.volume, 3);
		Assert.Equal(0f, combat.volume);
		Assert.Equal(0.8f, AudioListener.volume, 3);

		// enemies call PlayerIsInDanger each frame they attack
		for (int i = 0; i < 500; i++)
		{
			music.PlayerIsInDanger();
			Type("wait 1");
		}
		Assert.Equal(0.2f, combat.volume, 3);
	}

	[Fact]
	public void TheGoldenShacklesFoundSeedOneSpiritTreeToMeditateAt()
	{
		Start(8);
		QuestManager.instance.AddNewQuest(Quest.GET_GOLDEN_SHACKLES);
		QuestManager.instance.CompleteQuest(Quest.GET_GOLDEN_SHACKLES);
		GameObject place = QuestManager.instance.meditationSeeder.GetComponent<LandmarkSeeder>().objectToPlace;
		Assert.Single(Object.FindObjectsOfType<LandmarkSeeder>(), s => s.objectToPlace == place);
	}
}
