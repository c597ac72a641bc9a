/*
 * Five seconds after the scene starts, shows the current biome's name with its objective line,
 * plays a sound and adds that level's quest; the object turns itself off at 9 s. Both static
 * arrays are indexed by the saved current_level_biome, so they must line up with Biome.Labels and
 * hold an entry for every level.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelStartMessage : MonoBehaviour {

	static string[] LevelMessages = new string[]
	{
		"Deeproot Grove (never used)",
		"Traveling to the Florid Peak",
		"Expel the Silken Mother",
		"Traveling to the Golden Waste",
		"Finish Horik's Reign",
		"Traveling to the Mottled Slag",
		"Eradicate the Bloated Infection",
		"Traveling to the Sinking Cliffs",
		"Banish the Ghost of Pazuzu",
		"Destroy the Prime Torment",
	};

	static Quest[] LevelQuests = new Quest[]
	{
		Quest.FIND_SPIRIT_TREE,
		Quest.FIND_SPIRIT_TREE,
		Quest.FIND_DARK_TEMPLE,
		Quest.FIND_SPIRIT_TREE,
		Quest.FIND_HORIKS_TOMB,
		Quest.FIND_SPIRIT_TREE,
		Quest.FIND_MOTTLED_SLAG,
		Quest.FIND_SPIRIT_TREE,
		Quest.FIND_PAZUZUS_ABBEY,
		Quest.SCALE_THE_GREAT_STUMP,
	};

	public AudioClip levelStartClip;
	public AudioSource source;

	TextMeshProUGUI text;

	// Use this for initialization
	void Start () 
	{
		int level = SaveLoad.instance.GetInt ("current_level_biome");
		string msg = Biome.Labels [level];
		msg = msg + "\n" + LevelMessages [level];
		text = GetComponent<TextMeshProUGUI> ();
		text.text = msg;
		text.enabled = false;
		// The source field is replaced with a new AudioSource, and spatialBlend 0 makes it play as
		// non-positional 2D sound.
		source = gameObject.AddComponent<AudioSource> ();
		source.spatialBlend = 0f;
	}

	float messageTime;
	float timeSinceStart;
	bool questSet;
	// Update is called once per frame
	void Update () 
	{
		timeSinceStart += Time.deltaTime;
		if (timeSinceStart > 5f)
		{
			// questSet makes the text, sound and quest happen once, on the first frame past 5 s.
			if (!questSet)
			{
				questSet = true;
				text.enabled = true;
				source.PlayOneShot (levelStartClip, 1f);
				int level = SaveLoad.instance.GetInt ("current_level_biome");
				Quest q = LevelQuests [level];
				bool sidequest = SaveLoad.instance.GetAsBool ("current_level_sidequest");
				// Only FIND_SPIRIT_TREE levels switch to FIND_BITUMEN for a sidequest. Level 2's
				// FIND_DARK_TEMPLE, for example, is kept.
				if (sidequest && q == Quest.FIND_SPIRIT_TREE)
					q = Quest.FIND_BITUMEN;
				QuestManager.instance.AddNewQuest (q);
			}

			// Deactivating stops Update, so the message is visible for about 4 s.
			if (timeSinceStart > 9f)
				gameObject.SetActive (false);
		}
	}
}
