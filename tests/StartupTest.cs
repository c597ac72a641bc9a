/*
 * Drives the title scene through the host's text commands: it types key names, waits and "look",
 * then checks the printed scene, the engine's scene name, the files in the temporary data folder
 * and PlayerPrefs. Start loads the scene and lets a test write saves before any frame runs, and
 * Keys joins the output of several typed lines. Save writes a save through SaveLoad, and Restart
 * runs the program's start path again on the same data folder, so a test can check what outlives
 * it. Menu rows shift when saves exist, because ContinueButton only appears then.
 */
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// The title menu's jobs, typed from the start of scene "startup".
/// </summary>
public class StartupTest : World
{
	public StartupTest()
	{
		DefaultMaps();
	}

	/// <summary>
	/// Rewired's maps are static across tests; a fresh process starts from the shipped ones.
	/// </summary>
	static void DefaultMaps()
	{
		// Keyboard, mouse and joystick maps are each reloaded, so a key remapped by an earlier
		// test cannot leak into this one.
		foreach (ControllerType type in new[] { ControllerType.Keyboard, ControllerType.Mouse, ControllerType.Joystick })
		{
			ReInput.players.GetPlayer(0).controllers.maps.LoadDefaultMaps(type);
		}
	}

	/// <summary>
	/// Builds the scene, runs the given lines before its first frame, then waits out the splash.
	/// </summary>
	void Start(System.Action beforeFirstFrame = null)
	{
		Engine.LoadScene("startup");
		beforeFirstFrame?.Invoke();
		// The splash is still up after 20 frames, and the menu is shown by frame 200, so tests
		// begin on the title menu.
		Type("wait 200");
	}

	/// <summary>
	/// Ends the program as the start command does and starts it again on the same data folder.
	/// </summary>
	void Restart()
	{
		Host.Program.Run(new StringReader(""), TextWriter.Null);
		Engine.Reset();
		Host.Scenes.Install();
		// Maps are reloaded before Start, so the remap test sees only what the program itself
		// restored from its data.
		DefaultMaps();
		Start();
	}

	string Keys(params string[] lines)
	{
		// Lines are typed in order and their printed output is joined, so one "look" at the end
		// reports the state after every key before it.
		return string.Concat(lines.Select(Type));
	}

	/// <summary>
	/// Writes a save as a game that has played levels leaves it.
	/// </summary>
	string Save(string name, int lastOpened, int biome, int secondsTotal)
	{
		SaveLoad save = SaveLoad.instance;
		save.CreateNewGameData();
		save.SetString("file_path", Path.Combine(Application.persistentDataPath, name));
		save.SetInt("last_opened", lastOpened);
		save.SetInt("current_level_biome", biome);
		// seconds_played is fixed at 60, while seconds_played_total is what the load list turns
		// into hours, e.g. 7200 gives "02h:00m".
		save.SetInt("seconds_played", 60);
		save.SetInt("seconds_played_total", secondsTotal);
		save.SaveCurrentGame();
		// The full path is returned, so a test can compare it with the path the game loads.
		return save.GetString("file_path");
	}

	[Fact]
	public void SplashFadesToTheTitleMenu()
	{
		Engine.LoadScene("startup");
		string splash = Type("wait 20") + Type("look");
		Assert.Contains("SplashScreen", splash);
		Assert.DoesNotContain("MainMenuPanel", splash);

		string menu = Type("wait 180") + Type("look");
		Assert.DoesNotContain("SplashScreen", menu);
		// With no saves, NewGameButton holds the focus and ContinueButton is absent.
		Assert.Contains("> NewGameButton", menu);
		Assert.DoesNotContain("ContinueButton", menu);
		Assert.Contains("ExitButton", menu);
	}

	[Fact]
	public void NewGameSavesThePickedWandAndPlaysTheIntro()
	{
		Start();
		Keys("Return", "RightArrow", "Return");
		Assert.Contains("IntroCutscene", Type("look"));
		// Single also checks that starting a new game wrote exactly one file.
		string file = Directory.GetFiles(Application.persistentDataPath).Single();
		SaveGame saved = new SaveGame();
		SaveLoad.instance.LoadFileIntoSaveGame(file, saved);
		// The RightArrow pick must set charred_switch and must leave the two other wand keys out
		// of the save.
		Assert.Equal(1, saved.ints["charred_switch"]);
		Assert.False(saved.ints.ContainsKey("vital_twig"));
		Assert.False(saved.ints.ContainsKey("nightmare"));

		Type("wait 1400");
		// The intro still holds the startup scene at 1400 frames, and the level select must load
		// within the next 120.
		Assert.Equal("startup", Engine.sceneName);
		Type("wait 120");
		Assert.Equal("level_select", Engine.sceneName);
	}

