/*
 * Drives the quest chain for each island and shows it on a small on-screen log. AddNewQuest maps a
 * quest value to its log text and sometimes spawns a seeder prefab or unlocks the ship door.
 * CompleteQuest marks the matching logged entry done, queues a delayed completion notice and
 * usually adds the next quest, so each island runs as a fixed sequence. Update polls the player's
 * inventory to finish the two resource quests automatically. All notices run as coroutines on this
 * component with fixed delays, and they use scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class QuestManager : MonoBehaviour
{
	public static QuestManager instance;

	public TextMeshProUGUI[] logs;
	public Transform mainTransform;
	public TextMeshProUGUI nextQuestText;
	public AnimationCurve animateText;

	[Header("Quest Icons and Audio")]
	public AudioClip levelDoneClip;
	public AudioClip newQuestClip;
	public AudioClip questDoneClip;
	public Sprite questIcon;
	/// <summary>
	/// These volumes are private and stay at 1, so they cannot be changed in the inspector.
	/// </summary>
	private float newQuestVol = 1.0f;
	private float questDoneVol = 1.0f;

	[Header("Common Quest Prefabs")]
	public GameObject summonCircleSeeder;
	public GameObject meditationSeeder;

	[Header("Florid Peaks Quest Prefabs")]
	public GameObject silkenWebSeeder;

	[Header("Golden Waste Quest Prefabs")]
	public GameObject horiksCrownSeeder;
	public GameObject charredSwitchSeeder;

	[Header("Mottled Slag Quest Prefabs")]
	public GameObject putridBileSeeder;

	[Header("Sinking Cliffs Quest Prefabs")]
	public GameObject goldenShacklesSeeder;

	[Header("Gasping Burrows Quest Prefabs")]
	public GameObject gaspingBurrowsSummonCircleSeeder;

	/// <summary>
	/// Entries are appended in the order added and never removed; the last entry is treated as the
	/// current quest.
	/// </summary>
	private List<LoggedQuest> loggedQuests;

	void Start()
	{
		// The instance is assigned in Start, so it stays null until this component's Start has
		// run.
		instance = this;
		
		loggedQuests = new List<LoggedQuest>();

		// The banner starts empty and is only filled by the delayed new-quest coroutine.
		nextQuestText.text = "";
	}

	void Update() 
	{
		TriggerBasicQuests();
	}

	private void TriggerBasicQuests()
	{
		FPSPlayer player = LocalPlayerRegistry.instance.player;

		if (player == null)
		{
			return;
		}

		// The log can be empty before the first quest is added, so indexing is skipped then.
		if (loggedQuests.Count <= 0)
		{
			return;
		}

		// Only the most recent entry is checked, so an older resource quest still in the log does
		// not complete from here.
		LoggedQuest quest = loggedQuests[loggedQuests.Count-1];

		if(quest.quest == Quest.FIND_BITUMEN)
		{
			// Once CompleteQuest adds CRAFT_FUEL, that becomes the last entry, so this branch
			// stops firing on the next frame.
			if (player.inventory.GetResourceAmount(Collectables.BITUMEN) >= CraftingUI.COAL_IN_FUEL)
			{
				HUDNotifications.instance.AddMessage("I have enough Bitumen to craft Ship Fuel!",true);
				instance.CompleteQuest(Quest.FIND_BITUMEN);
			}
		}
		else if(quest.quest == Quest.CRAFT_FUEL)
		{
			if (player.inventory.GetResourceAmount(Collectables.SHIP_FUEL) >= 1)
			{
				HUDNotifications.instance.AddMessage("I can fuel the Ship now!",true);
				instance.CompleteQuest(Quest.CRAFT_FUEL);
			}
		}
	}

	public void AddNewQuest(Quest quest)
	{
		switch(quest)
		{
			case Quest.FIND_BITUMEN:
				ShipDoor.instance.UnlockDoor(); // unlock the ship door when starting a new quest.
				AddQuestToLog(quest,"Collect "+CraftingUI.COAL_IN_FUEL.ToString()+" Bitumen");
				break;

			case Quest.CRAFT_FUEL:
				AddQuestToLog(quest, "Craft a Ship Fuel (Bitumen + Spirit Dust)");
				break;

			case Quest.FIND_SPIRIT_TREE:
				// The clone is activated explicitly, so the seeder runs even if its prefab is
				// stored inactive.
				GameObject.Instantiate(meditationSeeder).SetActive(true);
				AddQuestToLog(quest, "Find Vita's tree on this island.");
				break;

			case Quest.MEDITATE_ON_TREE:
				AddQuestToLog(quest, "Meditate at the top of Vita's tree.");
				break;

			case Quest.LEAVE_ISLAND:
				ShipDoor.instance.UnlockDoor(); // unlock the ship door when starting a new quest.
				AddQuestToLog(quest, "Add fuel to furnace and leave island.");
				break;

			case Quest.FIND_DARK_TEMPLE:
				GameObject.Instantiate(silkenWebSeeder).SetActive(true);
				AddQuestToLog(quest, "Find the Silken Castle on this island.");
				break;

			case Quest.GET_SILK_WEB:
				AddQuestToLog(quest, "Get the Silken Web from the castle.");
				break;

			case Quest.FIND_PEAK_TREE:
				// The same summon circle seeder is spawned for Florid Peaks, Golden Waste and
				// Mottled Slag.
				GameObject.Instantiate(summonCircleSeeder).SetActive(true);
				AddQuestToLog(quest, "Find the Silken Mother's Spirit Tree.");
				break;

			case Quest.SUMMON_SILKEN_MOTHER:
				AddQuestToLog(quest, "Use the Silken Web on the Summon Circle.");
				break;

			case Quest.KILL_SILKEN_MOTHER:
				AddQuestToLog(quest, "Destroy the Silken Mother!");
				break;

			case Quest.GET_TOP_MOTHERS_TREE:
				AddQuestToLog(quest, "Meditate at top of Vita's tree.");
				break;

			case Quest.LEAVE_FLORID_PEAKS:
				AddQuestToLog(quest, "Fuel ship and leave island.");
				break;

			case Quest.FIND_HORIKS_TOMB:
				GameObject.Instantiate(horiksCrownSeeder).SetActive(true);
				AddQuestToLog(quest, "Horik's Tomb is somewhere on this island.");
				break;

			case Quest.GET_HORIKS_CROWN:
				AddQuestToLog(quest, "Get Horik's Crown from within the tomb.");
				break;

			case Quest.FIND_WASTE_TREE:
				GameObject.Instantiate(summonCircleSeeder).SetActive(true);
				AddQuestToLog(quest, "Find Horik's Spirit Tree.");
				break;

			case Quest.SUMMON_HORIK:
				AddQuestToLog(quest, "Use Horik's Crown at the Summon Circle.");
				break;

			case Quest.KILL_HORIK:
				AddQuestToLog(quest, "Destroy Horik!");
				break;

			case Quest.GET_TOP_HORIKS_TREE:
				AddQuestToLog(quest, "Meditate at the top of Vita's tree.");
				break;

			case Quest.LEAVE_GOLDEN_WASTE:
				AddQuestToLog(quest, "Fuel ship and leave island.");
				break;

			case Quest.FIND_MOTTLED_SLAG:
				GameObject.Instantiate(putridBileSeeder).SetActive(true);
				AddQuestToLog(quest, "The Mottled Slag hill is somewhere on this island.");
				break;

			case Quest.GET_PUTRID_BILE:
				AddQuestToLog(quest, "Get the Putrid Bile from inside The Mottled Slag.");
				break;

			case Quest.FIND_SLAG_TREE:
				GameObject.Instantiate(summonCircleSeeder).SetActive(true);
				AddQuestToLog(quest, "Find The Bloat's Spirit Tree.");
				break;

			case Quest.SUMMON_BLOAT:
				AddQuestToLog(quest, "Pour the Putrid Bile on the Summon Circle.");
				break;

			case Quest.KILL_BLOAT:
				AddQuestToLog(quest, "Destroy The Bloat!");
				break;

			case Quest.GET_TOP_BLOAT_TREE:
				AddQuestToLog(quest, "Meditate at the top of Vita's tree.");
				break;

			case Quest.LEAVE_MOTTLED_SLAG:
				AddQuestToLog(quest, "Fuel ship and leave island.");
				break;

			case Quest.FIND_PAZUZUS_ABBEY:
				GameObject.Instantiate(goldenShacklesSeeder).SetActive(true);
				AddQuestToLog(quest, "Pazuzu's Abbey is somewhere on this island.");
				break;

			case Quest.GET_GOLDEN_SHACKLES:
				AddQuestToLog(quest, "Find the Golden Shackles in the Abbey.");
				break;

			// Unlike the other find-tree quests, this one spawns no seeder here.
			case Quest.FIND_CLIFF_TREE:
				AddQuestToLog(quest, "Find Pazuzu's Spirit Tree.");
				break;

			case Quest.GET_TOP_PAZUZU_TREE:
				AddQuestToLog(quest, "Meditate at the top of Pazuzu's tree.");
				break;

			case Quest.LEAVE_SINKING_CLIFFS:
				AddQuestToLog(quest, "Fuel ship and leave island.");
				break;

			case Quest.SCALE_THE_GREAT_STUMP:
				GameObject.Instantiate(gaspingBurrowsSummonCircleSeeder).SetActive(true);
				AddQuestToLog(quest, "Get to the top of The Great Stump");
				break;

			case Quest.SUMMON_THE_PRIME_TORMENT:
				AddQuestToLog(quest, "Summon The Prime Torment");
				break;

			case Quest.KILL_THE_PRIME_TORMENT:
				AddQuestToLog(quest, "Destroy The Prime Torment!");
				break;

			default:
				// An unhandled value is logged and nothing is added, so it never shows on screen
				// and cannot be completed.
				Debug.LogError("Unhandled quest trying to be added.");
				break;
		}
	}

	/// <summary>
	/// Matches the oldest logged entry with this value that is not done yet and marks it done, so
	/// each logged quest completes once.
	/// </summary>
	public void CompleteQuest(Quest quest) 
	{
		// find the quest in the log.
		LoggedQuest foundQuest = null;
		for (int i=0; i< loggedQuests.Count; ++i)
		{
			// Skipping done entries lets a value appear more than once in the log; for example,
			// LEAVE_ISLAND can be added after both CRAFT_FUEL and MEDITATE_ON_TREE, and each copy
			// completes separately.
			if (loggedQuests[i].quest == quest && !loggedQuests[i].done)
			{
				foundQuest = loggedQuests[i];
				break;
			}
		}

		// Completing a quest that was never added, or is done, only logs and returns, so callers
		// can fire completion early or again without side effects.
		if (foundQuest == null)
		{
			Debug.Log("Completed Quest not found");
			return;
		}
		// The entry is marked done before the switch, so a follow-up quest added below is the only
		// open entry of its value.
		foundQuest.done = true;

		// Cases with a follow-up show a completion message and add the next quest, for example
		// find location, get item, find tree, summon, kill boss, meditate, then leave.
		switch(foundQuest.quest)
		{
			case Quest.FIND_BITUMEN:
				CompleteQuestMessage("Found enough Bitumen to Craft Ship Fuel");
				instance.AddNewQuest(Quest.CRAFT_FUEL);
				break;

			case Quest.CRAFT_FUEL:
				CompleteQuestMessage("You have enough fuel for the Ship Furnace.");
				instance.AddNewQuest(Quest.LEAVE_ISLAND);
				break;

			case Quest.FIND_SPIRIT_TREE:
				CompleteQuestMessage("Found Vita's Tree");
				instance.AddNewQuest(Quest.MEDITATE_ON_TREE);
				break;

			case Quest.MEDITATE_ON_TREE:
				CompleteQuestMessage("Vita's Tree Revealed Next Islands");
				LevelComplete(); // only trigger level complete when player has meditated
				instance.AddNewQuest(Quest.LEAVE_ISLAND);
				break;

			// Leaving an island only marks the entry done, with no message and no follow-up.
			case Quest.LEAVE_ISLAND:
				break;

			case Quest.FIND_DARK_TEMPLE:
				CompleteQuestMessage("Found Dark Temple");
				instance.AddNewQuest(Quest.GET_SILK_WEB);
				break;

			case Quest.GET_SILK_WEB:
				CompleteQuestMessage("Found Silken Web");
				instance.AddNewQuest(Quest.FIND_PEAK_TREE);
				break;

			case Quest.FIND_PEAK_TREE:
				CompleteQuestMessage("Found Spirit Tree");
				instance.AddNewQuest(Quest.SUMMON_SILKEN_MOTHER);
				break;

			case Quest.SUMMON_SILKEN_MOTHER:
				CompleteQuestMessage("Summoned Silken Mother");
				instance.AddNewQuest(Quest.KILL_SILKEN_MOTHER);
				break;

			case Quest.KILL_SILKEN_MOTHER:
			{
				ShieldManager.instance.on = false; // turn shield off when off boss
				// This meditation seeder is instantiated without SetActive(true), unlike in
				// AddNewQuest, so it keeps the active state of its prefab.
				GameObject.Instantiate(meditationSeeder);
				CompleteQuestMessage("Destroyed The Silken Mother!");
				instance.AddNewQuest(Quest.GET_TOP_MOTHERS_TREE);
				break;
			}

			case Quest.GET_TOP_MOTHERS_TREE:
				CompleteQuestMessage("Vita's Tree Revealed Next Islands"); 
				instance.AddNewQuest(Quest.LEAVE_FLORID_PEAKS);
				// The completion notice and the island-complete notice both fire 2 seconds after
				// this call, and the next quest's banner fires after 3 seconds.
				LevelComplete();
				break;

			case Quest.LEAVE_FLORID_PEAKS:
				break;

			case Quest.FIND_HORIKS_TOMB:
				CompleteQuestMessage("Found Horik's Tomb");
				instance.AddNewQuest(Quest.GET_HORIKS_CROWN);
				break;

			case Quest.GET_HORIKS_CROWN:
				CompleteQuestMessage("Found Horik's Crown");
				instance.AddNewQuest(Quest.FIND_WASTE_TREE);
				break;

			case Quest.FIND_WASTE_TREE:
				CompleteQuestMessage("Found Spirit Tree");
				instance.AddNewQuest(Quest.SUMMON_HORIK);
				break;

			case Quest.SUMMON_HORIK:
				CompleteQuestMessage("Summoned Horik");
				instance.AddNewQuest(Quest.KILL_HORIK);
				break;

			case Quest.KILL_HORIK:
			{
				ShieldManager.instance.on = false; // turn shield off when off boss
				GameObject.Instantiate(meditationSeeder);
				CompleteQuestMessage("Destroyed Horik!");
				instance.AddNewQuest(Quest.GET_TOP_HORIKS_TREE);
				break;
			}

			case Quest.GET_TOP_HORIKS_TREE:
				CompleteQuestMessage("Horik's Tree Revealed New Islands");
				instance.AddNewQuest(Quest.LEAVE_GOLDEN_WASTE);
				LevelComplete();
				break;

			case Quest.LEAVE_GOLDEN_WASTE:
				break;

			case Quest.FIND_MOTTLED_SLAG:
				CompleteQuestMessage("Found Mottled Slag");
				instance.AddNewQuest(Quest.GET_PUTRID_BILE);
				break;

			case Quest.GET_PUTRID_BILE:
				CompleteQuestMessage("Found Putrid Bile");
				instance.AddNewQuest(Quest.FIND_SLAG_TREE);
				break;

			case Quest.FIND_SLAG_TREE:
				CompleteQuestMessage("Found Bloat's Tree");
				instance.AddNewQuest(Quest.SUMMON_BLOAT);
				break;

			case Quest.SUMMON_BLOAT:
				CompleteQuestMessage("Summoned Bloat");
				instance.AddNewQuest(Quest.KILL_BLOAT);
				break;

			case Quest.KILL_BLOAT:
			{
				ShieldManager.instance.on = false; // turn shield off when off boss
				GameObject.Instantiate(meditationSeeder);
				CompleteQuestMessage("Destroyed Bloat!");
				instance.AddNewQuest(Quest.GET_TOP_BLOAT_TREE);
				break;
			}

			case Quest.GET_TOP_BLOAT_TREE:
				CompleteQuestMessage("Vita's Tree Revealed New Islands");
				instance.AddNewQuest(Quest.LEAVE_MOTTLED_SLAG);
				LevelComplete();
				break;

			case Quest.LEAVE_MOTTLED_SLAG:
				break;

			case Quest.FIND_PAZUZUS_ABBEY:
				CompleteQuestMessage("Found Pazuzu's Abbey");
				instance.AddNewQuest(Quest.GET_GOLDEN_SHACKLES);
				break;

			case Quest.GET_GOLDEN_SHACKLES:
				CompleteQuestMessage("Found Golden Shackles");
				// Completing the Golden Shackles hands over to FIND_SPIRIT_TREE, which spawns the
				// meditation seeder through AddNewQuest.
				instance.AddNewQuest(Quest.FIND_SPIRIT_TREE);
				break;


			case Quest.SCALE_THE_GREAT_STUMP:
				CompleteQuestMessage("Discovered The First Keep");
				instance.AddNewQuest(Quest.SUMMON_THE_PRIME_TORMENT);
				break;

			case Quest.SUMMON_THE_PRIME_TORMENT:
				CompleteQuestMessage("Summoned The Prime Torment");
				instance.AddNewQuest(Quest.KILL_THE_PRIME_TORMENT);
				break;

			case Quest.KILL_THE_PRIME_TORMENT:
			{
				ShieldManager.instance.on = false; // turn shield off when off boss
				CompleteQuestMessage("Killed The Prime Torment");
				// This is the only boss case that chains no follow-up quest and spawns no
				// meditation seeder.
				LevelComplete();
				break;
			}

			default:
				Debug.LogError("Unhandled quest trying to be completed.");
				break;
		}
	}

	public void AddQuestToLog(Quest quest, string text)
	{
		// push previous quest logs back one space
		for (int i= logs.Length-1; i > 0; --i)
		{
			// The loop copies from the end backwards so no line is overwritten before it is moved;
			// for example, lines [A, B, C] become [new, A, B], and C drops off.
			logs[i].text = logs[i-1].text;
		}

		// insert new text on screen
		logs[0].text = text;

		// The log keeps only the quest value; the displayed text lives only in the log fields.
		LoggedQuest loggedQuest = new LoggedQuest(quest); // store in logged quests collection
		loggedQuests.Add(loggedQuest);

		StartCoroutine(DelayNewQuestNotification(text));
	}

	IEnumerator DelayNewQuestNotification(string msg)
	{
		// WaitForSeconds counts scaled time, so the banner is held back while timeScale is 0.
		yield return new WaitForSeconds(3);

		HUDNotifications.instance.JustPlayClip(newQuestClip, newQuestVol);

		nextQuestText.text = msg;
		nextQuestText.color = Color.white;

		float t = 0;
		while(true)
		{
			// The size is 30 plus up to 10 from the curve; a curve value of 0.5 gives 35. The loop
			// stops once t passes 0.5 seconds and leaves the text at half opacity.
			nextQuestText.fontSize = 30 + animateText.Evaluate(t) * 10;

			if(t > 0.5f)
			{
				nextQuestText.color = new Color(1,1,1,0.5f);
				break;
			}

			t += Time.deltaTime;
			yield return null;
		}
	}

	private void CompleteQuestMessage(string msg)
	{
		// The prefix is added here, so every completion case passes only the part that follows it.
		StartCoroutine(DelayCompleteQuestNotification("Quest Complete: "+msg));
	}

	IEnumerator DelayCompleteQuestNotification(string msg)
	{
		yield return new WaitForSeconds(2);

		HUDNotifications.instance.AddMessage(msg,questIcon,questDoneClip,questDoneVol,true);
	}

	private void LevelComplete()
	{
		// Every island completion unlocks the ship door, in addition to the unlocks done when
		// FIND_BITUMEN and LEAVE_ISLAND are added.
		ShipDoor.instance.UnlockDoor();

		StartCoroutine(DelayLevelCompleteMessage());
	}

	IEnumerator DelayLevelCompleteMessage()
	{
		yield return new WaitForSeconds(2);

		HUDNotifications.instance.AddMessage("Island Complete: Next Island Unlocked!", levelDoneClip, 0.8f);
	}

	public Quest CurrentQuest()
	{
		// This returns the last logged quest even if it is done; with an empty log, the index is
		// -1 and the list indexer throws.
		return (loggedQuests[loggedQuests.Count-1].quest);
	}
}
