using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lists saved games from the persistent data folder and loads, continues or deletes them.
/// </summary>
public class ArgonLoadGame : MonoBehaviour {
    public ArgonSelectionManager selectionManager;
    [HeaderAttribute("The master canvas to fade to black.")]
    public CanvasGroup black;
    [HeaderAttribute("Save Game Item List")]
    public ArgonScrollList list;

    //Keep track of all files in path on game launch.
    [HideInInspector] public List<FileInfo> files = new List<FileInfo>();

    [HeaderAttribute("Confirm Delete")]
    public GameObject loadGameMenu;
    public GameObject confirmDeleteMenu;
    public ArgonSelectable loadDeleteButton;
    public ArgonSelectable noDeleteButton;

    void Start()
    {
        ToggleConfirmDelete(false);
        ReloadSaveGameList();
    }

    /// <summary>
    /// Called from a button that directs which save game to load by the file's index in `files` list.
    /// </summary>
    public void LaunchLoadGame()
    {
        if(files.Count == 0)
        {
            return;
        }
        int fileToOpenIndex = list.GetSelectedIndex();
        LaunchSavedGame(fileToOpenIndex);
    }

    /// <summary>
    /// Opens the last saved game by date opened. Check's all saved games for `last_opened` Int.
    /// </summary>
    public void ContinueLatestGame()
    {
        if (files.Count == 0)
        {
            return;
        }
        // Saves whose last_opened is 0 or less are never picked; if every save is like that the
        // first save is used.
        int mostRecentDate = 0;
        int mostRecentDateIndex = 0;
        // One SaveGame is reused for every file, each load filling it again.
        SaveGame latestSave = new SaveGame();
		for(int i = 0; i < files.Count; i++)
        {
            SaveLoad.instance.LoadFileIntoSaveGame(files[i].FullName, latestSave);
            if(latestSave.ints["last_opened"] > mostRecentDate)
            {
                mostRecentDateIndex = i;
                mostRecentDate = latestSave.ints["last_opened"];
            }
        }
        LaunchSavedGame(mostRecentDateIndex);
    }

    /// <summary>
    /// Calls to fade and launch a saved game.
    /// </summary>
    /// <param name="fileIndex"></param>
    void LaunchSavedGame(int fileIndex)
    {
        // fileIndex must be a valid index into files.
        string filePath = files[fileIndex].FullName;
        SaveLoad.instance.LoadSaveGame(filePath);
        // Started by name so it can be stopped by name.
        StartCoroutine("FadeAndLaunch");
    }
    
    /// <summary>
    /// Toggle confirm delete panel. Need to do this in script because you cannot extend navigation direction from button selectables below and above.
    /// </summary>
    /// <param name="confirm">If delete or not.</param>
    public void ToggleConfirmDelete(bool confirm)
    {
        loadGameMenu.SetActive(!confirm);
        confirmDeleteMenu.SetActive(confirm);
        if (confirm)
        {
            selectionManager.SetCurrentSelection(noDeleteButton);
        }
        else
        {
            selectionManager.SetCurrentSelection(loadDeleteButton);
        }
    }

    IEnumerator FadeAndLaunch()
    {
        black.gameObject.SetActive(true);
        float blendTime = 0.5f;
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            float alpha = Mathf.Lerp(0, 1, t);
            black.alpha = alpha;
            // Breaks once t reaches 1, i.e. after blendTime seconds.
            if(alpha >= 1f)
            {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
        Application.LoadLevel("level_select");
        yield break;
    }

    /// <summary>
    /// Delete's the save game at list's selected index.
    /// </summary>
    public void DeleteSelectedSaveGame()
    {
        if(files.Count == 0)
        {
            return;
        }
        int selectedIndex = list.GetSelectedIndex();
        // Deleting rebuilds both files and the item list, keeping the two aligned by index.
        if (files[selectedIndex] != null)
        {
            files[selectedIndex].Delete();
            ReloadSaveGameList();
        }
    }

    //Helper functions to parse data from the save game file data.
    string GetLocationString(SaveGame save)
    {
        int currentBiome = save.ints["current_level_biome"];
        return Biome.Labels[currentBiome];
    }

    string GetHoursPlayedString(SaveGame save)
    {
        // Whole seconds of every level played; a save that has played none has no total yet.
        save.ints.TryGetValue("seconds_played_total", out int hoursPlayed);
        TimeSpan ts = TimeSpan.FromSeconds(hoursPlayed);
        return string.Format("{0:D2}h:{1:D2}m", (int)ts.TotalHours, ts.Minutes);
    }

    string GetDateStartedString(SaveGame save)
    {
        return save.strings["start_date"];
    }
    
    /// <summary>
    /// Clear current save game list and populate new one.
    /// </summary>
    public void ReloadSaveGameList()
    {
        list.ClearItems();
        files.Clear();

        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
        //dir.GetFiles() returns cached values on recall...
        FileInfo[] saveGameFiles = dir.GetFiles("*.save");

        SaveGame save = new SaveGame();
        // Only .save files are read; those below the current version, or with no version, are
        // deleted from disk, not just hidden.
        for (int i = 0; i < saveGameFiles.Length; i++)
        {
            SaveLoad.instance.LoadFileIntoSaveGame(saveGameFiles[i].FullName, save);
            //Check if save file is outdated. Can live... but is not needed anymore. Thanks backwards compat.
            if (!save.ints.ContainsKey("version") || save.ints["version"] < SaveLoad.CURRENT_VERSION)
            {
                Debug.Log("Deleted old save game");
                saveGameFiles[i].Delete();
            }
            else
            {
                // files and the list items are added in the same order, so the list's selected
                // index maps onto files.
                files.Add(saveGameFiles[i]);
                ArgonLoadItemUI item = list.AddItem().gameObject.GetComponent<ArgonLoadItemUI>();
                item.locationText.text = GetLocationString(save);
                item.hoursPlayedText.text = GetHoursPlayedString(save);
                item.dateStartedText.text = GetDateStartedString(save);
                item.loadGame = this;
            }
        }
        list.SetSelection(0, true);
    }
}