	[Fact]
	public void ContinueLoadsTheSaveOpenedLast()
	{
		string latest = null;
		Start(() =>
		{
			Save("a.save", 100, 0, 0);
			// b.save has the highest last_opened (200 against 100 and 150), so it is the one
			// Continue must load, whatever the order the files were written in.
			latest = Save("b.save", 200, 0, 0);
			Save("c.save", 150, 0, 0);
		});
		Assert.Contains("> ContinueButton", Type("look"));
		Keys("Return", "wait 40");
		Assert.Equal("level_select", Engine.sceneName);
		Assert.Equal(latest, SaveLoad.instance.GetString("file_path"));
	}

	[Fact]
	public void LoadListsEverySaveAndLoadsTheChosenOne()
	{
		Start(() =>
		{
			Save("a.save", 100, 2, 7200);
			Save("b.save", 100, 5, 90000);
			// A file that is not a save is placed in the folder, so the list shows only the two
			// saves and leaves this file on disk.
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "notes.txt"), "not a save");
		});
		string list = Keys("DownArrow", "DownArrow", "Return", "look");
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "notes.txt")));
		Assert.Contains("Location: \"Florid Peak\"", list);
		Assert.Contains("HoursPlayed: \"02h:00m\"", list);
		Assert.Contains("Location: \"Mottled Swamp\"", list);
		// 90000 seconds is 25 hours, so the hour count can go past a day.
		Assert.Contains("HoursPlayed: \"25h:00m\"", list);

		ArgonLoadGame load = (ArgonLoadGame)Object.FindObjectOfType(typeof(ArgonLoadGame));
		// The second row is read from the component's own file list, because the test cannot
		// assume an order by file name.
		string second = load.files[1].FullName;
		Keys("DownArrow", "Return", "wait 40");
		Assert.Equal("level_select", Engine.sceneName);
		Assert.Equal(second, SaveLoad.instance.GetString("file_path"));
	}

	[Fact]
	public void DeleteRemovesTheSaveOnConfirmAndKeepsItOnCancel()
	{
		Start(() =>
		{
			Save("a.save", 100, 0, 0);
			Save("b.save", 100, 0, 0);
		});
		Keys("DownArrow", "DownArrow", "Return", "RightArrow", "Return");
		Assert.Contains("> NoDeleteButton", Type("look"));
		// Return on NoDeleteButton cancels, so both files must remain.
		Type("Return");
		Assert.Equal(2, Directory.GetFiles(Application.persistentDataPath).Length);

		// The prompt is opened again, LeftArrow moves to the confirm button, and Return deletes
		// one file and one row, with the focus back on DeleteSaveButton.
		string after = Keys("Return", "LeftArrow", "Return", "look");
		Assert.Single(Directory.GetFiles(Application.persistentDataPath));
		Assert.Single(after.Split('\n'), l => l.Contains("SaveGame(Clone)"));
		Assert.Contains("> DeleteSaveButton", after);
	}

	[Fact]
	public void GraphicsSettingsApplyPersistAndReset()
	{
		Start();
		Keys("DownArrow", "DownArrow", "Return", "DownArrow", "LeftArrow", "LeftArrow", "DownArrow", "RightArrow");
		Keys("DownArrow", "DownArrow", "DownArrow", "Return");
		// Two LeftArrow presses take the field of view from 90 to 80, and one RightArrow takes
		// brightness from 50 to 51.
		Assert.Equal(80, PlayerPrefs.GetInt("field_of_view"));
		Assert.Equal(51, PlayerPrefs.GetInt("brightness"));
		Assert.Equal(0, PlayerPrefs.GetInt("bloom_enabled"));

		Restart();
		string shown = Keys("DownArrow", "DownArrow", "Return", "look");
		Assert.Contains("FieldOfViewSlider: \"80\"", shown);
		Assert.Contains("BrightnessSlider: \"51\"", shown);
		Assert.Equal(0, PlayerPrefs.GetInt("bloom_enabled"));

		// The reset must restore 90, 50 and bloom on, not the values just saved.
		string reset = Keys("UpArrow", "Return", "look");
		Assert.Contains("FieldOfViewSlider: \"90\"", reset);
		Assert.Contains("BrightnessSlider: \"50\"", reset);
		Assert.Equal(1, PlayerPrefs.GetInt("bloom_enabled"));
	}

	[Fact]
	public void GameOptionsApplyPersistAndFollowAReset()
	{
		Start();
		Keys("DownArrow", "DownArrow", "Return", "UpArrow", "UpArrow", "Return");
		Keys("LeftArrow", "DownArrow", "LeftArrow", "LeftArrow", "DownArrow", "RightArrow");
		Keys("DownArrow", "Return", "DownArrow", "Return", "DownArrow", "Return");
		// One LeftArrow takes the master slider from 100 to 99, which the listener volume reads as
		// 0.99. Two presses give the music its 0.98.
		Assert.Equal(0.99f, AudioListener.volume, 4);
		Assert.Equal(0.98f, GameObject.Find("MenuMusic").GetComponent<AudioSource>().volume, 4);
		Assert.Equal(26, PlayerPrefs.GetInt("look_sensitivity"));
		Assert.Equal(1, PlayerPrefs.GetInt("smooth_look_enabled"));
		Assert.Equal(1, PlayerPrefs.GetInt("invert_look_enabled"));
		Assert.Equal(1, QualitySettings.vSyncCount);

		Restart();
		string shown = Keys("DownArrow", "DownArrow", "Return", "UpArrow", "UpArrow", "Return", "look");
		Assert.Contains("MasterVolumeSlider: \"99\"", shown);
		Assert.Contains("MusicVolumeSlider: \"98\"", shown);
		Assert.Contains("LookSensitivitySlider: \"26\"", shown);

		// Escape leaves the sub-panel, and the reset must bring master volume back to 100 and
		// sensitivity back to 25.
		string reset = Keys("Escape", "DownArrow", "Return", "UpArrow", "Return", "look");
		Assert.Contains("MasterVolumeSlider: \"100\"", reset);
		Assert.Contains("LookSensitivitySlider: \"25\"", reset);
	}

	[Fact]
	public void RemappedKeyHoldsAfterRestartUntilReset()
	{
		Start();
		Keys("DownArrow", "DownArrow", "DownArrow", "Return");
		// Eleven rows down is the Jump binding, and Return on it waits for the next key.
		Keys(Enumerable.Repeat("DownArrow", 11).ToArray());
		Assert.Contains("Press Any Key For: Jump", Keys("wait 5", "Return", "wait 5", "look"));
		Keys("G");
		Assert.Equal("G", InputControl.instance.GetKeyboardKeyNameForAction("Jump"));

		Restart();
		Assert.Equal("G", InputControl.instance.GetKeyboardKeyNameForAction("Jump"));
		// Escape must end the listening prompt without taking a key.
		Assert.DoesNotContain("Press Any Key", Keys("DownArrow", "DownArrow", "DownArrow", "Return", "wait 5", "Escape", "Return", "look"));
		Keys("wait 5", "RightArrow", "Return", "LeftArrow", "Return");
		// The restore brings Jump back to Space, the shipped binding.
		Assert.Equal("Space", InputControl.instance.GetKeyboardKeyNameForAction("Jump"));
	}

	[Fact]
	public void HowToPlayPagesThroughTheKeysAndReturns()
	{
		Start();
		// Selection wraps: one UpArrow from NewGameButton reaches ExitButton, and two reach
		// HowToPlayButton.
		string first = Keys("UpArrow", "UpArrow", "Return", "look");
		Assert.Contains("MovingPage", first);
		Assert.Contains("Jump: \"Jump\"", first);
		Assert.Contains("Key: \"Space\"", first);
		Assert.Contains("SpellsPage", Keys("Return", "look"));
		Assert.Contains("ItemsPage", Keys("Return", "look"));

		string back = Keys("Return", "look");
		Assert.DoesNotContain("Tutorial", back);
		Assert.Contains("> HowToPlayButton", back);
	}

	[Fact]
	public void ExitQuits()
	{
		Start();
		Keys("UpArrow", "Return");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void AClickOffTheChosenSliderLeavesItsValue()
	{
		Start();
		Keys("DownArrow", "DownArrow", "Return", "DownArrow", "wait 20");
		// A click far from the slider must change neither its value nor the focus.
		string shown = Keys("mouse 1900 60 Mouse0", "wait 5", "look");
		Assert.Contains("> FieldOfViewSlider", shown);
		Assert.Contains("FieldOfViewSlider: \"90\"", shown);
	}
}
