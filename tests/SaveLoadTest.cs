/*
 * Writes a new game with one changed value, then resets the data and loads the file, so every
 * asserted value must have come from disk.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTest : World
{
	[Fact]
	public void NewGameIsSavedAndReadBack()
	{
		SaveLoad save = new GameObject("SaveLoad").AddComponent<SaveLoad>();
		save.CreateNewGameData();
		save.SetInt("adamant", 7);
		save.SaveCurrentGame();

		string file = save.GetString("file_path");
		Assert.True(File.Exists(file));
		Assert.StartsWith(Application.persistentDataPath, file);

		save.CreateNewGameData();
		save.LoadSaveGame(file);
		Assert.Equal(7, save.GetInt("adamant"));
		Assert.Equal(1, save.GetInt("level_passed"));
		Assert.Equal(1, save.GetInt("level_0"));
	}
}
