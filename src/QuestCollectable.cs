/*
 * Places a quest item according to collectableType and polls every 3.5 s for a Player-layer
 * collider within 45 units, then completes that type's FIND quest once. CollectItem passes the
 * pickup to CollectableItem and completes the matching GET quest. Only SILKEN_WEB does any setup
 * in Start, lowering the item and spawning a warden above it. instance holds whichever one started
 * last.
 */
using UnityEngine;
using System.Collections;

public class QuestCollectable : MonoBehaviour {
	// Instance
	public static QuestCollectable instance;

	public QuestCollectables collectableType;

	[Header("Prefab Seeds")]
	public GameObject wardenPrefab;

	// Player Check
	LayerMask playerMask;

	// Constants
	const float playerCheck = 45.0f;

	public enum QuestCollectables {
		SILKEN_WEB,
		HORIKS_CROWN,
		PUTRID_BILE,
		GOLDEN_SHACKLES
	};

	// Use this for initialization
	void Start() {
		// Set Instance
		instance = this;

		// A bit mask with only the Player layer set, because CheckSphere takes a mask rather than
		// a layer index.
		playerMask = 1 << LayerMask.NameToLayer("Player");

		switch (collectableType) {
			case QuestCollectables.SILKEN_WEB:
				transform.position = transform.position + new Vector3(0, -0.375f, 0);
				Vector3 silken_spirit_position = transform.position;
				silken_spirit_position.y += 4.0f;
				Instantiate(wardenPrefab, silken_spirit_position, Quaternion.identity);
			break;
			case QuestCollectables.HORIKS_CROWN:
				
			break;
			case QuestCollectables.PUTRID_BILE:
				
			break;
			case QuestCollectables.GOLDEN_SHACKLES:
				
			break;
		};

		StartCoroutine(CheckPlayerNearby());
	}

	IEnumerator CheckPlayerNearby() {
		while (true) {
			// The check runs at once on the first pass and then every 3.5 s; yield break ends the
			// polling, so the FIND quest is completed only once.
			if (Physics.CheckSphere(transform.position, playerCheck, playerMask)) {
				PlayerDetectedNearItem();
				yield break;
			}

			yield return new WaitForSeconds(3.5f);
		}
	}

	public void PlayerDetectedNearItem() {
		switch (collectableType) {
			case QuestCollectables.SILKEN_WEB:
				QuestManager.instance.CompleteQuest(Quest.FIND_DARK_TEMPLE);
			break;
			case QuestCollectables.HORIKS_CROWN:
				QuestManager.instance.CompleteQuest(Quest.FIND_HORIKS_TOMB);
			break;
			case QuestCollectables.PUTRID_BILE:
				QuestManager.instance.CompleteQuest(Quest.FIND_MOTTLED_SLAG);
			break;
			case QuestCollectables.GOLDEN_SHACKLES:
				QuestManager.instance.CompleteQuest(Quest.FIND_PAZUZUS_ABBEY);
			break;
		}
	}

	public void CollectItem() {
		// Collect Quest Item
		GetComponent<CollectableItem>().CollectItem();

		switch (collectableType) {
			case QuestCollectables.SILKEN_WEB:
				QuestManager.instance.CompleteQuest(Quest.GET_SILK_WEB);
			break;
			case QuestCollectables.HORIKS_CROWN:
				QuestManager.instance.CompleteQuest(Quest.GET_HORIKS_CROWN);
				break;
			case QuestCollectables.PUTRID_BILE:
				QuestManager.instance.CompleteQuest(Quest.GET_PUTRID_BILE);
				break;
			case QuestCollectables.GOLDEN_SHACKLES:
				QuestManager.instance.CompleteQuest(Quest.GET_GOLDEN_SHACKLES);
				break;
		}
	}

}
