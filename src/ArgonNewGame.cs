/*
 * Lets the player pick a starting wand, showing the choice with the active sprite. On launch it
 * creates and saves new game data holding that gift, stops the menu music, and swaps the new-game
 * panel for the cutscene with menu selection disabled. SetWand indexes the list that Start fills.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class ArgonNewGame : MonoBehaviour {
    public GameObject vitalTwig;
    public GameObject charredSwitch;
    public GameObject radiantStalk;
    public GameObject defaultButton;
    public CanvasGroup black;
    public GameObject newGameCutscene;
    public GameObject newPanel;
    public ArgonSelectionManager selectionManager;
    public GameObject mainMusic;

    public Sprite active;
    public Sprite inactive;

    /// <summary>
    /// Only vitalTwig and charredSwitch are added, so SetWand accepts 0 or 1.
    /// </summary>
    List<GameObject> wands = new List<GameObject>();
    int gift;
    
    void Start()
    {
        wands.Add(vitalTwig);
        wands.Add(charredSwitch);
        SetWand(0);
    }

    public void SetWand(int selectedGift)
    {
        gift = selectedGift;
        for(int i = 0; i < wands.Count; i++)
        {
            wands[i].GetComponent<Image>().sprite = inactive;
        }
        wands[selectedGift].GetComponent<Image>().sprite = active;
    }

    public void LaunchNewGame()
    {
        SaveLoad save = SaveLoad.instance;
        save.CreateNewGameData();
        // The gift flag is set after CreateNewGameData, so it goes into the fresh data before
        // SaveCurrentGame writes it. Gift 0 sets vital_twig and gift 1 sets charred_switch.
        switch (gift)
        {
            case 0:
                save.SetInt("vital_twig", 1);
                break;
            case 1:
                save.SetInt("charred_switch", 1);
                break;
        }
        SaveLoad.instance.SaveCurrentGame();
        //Stop playing menu music
        AudioSource[] sources = mainMusic.GetComponents<AudioSource>();
        foreach(AudioSource source in sources)
        {
            source.Stop();
        }
        newPanel.SetActive(false);
        selectionManager.enabled = false;
        newGameCutscene.SetActive(true);
    }
}
