/*
 * Scene controller that owns the game's UI panels and global state flags, and switches between
 * playing, paused, crafting, spell selection, level complete and death screens. Start publishes
 * the static instance, hides every panel, begins a fade from black and applies settings. After
 * that, Update runs the playing logic each frame unless paused, loading or in god mode. Pausing
 * and crafting follow one pattern: set a flag, change Time.timeScale, swap panels, force the
 * player stationary, reapply master volume, set the cursor and reset the interaction timer that
 * gates further menu input. Coroutines fade a black CanvasGroup in or out around scene loads and
 * the teleport to the ship.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;


public class ArgonMain : MonoBehaviour
{
    // Static Instance

    [Header("Global Systems")]
    public static ArgonMain instance;
    public InputControl input;
    public CanvasGroup black;
    public BlurOptimized blur;

    // Player

    public FPSPlayer player;
    /// <summary>
    /// Held at 1 while forceStationary is set. Otherwise it is clamped to [-1, 1] and then reduced
    /// by frame time, so it reaches 0 one second after the stationary state ends and settles just
    /// below -1.
    /// </summary>
    public float timeSinceStationary;
    public bool forceStationary = true;

    // Pause Menu

    [Header("Pause")]
    public GameObject pausePanel;
    public GameObject gameplayOverlay;

    // Death Screen

    [Header("Player Dead")]
    public DeathScreen deathScreen;
    public GameObject deathPanel;

    // Complete Screen

    [Header("Level Complete")]
    public GameObject levelCompletePanel;

    // Hud

    [Header("Heads Up Display")]
    public GameObject hudPanel;

    // World Object Panel

    [Header("Interactables: World")]
    public GameObject interactablePanel;
    /// <summary>
    /// Recomputed in UpdatePlaying: true while crafting, paused or selecting a spell, and forced
    /// true once the level is complete or failed.
    /// </summary>
    [HideInInspector] public bool playerBusy;
    /// <summary>
    /// Unscaled seconds since the last pause or crafting state change; menu input is only read once
    /// this exceeds 0.1.
    /// </summary>
    private float timeSinceInteraction;

    // Spell Slot Selector

    [Header("Interactable: Spells")]
    public GameObject spellPanel;

    // Crafting

    [Header("Interactable: Crafting")]
    public GameObject craftingPanel;

    // Loading

    [Header("Loading")]
    public GameObject loadingPanel;

    [Header("Hide Entire UI")]
    public bool showUI;
    public GameObject toggleUI;

    // Global Game State

    [Header("Global State")]
    public bool levelComplete;
    public bool levelFailed;
    /// <summary>
    /// Lets the death sequence run only once, even though levelFailed stays true on later frames.
    /// </summary>
    private bool deathScreenActivated;
    public bool loading;
    public bool paused;
    public bool crafting;
    public bool godMode;
    public bool selectingSpell;
    public float timeInLevel;
    public int enemiesKilled;

	// Initial Setup

	void Start()
    {
        // Set in Start rather than Awake, so scripts that read ArgonMain.instance before this
        // Start runs see null.
        instance = this;

        // Hide All Panels

        HideAllPanels();

        // Start Fade

        StartCoroutine(FadeFromBlack());

        // Default Locked User Cursors

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Set all the settings

        ArgonSettings.instance.SetAllSettings();

        gameplayOverlay.SetActive(true);
        toggleUI.SetActive(true);
        // UpdatePlaying is skipped until loading is set back to false.
        loading = true;
    }

    /// <summary>
    /// Leaves gameplayOverlay and toggleUI as they are; only the listed panels are turned off.
    /// </summary>
    void HideAllPanels()
    {
        hudPanel.SetActive(false);

        pausePanel.SetActive(false);
        craftingPanel.SetActive(false);
        spellPanel.SetActive(false);

        deathPanel.SetActive(false);
        levelCompletePanel.SetActive(false);
        interactablePanel.SetActive(false);

        loadingPanel.SetActive(false);
    }


    void Update()
    {
        // Playing, Do Game Stuff

        if (!paused && !loading && !godMode)
            UpdatePlaying();

        // Keep FPS player still if camera is updating, set is moving

        if (forceStationary)
            timeSinceStationary = 1.0f;
        else
        {
            // Clamp

            timeSinceStationary = Mathf.Max(timeSinceStationary, -1.0f);
            timeSinceStationary = Mathf.Min(timeSinceStationary, 1.0f);

            // Update

            timeSinceStationary -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Needs an ArgonHUD on this GameObject and a SpellSelector on spellPanel. It passes the player
    /// to both and gives the death screen the player's mouse look.
    /// </summary>
    public void AssignPlayer(FPSPlayer fpsPlayer)
    {
        player = fpsPlayer;

        var hud = GetComponent<ArgonHUD>();
        hud.AssignPlayerToHUD(fpsPlayer);

        var spellPan = spellPanel.GetComponent<SpellSelector>();
        spellPan.AssignPlayerToSpellSelector(fpsPlayer);

        deathScreen.look = player.mouseLook;
        gameplayOverlay.SetActive(true);
    }

    public void SetUIVisible(bool isVisible)
    {
        showUI = isVisible;
        toggleUI.SetActive(showUI);
    }

    /// <summary>
    /// Unscaled time keeps the level timer at real speed while crafting slows timeScale to 0.1.
    /// </summary>
    public void UpdatePlaying()
    {
        // Update Time

        timeInLevel += Time.unscaledDeltaTime;
        timeSinceInteraction += Time.unscaledDeltaTime;

        // Check For Pause

        if (!levelFailed && !levelComplete && timeSinceInteraction > .1f)
        {
            playerBusy = false;

            // Pause is checked first, so if it opens this frame, ShowCrafting and
            // ShowSpellSelector return early because paused is already true.
            ShowPauseMenu();
            ShowCrafting();
            ShowSpellSelector();

            playerBusy = crafting || paused || selectingSpell;
        }

        // Level Complete?

        if (levelComplete && !levelCompletePanel.activeSelf)
        {
            playerBusy = true;

            HideAllPanels();
            levelCompletePanel.SetActive(true);
        }

        // Level Failed?

        else if (levelFailed && !deathScreenActivated)
        {
            playerBusy = true;

            deathScreenActivated = true;
            HideAllPanels();
            
            deathPanel.SetActive(true);
            deathScreen.OnDie();
        }
    }

    // Show Pause Menu

    public void ShowPauseMenu()
    {
        // Only opens the pause menu; closing it takes a call to SetPauseState(false).
        if (input.pausePress && !crafting)
        {
            // Pause

            SetPauseState(true);
        }
    }

    // Show Crafting UI

    public void ShowCrafting()
    {
        // Bail If Pausing / Crafting

        if (paused || crafting)
        {
            return;
        }

        // Crafting Pressed

        if (input.openCraftingPress)
        {
            SetCraftingState(true);
        }
    }

    // Show Spell Selector

    public void ShowSpellSelector()
    {
        // Bail If Pausing / Crafting

        if (paused || crafting)
        {
            return;
        }

        // Save If Selecting

        spellPanel.SetActive(input.chooseSpellHold);
    }

    // Menu Buttons

    public void QuitToMenu()
    {
        Application.LoadLevel("startup");
    }
    public void QuitToDesktop()
    {
        Application.Quit();
    }

    // Auto Pause

    public void OnApplicationFocus(bool focus)
    {
        // Auto-pauses only in builds, only when focus is lost, and only while the HUD panel is
        // showing.
        if (!Application.isEditor && !focus && hudPanel.activeSelf && !paused)
        {
            SetPauseState(true);
        }
    }

    // Set Crafting

    public void SetCraftingState(bool onOff)
    {
        crafting = onOff;

        // A timeScale of 0.1 runs scaled game time at a tenth of normal speed while the crafting
        // panel is open.
        Time.timeScale = crafting ? .1f : 1;
        craftingPanel.SetActive(crafting);
        hudPanel.SetActive(!crafting);
        forceStationary = crafting;
        blur.enabled = onOff;

        // Update Volume

        var settings = ArgonSettings.instance;
        // The stored master volume is reapplied on every crafting change, both opening and
        // closing.
        settings.SetMasterVolume( settings.GetMasterVolumeSetting() );

        // Manage Cursor

        var lockMode = Application.isEditor ? CursorLockMode.None : CursorLockMode.Locked;

        Cursor.lockState = crafting ? lockMode : CursorLockMode.Locked;
        Cursor.visible = crafting;

        // Update Interaction Time

        timeSinceInteraction = 0;
    }

    // Set Pause State

    public void SetPauseState(bool pause)
    {
        // Save State, Pause Panel

        paused = pause;
        // A timeScale of 0 freezes scaled time, but Update still runs every frame.
        Time.timeScale = paused ? 0 : 1;

        pausePanel.SetActive(paused);
        gameplayOverlay.SetActive(!paused);
        forceStationary = paused;

        // Update Volume

        var settings = ArgonSettings.instance;
        settings.SetMasterVolume(settings.GetMasterVolumeSetting());

        // Manage Cursor

        var lockMode = Application.isEditor ? CursorLockMode.None : CursorLockMode.Locked;
        // Same cursor rule as crafting: freed in the editor, locked but visible in builds.
        Cursor.lockState = pause ? lockMode : CursorLockMode.Locked;
        Cursor.visible = pause;

        // Update Interaction Time

        timeSinceInteraction = 0;
    }

    // Fade From Black

    IEnumerator FadeFromBlack()
    {
        // Starts fully opaque. WaitForSeconds uses scaled time, so the 0.7 s hold stretches if
        // timeScale is lowered.
        black.gameObject.SetActive(true);
        black.alpha = 1;
        yield return new WaitForSeconds(.7f);

        float blendTime = 4f;
        float timer = 0;

        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            // Mathf.Lerp clamps t, so alpha reaches exactly 0 once timer reaches 4 s; for example,
            // after 2 s t is 0.5 and alpha is 0.5.
            float alpha = Mathf.Lerp(1.0f, 0, t);
            black.alpha = alpha;

            if (alpha <= 0)
            {
                black.gameObject.SetActive(false);
                break;
            }
            yield return null;
        }
    }

    // Go to level select

    IEnumerator FadeToLevelSelect()
    {
        black.gameObject.SetActive(true);
        float blendTime = .3f;
        float timer = 0;

        while (true)
        {
            // Uses scaled Time.deltaTime, so fade speed follows Time.timeScale.
            timer += Time.deltaTime;
            float t = timer / blendTime;
            float alpha = Mathf.Lerp(0, 1.0f, t);
            black.alpha = alpha;

            // Lerp clamps t to 1, so this is reached once timer reaches 0.3 s.
            if (alpha >= 1)
            {
                Application.LoadLevel("level_select");
                break;
            }
            yield return null;
        }

    }
    /// <summary>
    /// Fades to black over 0.3 s, then unlocks the ship door, teleports the player and fades back
    /// in through FadeFromBlack (0.7 s hold plus a 4 s fade).
    /// </summary>
    IEnumerator FadeTeleportToShip()
    {
        black.gameObject.SetActive(true);
        float blendTime = .3f;
        float timer = 0;

        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            float alpha = Mathf.Lerp(0, 1.0f, t);
            black.alpha = alpha;

            if (alpha >= 1)
            {
                ShipDoor.instance.UnlockDoor();
                PlayerTeleporter.instance.TeleportPlayerToShip();
                // The coroutine is started by its name string.
                StartCoroutine("FadeFromBlack");
                break;
            }
            yield return null;
        }
    }

    // End

    public void TriggerEndCutscene()
    {
        // Public entry point: fades to black over 0.3 s, then loads the end cutscene scene.
        StartCoroutine(FadeToEndCutscene());
    }

    IEnumerator FadeToEndCutscene()
    {
        black.gameObject.SetActive(true);
        float blendTime = .3f;
        float timer = 0;

        while (true)
        {
            timer += Time.deltaTime;
            float t = timer / blendTime;
            float alpha = Mathf.Lerp(0, 1.0f, t);
            black.alpha = alpha;

            if (alpha >= 1)
            {
                Application.LoadLevel("end_cutscene");
                break;
            }
            yield return null;
        }
    }
}
