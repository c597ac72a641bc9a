/*
 * Builds the title scene. It creates the input, save, settings and selection singletons and the
 * menu music, then a 1920x1080 canvas run by ArgonStartup. The canvas holds the splash, the title
 * and one ArgonTabbedPanels with seven tabs. Each tab is created hidden by Panel and filled with
 * selectables made by the local Button, Slider and Toggle helpers, which take a confirm action and
 * a cancel action. Column and Row then link the selectables for directional movement. At the end,
 * tabs.panels and tabs.defaultSelectables are filled in the same order that the ShowPanel indices
 * use.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "startup": the singletons every scene of the game expects, the menu music, the splash and
		/// the title menu's panels (main menu, new game, load, graphics, game options, controls, how to
		/// play) and the intro cutscene.
		/// </summary>
		static void Startup()
		{
			Make("InputControl").AddComponent<InputControl>();
			Make("SaveLoad").AddComponent<SaveLoadSeeder>();
			Make("Settings").AddComponent<ArgonSettingsSeeder>();
			ArgonSelectionManager selection = Make("SelectionManager").AddComponent<ArgonSelectionManager>();
			GameObject music = Make("MenuMusic");
			// MusicVolumeAdjuster drives the AudioSource on the same object. That object is later
			// handed to newGame as mainMusic.
			music.AddComponent<MusicVolumeAdjuster>().musicSource = music.AddComponent<AudioSource>();

			// The screen: a 1920x1080 canvas, screen point (0, 0) at its bottom-left corner.
			RectTransform canvas = UI("Canvas", null).GetComponent<RectTransform>();
			canvas.sizeDelta = new Vector2(1920, 1080);
			canvas.position = new Vector3(960, 540, 0);
			ArgonStartup startup = canvas.gameObject.AddComponent<ArgonStartup>();
			startup.splashScreen = UI("SplashScreen", canvas);
			startup.titleBackground = UI("TitleBackground", canvas);
			// Made with Make rather than UI. The same CanvasGroup becomes loadGame.black.
			startup.black = Make("Black", canvas).AddComponent<CanvasGroup>();
			UI("BuildNumber", canvas).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<SetBuildNumberText>();

			// The tabs are off until ArgonStartup enables them at the end of the splash.
			GameObject menus = UI("Menus", canvas);
			ArgonTabbedPanels tabs = menus.AddComponent<ArgonTabbedPanels>();
			tabs.enabled = false;
			tabs.selectionManager = selection;
			startup.tabManager = tabs;
			// ArgonStartup hears about every tab switch.
			tabs.panelSwitched.AddListener(startup.PanelSwitchedCallback);
			// One GoBack delegate is shared as the cancel action of most buttons, sliders and
			// checkmarks below.
			UnityAction back = tabs.GoBack;
			// On an object that is always active: the saves are listed (and the wands readied) at the first
			// frame, before the main menu asks whether there is a save to continue.
			ArgonLoadGame loadGame = menus.AddComponent<ArgonLoadGame>();
			// Lives on Menus next to ArgonLoadGame, so it is active whatever tab is showing.
			ArgonNewGame newGame = menus.AddComponent<ArgonNewGame>();

			Transform main = Panel("MainMenuPanel");
			ArgonMainMenu mainMenu = main.gameObject.AddComponent<ArgonMainMenu>();
			mainMenu.selectionManager = selection;
			mainMenu.loadGame = loadGame;
			// Continue goes straight to loadGame and switches no tab.
			mainMenu.continueButton = Button("ContinueButton", main, loadGame.ContinueLatestGame, null);
			// The ShowPanel indices follow tabs.panels: 1 is new game, 2 load, 3 graphics, 5
			// controls and 6 how to play. Main menu buttons get no cancel action.
			mainMenu.newButton = Button("NewGameButton", main, () => tabs.ShowPanel(1), null);
			ArgonSelectable load = Button("LoadButton", main, () => tabs.ShowPanel(2), null);
			ArgonSelectable settings = Button("SettingsButton", main, () => tabs.ShowPanel(3), null);
			ArgonSelectable controlsButton = Button("ControlsButton", main, () => tabs.ShowPanel(5), null);
			ArgonSelectable howToButton = Button("HowToPlayButton", main, () => tabs.ShowPanel(6), null);
			mainMenu.exitButton = Button("ExitButton", main, startup.ExitApplication, null);
			// Moving down from Exit wraps back to Continue.
			Column(mainMenu.continueButton, mainMenu.newButton, load, settings, controlsButton, howToButton, mainMenu.exitButton);
			// Both the first selection and the main tab's default selectable are New Game, not
			// Continue.
			selection.firstSelected = mainMenu.newButton;

			// New game: the highlighted wand is the chosen one; confirm starts the game and its intro.
			Transform newPanel = Panel("NewGamePanel");
			ArgonSelectable vitalTwig = Button("VitalTwigButton", newPanel, newGame.LaunchNewGame, back);
			ArgonSelectable charredSwitch = Button("CharredSwitchButton", newPanel, newGame.LaunchNewGame, back);
			// Both buttons launch the game, but selecting one sets the wand first. Highlighting
			// Charred Switch calls SetWand(1), so confirming starts with that wand.
			vitalTwig.onSelect.AddListener(() => newGame.SetWand(0));
			charredSwitch.onSelect.AddListener(() => newGame.SetWand(1));
			vitalTwig.right = charredSwitch;
			charredSwitch.left = vitalTwig;
			newGame.vitalTwig = vitalTwig.gameObject;
			newGame.charredSwitch = charredSwitch.gameObject;
			vitalTwig.gameObject.AddComponent<Image>();
			charredSwitch.gameObject.AddComponent<Image>();
			newGame.newPanel = newPanel.gameObject;
			newGame.selectionManager = selection;
			newGame.mainMusic = music;
			// The cutscene is a child of the canvas, outside Menus, and stays inactive until
			// something turns it on.
			newGame.newGameCutscene = UI("IntroCutscene", canvas);
			newGame.newGameCutscene.AddComponent<RawImage>();
			newGame.newGameCutscene.AddComponent<ArgonCutscene>().movie = new MovieTexture();
			newGame.newGameCutscene.SetActive(false);

			// Load: the list of saves, Load and Delete, and the delete confirmation.
			Transform loadPanel = Panel("LoadPanel");
			loadGame.selectionManager = selection;
			loadGame.black = startup.black;
			// The save row template has no parent. List below passes it to Engine.MakePrefab and
			// keeps it as the item prefab.
			GameObject saveItem = UI("SaveGame", null);
			ArgonLoadItemUI saveItemUI = saveItem.AddComponent<ArgonLoadItemUI>();
			saveItemUI.locationText = Text("Location", saveItem.transform);
			saveItemUI.hoursPlayedText = Text("HoursPlayed", saveItem.transform);
			saveItemUI.dateStartedText = Text("DateStarted", saveItem.transform);
			loadGame.list = List("SaveList", loadPanel, saveItem);
			loadGame.loadGameMenu = UI("LoadMenu", loadPanel);
			ArgonSelectable loadSave = Button("LoadSaveButton", loadGame.loadGameMenu.transform, loadGame.LaunchLoadGame, back);
			// Delete only opens the confirmation, through ToggleConfirmDelete(true).
			loadGame.loadDeleteButton = Button("DeleteSaveButton", loadGame.loadGameMenu.transform, () => loadGame.ToggleConfirmDelete(true), back);
			Row(loadSave, loadGame.loadDeleteButton);
			loadGame.confirmDeleteMenu = UI("ConfirmDeletePanel", loadPanel);
			UnityAction keep = () => loadGame.ToggleConfirmDelete(false);
			ArgonSelectable yesDelete = Button("YesDeleteButton", loadGame.confirmDeleteMenu.transform, loadGame.DeleteSelectedSaveGame, keep);
			// Yes runs DeleteSelectedSaveGame first and then keep, which closes the confirmation.
			// Cancelling on Yes only closes it.
			yesDelete.onClick.AddListener(keep);
			// No does the same thing, keep, on both confirm and cancel.
			loadGame.noDeleteButton = Button("NoDeleteButton", loadGame.confirmDeleteMenu.transform, keep, keep);
			Row(yesDelete, loadGame.noDeleteButton);

			// Graphics (the Settings button), with the way on to the game options.
			Transform graphicsPanel = Panel("GraphicsPanel");
			GraphicsUI graphics = graphicsPanel.gameObject.AddComponent<GraphicsUI>();
			// The resolution slider and the fullscreen checkmark both call ApplyScreenSettings.
			graphics.resolutionScrollbar = Slider("ResolutionSlider", graphicsPanel, graphics.ApplyScreenSettings);
			graphics.fovScrollbar = Slider("FieldOfViewSlider", graphicsPanel, graphics.ApplyFOV);
			graphics.brightnessScrollbar = Slider("BrightnessSlider", graphicsPanel, graphics.ApplyBrightness);
			graphics.fullscreenCheckmark = Toggle("FullscreenCheckmark", graphicsPanel, graphics.ApplyScreenSettings);
			graphics.oceanReflectionCheckmark = Toggle("OceanReflectionsCheckmark", graphicsPanel, graphics.ApplyOceanReflections);
			graphics.bloomCheckmark = Toggle("BloomCheckmark", graphicsPanel, graphics.ApplyBloom);
			graphics.fpsCheckmark = Toggle("FPSCheckmark", graphicsPanel, graphics.ApplyFPS);
			graphics.fxaaCheckmark = Toggle("FXAACheckmark", graphicsPanel, graphics.ApplyFXAA);
			// Ten entries in the column, so moving down from Reset wraps to the resolution slider.
			// Sel fetches the ArgonSelectable that Toggle put on each checkmark's object.
			Column(graphics.resolutionScrollbar.selectable, graphics.fovScrollbar.selectable, graphics.brightnessScrollbar.selectable,
				Sel(graphics.fullscreenCheckmark), Sel(graphics.oceanReflectionCheckmark), Sel(graphics.bloomCheckmark),
				Sel(graphics.fpsCheckmark), Sel(graphics.fxaaCheckmark),
				Button("GameOptionsButton", graphicsPanel, () => tabs.ShowPanel(4), back),
				Button("ResetButton", graphicsPanel, graphics.ResetAll, back));

			Transform optionsPanel = Panel("GameOptionsPanel");
			GameOptionsUI options = optionsPanel.gameObject.AddComponent<GameOptionsUI>();
			options.masterVolumeScrollbar = Slider("MasterVolumeSlider", optionsPanel, options.ApplyMasterVolume);
			options.musicVolumeScrollbar = Slider("MusicVolumeSlider", optionsPanel, options.ApplyMusicVolume);
			options.lookSensitivityScrollbar = Slider("LookSensitivitySlider", optionsPanel, options.ApplyLookSensitivity);
			options.smoothCheckmark = Toggle("SmoothLookCheckmark", optionsPanel, options.ApplyLookSmooth);
			options.invertCheckmark = Toggle("InvertLookCheckmark", optionsPanel, options.ApplyInvertLook);
			options.vsyncCheckmark = Toggle("VSyncCheckmark", optionsPanel, options.ApplyVSync);
			// Six entries, so moving down from VSync wraps to master volume.
			Column(options.masterVolumeScrollbar.selectable, options.musicVolumeScrollbar.selectable, options.lookSensitivityScrollbar.selectable,
				Sel(options.smoothCheckmark), Sel(options.invertCheckmark), Sel(options.vsyncCheckmark));

			// Controls: the list of actions (confirm on a row remaps it), reset, and their prompts.
			Transform controlsPanel = Panel("ControlsPanel");
			ControlsUI controls = controlsPanel.gameObject.AddComponent<ControlsUI>();
			// Whatever ControlsUI raises through goBack steps the tabs back.
			controls.goBack.AddListener(back);
			controls.actionListView = UI("ActionListView", controlsPanel);
			GameObject actionRow = UI("Action", null);
			ArgonControlListItem actionRowUI = actionRow.AddComponent<ArgonControlListItem>();
			actionRowUI.actionText = actionRow.AddComponent<TextMeshProUGUI>();
			actionRowUI.keyText = Text("Key", actionRow.transform);
			actionRowUI.mouseText = Text("Mouse", actionRow.transform);
			actionRowUI.joystickText = Text("Joystick", actionRow.transform);
			controls.actionList = List("ActionList", controls.actionListView.transform, actionRow);
			// The remap button gets no confirm listener here. Its cancel calls controls.GoBack
			// instead of the shared back.
			controls.remapButton = Button("RemapButton", controls.actionListView.transform, null, controls.GoBack);
			Row(controls.remapButton, Button("ResetControlsButton", controls.actionListView.transform, controls.AskResetControlSettings, controls.GoBack));
			controls.pressAnyKeyPanel = UI("PressAnyKeyPanel", controlsPanel);
			// The press-any-key selectable has no confirm or cancel listener.
			controls.pressAnyKey = Button("PressAnyKey", controls.pressAnyKeyPanel.transform, null, null);
			controls.pressAnyKeyInstructions = controls.pressAnyKey.gameObject.AddComponent<TextMeshProUGUI>();
			controls.pressAnyKeyPanel.SetActive(false);
			controls.confirmResetPanel = UI("ConfirmResetPanel", controlsPanel);
			UnityAction cancelReset = controls.CancelResetControlSettings;
			controls.confirmResetButton = Button("ConfirmResetButton", controls.confirmResetPanel.transform, controls.ConfirmResetControlSettings, cancelReset);
			// Cancel Reset, and cancelling on either reset button, both end in
			// CancelResetControlSettings.
			controls.cancelResetButton = Button("CancelResetButton", controls.confirmResetPanel.transform, cancelReset, cancelReset);
			Row(controls.confirmResetButton, controls.cancelResetButton);
			controls.confirmResetPanel.SetActive(false);

			// How to play: pages of actions with their keys; HowToPlayManager reads confirm and cancel itself.
			Transform howToPanel = Panel("HowToPlayPanel");
			HowToPlayManager howTo = howToPanel.gameObject.AddComponent<HowToPlayManager>();
			howTo.tabbledPanels = tabs;
			howTo.panel = UI("Tutorial", howToPanel);
			howTo.panels = new[]
			{
				Page("MovingPage", "Move_Vertical", "Move", "Jump", "Jump"),
				Page("SpellsPage", "Fire", "Cast the spell", "Choose_Spell", "Choose a spell"),
				Page("ItemsPage", "Collect", "Collect", "Open_Crafting", "Craft")
			};

			// The order matters: index i here is the tab that ShowPanel(i) opens and that
			// defaultSelectables[i] selects first.
			tabs.panels = new[] { main.gameObject, newPanel.gameObject, loadPanel.gameObject, graphicsPanel.gameObject,
				optionsPanel.gameObject, controlsPanel.gameObject, howToPanel.gameObject };
			// The seventh default selectable is created here, on the how-to panel, since
			// HowToPlayManager handles confirm and cancel itself.
			tabs.defaultSelectables = new[] { mainMenu.newButton, vitalTwig, loadSave, graphics.resolutionScrollbar.selectable,
				options.masterVolumeScrollbar.selectable, controls.remapButton, howTo.panel.AddComponent<ArgonSelectable>() };

			// A tab of the menu, hidden until shown.
			Transform Panel(string name)
			{
				// Every tab is created inside Menus, so ArgonTabbedPanels on that object holds
				// them all.
				GameObject panel = UI(name, menus.transform);
				panel.SetActive(false);
				return panel.transform;
			}

			// A selectable calling click when confirmed and cancel when cancelled.
			ArgonSelectable Button(string name, Transform parent, UnityAction click, UnityAction cancel)
			{
				// A null click or cancel adds no listener for that event. The button can still
				// have listeners attached later.
				ArgonSelectable button = UI(name, parent).AddComponent<ArgonSelectable>();
				if (click != null)
				{
					button.onClick.AddListener(click);
				}
				if (cancel != null)
				{
					button.onCancel.AddListener(cancel);
				}
				return button;
			}

			// A slider showing its value as its text; cancel goes back.
			ArgonScrollBar Slider(string name, Transform parent, UnityAction changed)
			{
				// The slider is a Button whose cancel is back. Its text and background are added
				// to the same object, and the handle is a child.
				ArgonSelectable button = Button(name, parent, null, back);
				ArgonScrollBar bar = button.gameObject.AddComponent<ArgonScrollBar>();
				bar.selectable = button;
				bar.text = button.gameObject.AddComponent<TextMeshProUGUI>();
				bar.background = button.gameObject.AddComponent<Image>();
				bar.sliderHandle = UI("Handle", button.transform).AddComponent<Image>();
				// changed runs whenever the bar's value changes. For example, the volume sliders
				// call their Apply methods at that point.
				bar.valueChanged.AddListener(changed);
				return bar;
			}

			// A checkmark that flips and applies its setting when confirmed; cancel goes back.
			ArgonToggleSelectableImage Toggle(string name, Transform parent, UnityAction apply)
			{
				ArgonSelectable button = Button(name, parent, null, back);
				button.gameObject.AddComponent<Image>();
				ArgonToggleSelectableImage toggle = button.gameObject.AddComponent<ArgonToggleSelectableImage>();
				// The flip is added before apply. UnityEvent runs listeners in the order they were
				// added, so apply runs after the checkmark has already flipped.
				button.onClick.AddListener(toggle.OnClick);
				button.onClick.AddListener(apply);
				return toggle;
			}

			// Gets the ArgonSelectable on the same object as c, or null if there is none.
			ArgonSelectable Sel(Component c)
			{
				return c.GetComponent<ArgonSelectable>();
			}

			// A scrolling list under parent whose items are copies of the item template.
			ArgonScrollList List(string name, Transform parent, GameObject item)
			{
				ArgonScrollList list = UI(name, parent).AddComponent<ArgonScrollList>();
				// The mask is the list's own rect, and the items go into its Items child.
				list.canScroll = true;
				list.maskTransform = list.GetComponent<RectTransform>();
				list.itemContainer = UI("Items", list.transform).GetComponent<RectTransform>();
				// The template passed in is passed to Engine.MakePrefab here and then used as the
				// item prefab.
				Engine.MakePrefab(item);
				list.itemPrefab = item;
				return list;
			}

			// A tutorial page: rows of (action name, description) showing the action's keys.
			GameObject Page(string name, params string[] actions)
			{
				GameObject page = UI(name, howTo.panel.transform);
				// The actions must come in pairs. With an odd count, actions[i + 1] runs past the
				// end and throws. For example, ("Move_Vertical", "Move", "Jump", "Jump") gives two
				// rows, named Move_Vertical and Jump.
				for (int i = 0; i < actions.Length; i += 2)
				{
					ArgonInstructionText row = UI(actions[i], page.transform).AddComponent<ArgonInstructionText>();
					row.actionName = actions[i];
					row.actionDesc = actions[i + 1];
					row.descText = row.gameObject.AddComponent<TextMeshProUGUI>();
					row.keyboardText = Text("Key", row.transform);
					row.joystickText = Text("Joystick", row.transform);
				}
				// Every page starts hidden.
				page.SetActive(false);
				return page;
			}

			// Links the selectables top to bottom, the last wrapping round to the first.
			void Column(params ArgonSelectable[] items)
			{
				for (int i = 0; i < items.Length; i++)
				{
					// The index (i + 1) % Length wraps around. For A, B, C: A.down is B, B.down is
					// C and C.down is A, and the up links mirror these. A single item points up
					// and down to itself, and an empty call does nothing.
					items[i].down = items[(i + 1) % items.Length];
					items[(i + 1) % items.Length].up = items[i];
				}
			}

			// Links the selectables left to right.
			void Row(params ArgonSelectable[] items)
			{
				// No wrap here. For A and B, A.right is B and B.left is A, and the outer ends keep
				// whatever links they already had.
				for (int i = 0; i + 1 < items.Length; i++)
				{
					items[i].right = items[i + 1];
					items[i + 1].left = items[i];
				}
			}
		}
	}
}
