/*
 * Builds the playable island scene in a fixed order, because later steps read objects made by
 * earlier ones. The singletons and the camera with its effects come first, then the terrain.
 * LevelSky can then fetch the camera's CameraUnderwater, and its TimeOfDay is passed on to the
 * enemies, the ship and the quests. The HUD canvas gives ArgonMain its panels, and the
 * interaction, notification, quest and tutorial parts are built into them. LevelShip runs last but
 * one: it needs the loading panel, the tutorial manager and the ship camera toggle. The ObjectPool
 * on Singletons is the one pool shared by enemies, items and spells.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using TMPro;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Scene "procedural_level": the singletons, the camera, the sky, the generated terrain, the HUD
		/// canvas with ArgonMain and its panels, and the ship that brings the player to the island.
		/// </summary>
		static void ProceduralLevel()
		{
			// Kept in a variable because ArgonMain.input gets this same component further down.
			InputControl input = Make("InputControl").AddComponent<InputControl>();
			Make("Settings").AddComponent<ArgonSettingsSeeder>();
			GameObject singletons = Make("Singletons");
			singletons.AddComponent<LocalPlayerRegistry>();
			// The bubble clip list gets exactly one entry, an empty AudioClip.
			singletons.AddComponent<PlayerAudio>().bubbleClips = new[] { new AudioClip() };
			singletons.AddComponent<ArgonDebugMode>();
			singletons.AddComponent<ObjectPool>();

			GameObject cam = Make("MainCamera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<Skybox>().material = new Material();
			cam.AddComponent<AudioListener>();
			cam.AddComponent<GlobalFog>();
			cam.AddComponent<DepthOfField>();
			BlurOptimized blur = cam.AddComponent<BlurOptimized>();
			// Added disabled. The same component is handed to ArgonMain as main.blur, so the HUD
			// controls it from there.
			blur.enabled = false;
			ToggleTargetCam camToggle = cam.AddComponent<ToggleTargetCam>();
			// The camera starts aimed at the ship. This matches the ship camera that LevelShip
			// places and the camToggle it hands to LevelStartingOnShip.
			camToggle.target = ToggleTargetCam.TargetCameraEnum.SHIP;
			CameraUnderwater underwater = cam.AddComponent<CameraUnderwater>();
			underwater.mainCamTransform = cam.transform;
			underwater.waterPlane = Make("WaterPlane");
			underwater.underwaterPlane = Make("UnderwaterPlane");
			// The surface water plane starts active and the underwater plane starts hidden, so the
			// level opens above water.
			underwater.underwaterPlane.SetActive(false);

			Make("PREFABS");
			LevelTerrainPrefabs();
			GameObject terrainObject = Make("Terrain");
			TerrainManager terrain = terrainObject.AddComponent<TerrainManager>();
			terrain.assets = terrainObject.AddComponent<ScatterSets>();
			// The ship root in LevelShip is placed at y 10, the same height as this water level.
			terrain.waterLevel = 10f;
			// The three LOD distances rise in order: 100, then 250, then 1000.
			terrain.lod0Distance = 100f;
			terrain.lod1Distance = 250f;
			terrain.lod2Distance = 1000f;
			terrainObject.AddComponent<TerrainPrefabManager>();
			VineGenerator vines = terrainObject.AddComponent<VineGenerator>();
			// Type.GetFields() with no flags returns the public fields. Each one declared as Mesh
			// gets a new empty Mesh. Fields of any other type, Mesh arrays included, keep their
			// defaults.
			foreach (var field in typeof(VineGenerator).GetFields())
			{
				if (field.FieldType == typeof(Mesh))
				{
					field.SetValue(vines, new Mesh());
				}
			}
			vines.vineMaterial = new Material();

			// Must run after CameraUnderwater is on the camera, because LevelSky looks it up with
			// GetComponent. The TimeOfDay it returns is later given to the enemies, the ship start
			// and the quests.
			TimeOfDay timeOfDay = LevelSky(cam, terrain);
			MusicManager music = Make("Music").AddComponent<MusicManager>();
			music.mainCamera = cam.transform;
			// Uses the same ObjectPool instance that LevelItems and LevelSpells receive below.
			LevelEnemies(singletons.GetComponent<ObjectPool>(), timeOfDay, cam.transform);

			// the HUD canvas: ArgonMain and ArgonHUD on one object, the panels under it
			GameObject canvas = UI("Canvas", null);
			ArgonMain main = canvas.AddComponent<ArgonMain>();
			ArgonHUD hud = canvas.AddComponent<ArgonHUD>();
			main.input = input;
			main.blur = blur;
			main.black = UI("Black", canvas.transform).AddComponent<CanvasGroup>();
			main.toggleUI = UI("ToggleUI", canvas.transform);
			main.gameplayOverlay = UI("GameplayOverlay", main.toggleUI.transform);
			main.hudPanel = hud.hudPanel = UI("HUDPanel", main.toggleUI.transform);
			main.pausePanel = UI("PausePanel", canvas.transform);
			main.deathPanel = UI("DeathPanel", canvas.transform);
			main.deathScreen = main.deathPanel.AddComponent<DeathScreen>();
			// The death, level-complete, spell and crafting panels start hidden. The pause,
			// interactable and loading panels stay active as created.
			main.deathPanel.SetActive(false);
			main.levelCompletePanel = UI("LevelCompletePanel", canvas.transform);
			main.levelCompletePanel.SetActive(false);
			main.interactablePanel = UI("InteractablePanel", canvas.transform);
			main.spellPanel = UI("SpellPanel", canvas.transform);
			main.spellPanel.AddComponent<SpellSelector>();
			main.spellPanel.SetActive(false);
			main.craftingPanel = UI("CraftingPanel", canvas.transform);
			main.craftingPanel.SetActive(false);
			// Left active: LevelShip puts the loading progress and ready texts inside it and gives
			// it to LevelStartingOnShip.
			main.loadingPanel = UI("LoadingPanel", canvas.transform);
			LevelHUD(hud);
			LevelItems(main, singletons.GetComponent<ObjectPool>());
			LevelSpells(singletons.GetComponent<ObjectPool>(), main);

			InteractionManager interaction = Make("InteractionManager").AddComponent<InteractionManager>();
			interaction.interactablePanel = main.interactablePanel;
			// The interaction text starts empty. The Collect, CollectOrUse and Use objects below
			// are siblings inside the same interactable panel.
			interaction.text = LevelText("InteractionText", main.interactablePanel.transform, "");
			interaction.collect = UI("Collect", main.interactablePanel.transform);
			interaction.collectOrUse = UI("CollectOrUse", main.interactablePanel.transform);
			interaction.use = UI("Use", main.interactablePanel.transform);

			HUDNotifications notifications = UI("Notifications", main.gameplayOverlay.transform).AddComponent<HUDNotifications>();
			// Four slots. Array index i gets the object named Notification(i+1), so slots[0] is
			// Notification1 and slots[3] is Notification4.
			notifications.slots = new HUDNotificationSlot[4];
			for (int i = 0; i < notifications.slots.Length; i++)
			{
				HUDNotificationSlot slot = UI("Notification" + (i + 1), notifications.transform).AddComponent<HUDNotificationSlot>();
				slot.text = slot.gameObject.AddComponent<TextMeshProUGUI>();
				slot.icon = UI("Icon", slot.transform).AddComponent<Image>();
				// imageRect is the icon's own RectTransform, not a separate object.
				slot.imageRect = slot.icon.rectTransform;
				notifications.slots[i] = slot;
			}

			QuestManager quests = UI("QuestLog", main.gameplayOverlay.transform).AddComponent<QuestManager>();
			// Three quest log lines sit under the QuestLog object. The next-quest text sits beside
			// it on the gameplay overlay.
			quests.logs = new[] { LevelText("Quest1", quests.transform, ""), LevelText("Quest2", quests.transform, ""), LevelText("Quest3", quests.transform, "") };
			quests.nextQuestText = LevelText("NextQuest", main.gameplayOverlay.transform, "");
			quests.questIcon = new Sprite();

			GameObject tutorial = UI("Tutorial", canvas.transform);
			TutorialManager tutorialManager = tutorial.AddComponent<TutorialManager>();
			tutorialManager.panel = UI("TutorialPanel", tutorial.transform);
			tutorialManager.panels = new[] { UI("TutorialPage1", tutorialManager.panel.transform) };
			// The tutorial object is turned off only after TutorialManager, its panel and its
			// single page exist. The whole hierarchy is present but hidden.
			tutorial.SetActive(false);

			LevelShip(cam, camToggle, main, tutorialManager, timeOfDay);
			// Runs after LevelShip and receives the same TutorialManager, TimeOfDay and
			// MusicManager.
			LevelQuests(quests, tutorialManager, timeOfDay, main, music);
		}

		/// <summary>
		/// The health number, resource bars, minimap, hunger, air bubbles, pain overlays, target
		/// health bar and level start message that ArgonHUD drives, under the HUD panel.
		/// </summary>
		static void LevelHUD(ArgonHUD hud)
		{
			// Every HUD element below is created inside HUDPanel, which ProceduralLevel has
			// already given to hud.
			Transform panel = hud.hudPanel.transform;
			// The health number is a text object that also carries AnimatedNumerals.
			hud.healthNumber = LevelText("Health", panel, "").gameObject.AddComponent<AnimatedNumerals>();
			hud.heartIcon = UI("HeartIcon", panel).GetComponent<RectTransform>();
			hud.manaBar.bar = UI("ManaBar", panel);
			hud.manaMaxBar.bar = UI("ManaMaxBar", panel);
			hud.adamantBar.bar = UI("AdamantBar", panel);
			hud.flamestoneBar.bar = UI("FlamestoneBar", panel);
			// The minimap colours live in a 512 by 1 texture, a single row of texels.
			hud.miniMapColors = new Texture2D(512, 1);
			hud.miniMap = UI("MiniMap", panel).AddComponent<Image>();
			hud.playerIcon = UI("PlayerIcon", hud.miniMap.transform).GetComponent<RectTransform>();
			// MiniMap is placed on the minimap Image's object. It gets the same rect and the same
			// player icon that ArgonHUD holds.
			MiniMap miniMap = hud.miniMap.gameObject.AddComponent<MiniMap>();
			miniMap.miniMap = hud.miniMap.rectTransform;
			miniMap.playerIcon = hud.playerIcon;
			hud.stomach = UI("Stomach", panel).GetComponent<RectTransform>();
			// The three stomach images are children of the Stomach rect.
			hud.stomachImage = UI("StomachImage", hud.stomach).AddComponent<Image>();
			hud.stomachTimer = UI("StomachTimer", hud.stomach).AddComponent<Image>();
			hud.backupStomachImage = UI("BackupStomachImage", hud.stomach).AddComponent<Image>();
			hud.currentSpellImage = UI("CurrentSpell", panel).AddComponent<Image>();
			hud.bubbles = UI("Bubbles", panel);
			// Five bubbles, named Bubble1 to Bubble5 for indices 0 to 4, all inside the Bubbles
			// object.
			hud.bubbleList = new GameObject[5];
			for (int i = 0; i < hud.bubbleList.Length; i++)
			{
				hud.bubbleList[i] = UI("Bubble" + (i + 1), hud.bubbles.transform);
			}
			hud.painImage = UI("Pain", panel).AddComponent<Image>();
			// The pain fade CanvasGroup sits on the same object as the pain Image.
			hud.painFadeObj = hud.painImage.gameObject.AddComponent<CanvasGroup>();
			hud.lowHealthFadeObj = UI("LowHealth", panel).AddComponent<CanvasGroup>();
			hud.lowHealthClip = new AudioClip();
			hud.targetHealthBarBg = UI("TargetHealthBarBg", panel);
			// The target health bar sits inside its background object.
			hud.targetHealthBar = UI("TargetHealthBar", hud.targetHealthBarBg.transform);
			// The level start message object is kept by no variable. Only its LevelStartMessage
			// component and clip are set here.
			LevelText("LevelStartMessage", panel, "").gameObject.AddComponent<LevelStartMessage>().levelStartClip = new AudioClip();
		}

		/// <summary>
		/// The day and night cycle with its sun, moon, stars and water materials, following the camera.
		/// </summary>
		static TimeOfDay LevelSky(GameObject cam, TerrainManager terrain)
		{
			TimeOfDay sky = Make("TimeOfDay").AddComponent<TimeOfDay>();
			// 600 seconds per day gives one full day-and-night cycle every ten minutes.
			sky.secPerDay = 600f;
			sky.terrain = terrain;
			sky.mainCameraTransform = cam.transform;
			// UltimateBloom is added to the camera here rather than in ProceduralLevel, and
			// TimeOfDay holds it as bloom.
			sky.bloom = cam.AddComponent<UltimateBloom>();
			// Relies on ProceduralLevel having already added CameraUnderwater to this camera.
			sky.cameraUnderwater = cam.GetComponent<CameraUnderwater>();
			sky.celestialRoot = Make("Celestial", sky.transform).transform;
			// The sun and the moon are both children of SunRotation, so turning that one object
			// moves both.
			sky.sunRotObj = Make("SunRotation", sky.celestialRoot);
			sky.sun = Make("Sun", sky.sunRotObj.transform);
			sky.sunLight = sky.sun.AddComponent<Light>();
			sky.sunFlare = Make("SunFlare", sky.sun.transform).AddComponent<ProFlare>();
			sky.moon = Make("Moon", sky.sunRotObj.transform);
			sky.moonLight = sky.moon.AddComponent<Light>();
			sky.moonFlare = Make("MoonFlare", sky.moon.transform).AddComponent<ProFlare>();
			sky.stars = Make("Stars", sky.celestialRoot).AddComponent<MeshRenderer>();
			sky.underWaterSurface = Make("UnderwaterSurface", sky.transform);
			sky.underWaterSurface.AddComponent<MeshRenderer>();
			sky.waterMaterial = new Material();
			sky.cloudMaterial = new Material();
			sky.moonMat = new Material();
			// Ten entries, where entry i has biome (BiomeEnum)i. The index therefore equals the
			// enum value; for example, biomeSettings[3].biome is (BiomeEnum)3.
			sky.biomeSettings = new BiomeSettings[10];
			for (int i = 0; i < sky.biomeSettings.Length; i++)
			{
				sky.biomeSettings[i] = new BiomeSettings { biome = (BiomeEnum)i };
			}
			return sky;
		}

		/// <summary>
		/// The ship with its furnace, door and spawn point, LevelStartingOnShip that sails it in while
		/// the island loads, and the player template it spawns.
		/// </summary>
		static void LevelShip(GameObject cam, ToggleTargetCam camToggle, ArgonMain main, TutorialManager tutorial, TimeOfDay timeOfDay)
		{
			GameObject shipRoot = Make("ShipRoot");
			// The root starts at y 10, the terrain's water level. It is placed 300 units along +Z,
			// away from the origin.
			shipRoot.transform.position = new Vector3(-20f, 10f, 300f);
			Ship ship = Make("Ship", shipRoot.transform).AddComponent<Ship>();
			ship.main = cam.GetComponent<Camera>();
			ship.animationRoot = ship.transform;
			ship.clothComponent = ship.gameObject.AddComponent<Cloth>();
			ship.smoke = Make("Smoke", ship.transform).AddComponent<ParticleSystem>();
			ship.shipLight = Make("ShipLight", ship.transform).AddComponent<Light>();
			ship.furnaceMaterial = new Material();
			GameObject deck = Make("Deck", ship.transform);
			deck.layer = LayerMask.NameToLayer("Ship");
			// The deck's 12 by 1 by 4 box collider sits on the layer named Ship.
			deck.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 4f);
			ship.furnaceInteractable = Make("Furnace", ship.transform).AddComponent<InteractableItem>();
			ship.furnaceInteractable.popUpMessage = "Fuel the furnace";
			ShipDoor door = Make("Door", ship.transform).AddComponent<ShipDoor>();
			// The door gets its own InteractableItem, separate from the furnace's, with its own
			// message.
			door.gameObject.AddComponent<InteractableItem>().popUpMessage = "Leave the island";
			door.ship = ship;
			ship.spawnPoint = Make("SpawnPoint", ship.transform);
			// Two units above the ship's origin. The same transform becomes
			// LevelStartingOnShip.playerSpawnPoint below.
			ship.spawnPoint.transform.localPosition = new Vector3(0f, 2f, 0f);
			camToggle.shipCam = Make("ShipCamera", ship.transform);
			camToggle.shipCam.transform.localPosition = new Vector3(-15f, 8f, 0f);
			// The position is local to the ship, 15 back along -X and 8 up. The rotation is set in
			// world space: a 20 degree downward pitch with yaw 90 faces +X, back toward the ship
			// while the ship is unrotated.
			camToggle.shipCam.transform.rotation = Quaternion.Euler(20f, 90f, 0f);
			Make("PlayerTeleporter").AddComponent<PlayerTeleporter>();

			LevelStartingOnShip start = Make("LevelStartingOnShip").AddComponent<LevelStartingOnShip>();
			start.shipRoot = shipRoot.transform;
			// The hidden avatar, the wheels and the particles are all children of the ship.
			start.avatarToHide = Make("Avatar", ship.transform);
			start.leftWheel = Make("LeftWheel", ship.transform).transform;
			start.rightWheel = Make("RightWheel", ship.transform).transform;
			start.shipParticles = Make("ShipParticles", ship.transform);
			// ShipParticles carries a Light together with FadeLightOnOff.
			start.shipParticles.AddComponent<Light>();
			start.shipParticles.AddComponent<FadeLightOnOff>();
			start.playerSpawnPoint = ship.spawnPoint.transform;
			start.playersGroup = Make("Players").transform;
			// LevelPlayer's return value becomes the template that LevelStartingOnShip spawns,
			// inside the Players group.
			start.playerPrefab = LevelPlayer();
			start.camToggle = camToggle;
			start.tutorialManager = tutorial;
			start.timeOfDay = timeOfDay;
			start.loadingPanel = main.loadingPanel;
			// The progress and ready texts are both inside the loading panel. The progress bar is
			// a child of the progress text.
			start.progress = LevelText("Progress", main.loadingPanel.transform, "Loading the island...").gameObject;
			start.progressBar.bar = UI("ProgressBar", start.progress.transform);
			start.ready = LevelText("Ready", main.loadingPanel.transform, "The island is ready. Press confirm.").gameObject;
			// Called last, once the ship, door and camera toggle are fully built.
			LevelPlayerScreens(main, ship, door, camToggle);
		}

		/// <summary>
		/// Wraps Text and sets a starting string. Callers that pass "" leave the text blank at
		/// creation.
		/// </summary>
		static TextMeshProUGUI LevelText(string name, Transform parent, string text)
		{
			TextMeshProUGUI tmp = Text(name, parent);
			tmp.text = text;
			return tmp;
		}
	}
}
