using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Each level statistic the end screens show, with the running total it adds to.
		/// </summary>
		static readonly (Collectables level, Collectables total)[] levelStats =
		{
			(Collectables.SECONDS_IN_LEVEL, Collectables.SECONDS_TOTAL),
			(Collectables.ENEMY_COLLECTED, Collectables.ENEMY_COLLECTED_TOTAL),
			(Collectables.SPIRIT_DUST_COLLECTED, Collectables.SPIRIT_DUST_COLLECTED_TOTAL),
			(Collectables.DIAMOND_SHARD_COLLECTED, Collectables.DIAMOND_SHARD_COLLECTED_TOTAL),
			(Collectables.EMERALD_SHARD_COLLECTED, Collectables.EMERALD_SHARD_COLLECTED_TOTAL),
			(Collectables.RUBY_SHARD_COLLECTED, Collectables.RUBY_SHARD_COLLECTED_TOTAL),
			(Collectables.DIAMOND_COLLECTED, Collectables.DIAMOND_COLLECTED_TOTAL),
			(Collectables.EMERALD_COLLECTED, Collectables.EMERALD_COLLECTED_TOTAL),
			(Collectables.RUBY_COLLECTED, Collectables.RUBY_COLLECTED_TOTAL),
		};

		/// <summary>
		/// The player's screens and the ship's interactables: the pause panel with resume and quit to
		/// menu, the death screen and the level-complete screen with their stats, the furnace and the
		/// door that take the use key, and the camera that looks at the ship when the level is done.
		/// </summary>
		static void LevelPlayerScreens(ArgonMain main, Ship ship, ShipDoor door, ToggleTargetCam camToggle)
		{
			Transform pause = main.pausePanel.transform;
			ArgonSelectionManager selection = pause.gameObject.AddComponent<ArgonSelectionManager>();
			ArgonSelectable resume = LevelText("ResumeButton", pause, "Resume").gameObject.AddComponent<ArgonSelectable>();
			ArgonSelectable quit = LevelText("QuitToMenuButton", pause, "Quit to Menu").gameObject.AddComponent<ArgonSelectable>();
			selection.firstSelected = quit.up = resume;
			resume.down = quit;
			resume.onClick.AddListener(() => main.SetPauseState(false));
			resume.onCancel.AddListener(() => main.SetPauseState(false));
			quit.onCancel.AddListener(() => main.SetPauseState(false));
			quit.onClick.AddListener(main.QuitToMenu);

			DeathScreen death = main.deathScreen;
			Transform dead = death.transform;
			death.deathCanvas = dead.gameObject.AddComponent<CanvasGroup>();
			death.youDied = LevelText("YouDied", dead, "You Died");
			death.deathText = LevelText("DeathText", dead, "");
			death.goToMenu = LevelText("GoToMenu", dead, "Press confirm to return to the menu").gameObject;
			death.stats = LevelStatRows(dead);
			death.deathClip = death.statPopupClip = new AudioClip();

			Transform done = main.levelCompletePanel.transform;
			LevelCompleteScreen complete = done.gameObject.AddComponent<LevelCompleteScreen>();
			complete.title = LevelText("Title", done, "Island Complete").gameObject;
			complete.stats = LevelStatRows(done);
			complete.upgrades = UI("Upgrades", done);
			complete.instructions = LevelText("Instructions", done, "Press confirm to continue").gameObject;
			complete.camToggle = camToggle;
			complete.levelDoneClip = complete.statPopupClip = complete.levelDoneLoop = new AudioClip();
			camToggle.levelDoneCam = Make("LevelDoneCamera", ship.transform);
			camToggle.levelDoneCam.transform.localPosition = new Vector3(0f, 10f, -25f);
			camToggle.levelDoneCam.transform.rotation = Quaternion.Euler(20f, 0f, 0f);

			// the ship rides the swell gently, so its deck stays above the water
			ship.magnitude = 0.25f;
			ship.furnaceInteractable.transform.localPosition = new Vector3(4f, 1f, 0f);
			LevelShipUse(ship.furnaceInteractable).useEvent.AddListener(ship.FillFurnace);
			door.transform.localPosition = new Vector3(-4f, 1f, 0f);
			LevelShipUse(door.GetComponent<InteractableItem>()).useEvent.AddListener(door.TryLeaveLevel);
		}

		/// <summary>
		/// A ship interactable taking the use key, and again after a refusal.
		/// </summary>
		static InteractableItem LevelShipUse(InteractableItem item)
		{
			item.interactionType = InteractionType.USE;
			item.interactOnce = false;
			return item;
		}

		/// <summary>
		/// A hidden row per level statistic (label and amount), shown in turn by the end screens.
		/// </summary>
		static GameObject[] LevelStatRows(Transform parent)
		{
			GameObject[] rows = new GameObject[levelStats.Length];
			for (int i = 0; i < rows.Length; i++)
			{
				LevelStat stat = UI("Stat" + (i + 1), parent).AddComponent<LevelStat>();
				stat.statistic = levelStats[i].level;
				stat.totalStatistic = levelStats[i].total;
				stat.label = LevelText("Label", stat.transform, "");
				stat.amount = LevelText("Amount", stat.transform, "");
				rows[i] = stat.gameObject;
				rows[i].SetActive(false);
			}
			return rows;
		}
	}
}
