/*
 * Checks the level-select globe against a save game: how it is laid out, the selection marker,
 * launching a level and leaving for the title. OpenGlobe adds a SaveLoad component, fills it with
 * new-game data, lets the test edit it and writes it to disk before the scene loads. It returns
 * that same SaveLoad so a test can read the file path or compare instances later.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelSelectTest : World
{
	/// <summary>
	/// Saves a new game (with edit applied), opens the globe and runs its first frames.
	/// </summary>
	SaveLoad OpenGlobe(System.Action<SaveLoad> edit = null)
	{
		SaveLoad save = new GameObject("SaveLoad").AddComponent<SaveLoad>();
		save.CreateNewGameData();
		// Edits are made before the save is written so the written game carries them.
		edit?.Invoke(save);
		save.SaveCurrentGame();
		Engine.LoadScene("level_select");
		Type("wait 20");
		return save;
	}

	[Fact]
	public void GlobeIsLaidOutFromTheSave()
	{
		OpenGlobe(s => { s.SetInt("current_level", 2); s.SetInt("level_passed", 1); });
		float[] lats = GlobeManager.instance.nodes.Select(n => n.lat).ToArray();
		Assert.Equal(18, lats.Length);
		// With current_level 2 and level_passed 1, nodes 0 to 4 get models, and only nodes 3 and 4
		// can be launched.
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, GlobeManager.instance.nodes.Where(n => n.model != null).Select(n => n.index));
		Assert.Equal(new[] { 3, 4 }, GlobeManager.instance.nodes.Where(n => n.canLaunch).Select(n => n.index));

		// Loading the scene a second time must give the same latitudes, so the layout depends only
		// on the save.
		Engine.LoadScene("level_select");
		Type("wait 1");
		Assert.Equal(lats, GlobeManager.instance.nodes.Select(n => n.lat));
	}

	[Fact]
	public void MovingTheSelectionUpdatesTheMarker()
	{
		OpenGlobe();
		string before = Type("look");
		Assert.Contains("Title: \"You are here\"", before);
		Assert.Contains("SubTitle: \"Deeproot Grove\"", before);

		// One RightArrow moves the selection from the current node to Florid Vale.
		Type("RightArrow");
		string after = Type("look");
		Assert.Contains("SubTitle: \"Florid Vale\"", after);
		Assert.Contains("Instructions: \"Travel Here\"", after);
	}

	[Fact]
	public void LaunchAsksForConfirmationThenSavesAndLoadsTheLevel()
	{
		SaveLoad save = OpenGlobe();
		Type("RightArrow");
		Type("wait 15");
		Type("Return");
		Assert.Contains("ConfirmLaunchPanel", Type("look"));
		Type("Escape");
		string back = Type("look");
		Assert.DoesNotContain("ConfirmLaunchPanel", back);
		Assert.Contains("> LaunchButton: \"Go Here\"", back);

		// the level's own scene is not this test's concern: only its load is recorded
		Engine.SceneBuilder = name => { };
		// The first Return reopens the confirmation and the second confirms it.
		Type("Return");
		Type("Return");
		Assert.Equal("procedural_level", Engine.sceneName);
		SaveGame file = new SaveGame();
		// Reading the file into a fresh SaveGame makes sure these values came from disk.
		save.LoadFileIntoSaveGame(save.GetString("file_path"), file);
		// current_level 1 is the node chosen by the RightArrow, and its biome and side quest are
		// stored alongside it.
		Assert.Equal(1, file.ints["current_level"]);
		Assert.Equal(0, file.ints["level_passed"]);
		Assert.Equal(1, file.ints["current_level_biome"]);
		Assert.Equal(1, file.ints["current_level_sidequest"]);
	}

	[Fact]
	public void EscapeGoesBackToTheTitleKeepingTheSave()
	{
		SaveLoad save = OpenGlobe();
		Type("Escape");
		Assert.Equal("startup", Engine.sceneName);
		// Leaving the globe keeps the same SaveLoad object rather than creating a new one.
		Assert.Same(save, SaveLoad.instance);
		Assert.True(File.Exists(save.GetString("file_path")));
	}
}
