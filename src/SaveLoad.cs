/*
 * Keeps save state in two key-value stores, one for ints and one for strings, and writes them to a
 * binary file as delimited text. In a web player the same getters and setters use PlayerPrefs
 * instead. The SaveLoad component becomes the static instance in Awake and persists across scene
 * loads. Saving needs the file_path string that CreateNewGameData or a loaded file provides. On
 * save each dictionary is flattened to "key|value,key|value" text and only SaveData is serialized,
 * and on load the binder accepts only SaveData before the text is split back into dictionaries.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

[Serializable]
public class SaveData
{
	public string strings = string.Empty;
	public string ints = string.Empty;
}

// Only SaveData may be read back from a save file
sealed class SaveDataBinder : SerializationBinder
{
	/// <summary>
	/// Throwing here aborts Deserialize, which LoadFileIntoSaveGame catches and replaces with an
	/// empty SaveData.
	/// </summary>
	public override Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(SaveData).FullName) {
			return typeof(SaveData);
		}
		throw new SerializationException("Unexpected type in save file: " + typeName);
	}
}

public class SaveGame
{
	public BinaryFormatter formatter;
	public Dictionary<string, int> ints;
	public Dictionary<string, string> strings;
	public SaveData data;

	public SaveGame()
	{
		formatter = new BinaryFormatter();
		formatter.Binder = new SaveDataBinder();
		ints = new Dictionary<string, int>();
		strings = new Dictionary<string, string>();
		data = new SaveData();
	}
}

public class SaveLoad : MonoBehaviour 
{
	public static SaveLoad instance;
	public static int CURRENT_VERSION = 1;

	private SaveGame saveGame;


	public void Awake()
	{
		Init();
	}

	/// <summary>
	/// Calling this again replaces saveGame with an empty one, discarding any loaded values.
	/// </summary>
	public void Init()
	{
		instance = this;
		saveGame = new SaveGame();
		DontDestroyOnLoad(this);
	}

	public void CreateNewGameData()
	{
		saveGame = new SaveGame();

		// Make a new save file
		string saveAs = System.DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss") + ".save";
		string path = Application.persistentDataPath;
		// The file name is derived from the current local time, so a new game never reuses an
		// existing save path unless two are created within the same second.
		string filePath = Path.Combine(path, Path.GetFileName(saveAs));
		SetString("file_path", filePath);
		
		// Defaults
		SetInt("version", CURRENT_VERSION);
		SetInt("seed", UnityEngine.Random.Range(int.MinValue, int.MaxValue));
		SetString("start_date", System.DateTime.Now.ToString("yyyy/MM/dd hh.mm"));
		SetInt("seconds_played", 0);
		
		SetInt("level_passed", 1);
		
		SetInt("current_level", 0);
		SetInt("current_level_biome", 0);
				
		SetInt("tutorial_played", 0);

		// Creates level_0 through level_99, with only level_0 unlocked.
		for (int i = 0; i < 100; i++) {
			string key = "level_" + i;
			int passed = 0;
			
			if (i == 0) {
				passed = 1;		// the first level is always unlocked
			}

			SetInt(key, passed);
		}

		UpdateLastOpenedTime();

		SetInt("health", 100);
		SetInt("mana", 200);
		
		SetInt("adamant", 0);
		SetInt("flamestone", 0);

		SetInt("diamond", 1);
		SetInt(SpellType.spellLevelKeys[0], 1);

		// The wand
		SetInt("radiant_stalk", 1);

		// This is last so we can make sure all items are created first
		SetAsFloat("version", 0.3f);
	}

	/// <summary>
	/// Both dictionaries are flattened into SaveData just before writing, and File.Create
	/// overwrites any existing file at that path.
	/// </summary>
	public void SaveCurrentGame()
	{
		if (Application.isWebPlayer) {
			Debug.LogWarning("This is a WebPlayer! I shouldn't even be called!");
		} 
		else {
			
			// Serialize to data
			saveGame.data.strings = StringDictToString(saveGame.strings);
			saveGame.data.ints = IntDictToString(saveGame.ints);

			// Save file
			string filePath = saveGame.strings["file_path"];
			FileStream file = File.Create(filePath);
			saveGame.formatter.Serialize(file, saveGame.data);
			file.Close();
		}
	}

	/// <summary>
	/// Removes only the file; the values in memory remain until Init or a load replaces them.
	/// </summary>
	public void DeleteCurrentGame()
	{
		string filePath = GetString("file_path");
		if(System.IO.File.Exists(filePath))
		{
			System.IO.File.Delete(filePath);
		}
	}

	public void LoadSaveGame(string filePath)
	{
		LoadFileIntoSaveGame(filePath, saveGame);
		UpdateLastOpenedTime();
	}

	/// <summary>
	/// File.Open throws if the file is missing, and that is not caught. A failed deserialize yields
	/// empty SaveData, whose empty strings parse to empty dictionaries.
	/// </summary>
	public void LoadFileIntoSaveGame(string filePath, SaveGame save)
	{
		if (Application.isWebPlayer) {
			Debug.Log("Loading everything from PlayerPrefs");
			return;
		}

		// Load file
		FileStream file = File.Open(filePath, FileMode.Open);
		
		// Deserialize
		try
		{
			save.data = (SaveData)save.formatter.Deserialize(file);
		}
		catch	// Can happen if data file is too old
		{
			Debug.LogWarning("Couldn't deserialize SaveGame. Creating new!");
			save.data = new SaveData();
		}
		file.Close();
		
		save.ints = StringToIntDict(save.data.ints);
		save.strings = StringToStringDict(save.data.strings);
	}

	void UpdateLastOpenedTime()
	{
		DateTime currentDate = DateTime.UtcNow;
		DateTime unixDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// Seconds since the Unix epoch in UTC, cast to int.
		int secondsNow = (int) (currentDate - unixDate).TotalSeconds;

		SetInt("last_opened", secondsNow);
	}


	/// <summary>
	/// The value check is needed because '|' and ',' are the delimiters that StringToStringDict
	/// splits on.
	/// </summary>
	public void SetString(string id, string value)
	{
		// SaveData works by string splitting using | and ,
		// Ensure our data doesn't interfere with formatting
		bool containsBar = value.IndexOf("|", StringComparison.OrdinalIgnoreCase) >= 0;
		bool containsComma = value.IndexOf(",", StringComparison.OrdinalIgnoreCase) >= 0;
		if (containsBar || containsComma) {
			throw new System.Exception("Supplied string contains a bar or comma. This breaks the serializer.");
		}

		if (Application.isWebPlayer) {
			PlayerPrefs.SetString(id, value);
		}
		else {
			saveGame.strings[id] = value;
		}
	}

	// Returns empty string if no value
	public string GetString(string id)
	{
		if (Application.isWebPlayer) {
			return PlayerPrefs.HasKey(id) ? PlayerPrefs.GetString(id) : string.Empty;
		}
		else {
			return saveGame.strings.ContainsKey(id) ? saveGame.strings[id] : string.Empty;
		}
	}

	public void SetInt(string id, int value)
	{
		if (Application.isWebPlayer) {
			PlayerPrefs.SetInt(id, value);
		}
		else {
			saveGame.ints[id] = value;
		}
	}

	// Returns 0 if no value
	public int GetInt(string id)
	{
		if (Application.isWebPlayer) {
			return PlayerPrefs.HasKey(id) ? PlayerPrefs.GetInt(id) : 0;
		}
		else {
			return saveGame.ints.ContainsKey(id) ? saveGame.ints[id] : 0;
		}
	}

	/// <summary>
	/// Any nonzero int reads as true, and a missing key reads as false.
	/// </summary>
	public bool GetAsBool(string id)
	{
		return Convert.ToBoolean(GetInt(id));
	}
	public bool GetFloatAsBool(string id)
	{
		return Convert.ToBoolean(GetAsFloat(id));
	}
	public void SetAsBool(string id, bool value)
	{
		SetInt(id, Convert.ToInt32(value));
	}

	/// <summary>
	/// Formats with the invariant culture, so 0.3 becomes "0.3", never "0,3", which SetString would
	/// reject.
	/// </summary>
	public void SetAsFloat(string id, float value)
	{
		SetString(id, value.ToString(CultureInfo.InvariantCulture));
	}
	public float GetAsFloat(string id)
	{
		// A missing key gives an empty string, which is returned as 0 before parsing.
		string s = GetString(id);
		if (s == string.Empty) {
			return 0;
		}
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	public void AddToInt(string id, int value)
	{
		SetInt(id, GetInt(id) + value);
	}
	public void AddToFloat(string id, float value)
	{
		SetAsFloat(id, GetAsFloat(id) + value);
	}


	/// <summary>
	/// Splitting "health|100,mana|200" gives health, 100, mana, 200, which are read in pairs.
	/// Duplicate keys make Add throw, and non-numeric values make int.Parse throw.
	/// </summary>
	private Dictionary<string, int> StringToIntDict(string s)
	{
		Dictionary<string, int> resultDict = new Dictionary<string, int>();
		
		if (s == null) {
			Debug.LogWarning("Could not create dictionary, because string is null!");
			return resultDict;
		}
		
		string[] dictStrings = s.Split(new char[] {'|', ','}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < dictStrings.Length; i += 2) {
			resultDict.Add(dictStrings[i], int.Parse(dictStrings[i+1]));
		}
		return resultDict;
	}

	private Dictionary<string, string> StringToStringDict(string s)
	{
		Dictionary<string, string> resultDict = new Dictionary<string, string>();
		
		if (s == null) {
			Debug.LogWarning("Could not create dictionary, because string is null!");
			return resultDict;
		}
		
		string[] dictStrings = s.Split(new char[] {'|', ','}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < dictStrings.Length; i += 2) {
			resultDict.Add(dictStrings[i], dictStrings[i+1]);
		}

		return resultDict;
	}

	// int
	private string IntDictToString(Dictionary<string, int> d)
	{
		string result = string.Empty;
		foreach (KeyValuePair<string, int> pair in d)
		{
			// For example, {health:100, mana:200} becomes "health|100,mana|200," before the
			// trailing comma is trimmed.
			result += pair.Key + "|" + pair.Value + ",";
		}
		
		// Get rid of last comma
		result = result.TrimEnd(new char[] {','});

		return result;
	}

	// string
	private string StringDictToString(Dictionary<string, string> d)
	{
		string result = string.Empty;
		foreach (KeyValuePair<string, string> pair in d)
		{
			result += pair.Key + "|" + pair.Value + ",";
		}
		
		// Get rid of last comma
		result = result.TrimEnd(new char[] {','});

		return result;
	}
}
