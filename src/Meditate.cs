/*
 * Snaps this object onto the highest solid voxel layer within 20 voxels horizontally of its start.
 * While the current quest is FIND_SPIRIT_TREE, it completes that quest once the player comes
 * within 45 units horizontally. MeditateInVitasEnergy completes whatever quest is current.
 */
using UnityEngine;
using System.Collections;
using radium;

public class Meditate : MonoBehaviour {

	QuestManager quests;
	Vector2 origin;

	void Awake() {
		quests = QuestManager.instance;
	}
	void Start() {
		if (quests.CurrentQuest() == Quest.FIND_SPIRIT_TREE) {
			StartCoroutine(FindSpiritTree());
		}
		StartCoroutine(PlaceAtTopOfSpiritTree());
	}

	IEnumerator PlaceAtTopOfSpiritTree() {
		TerrainManager terrain = TerrainManager.instance;
		IntVec3 scan_center = terrain.WorldSpaceToWorldVoxel(transform.position);
		scan_center.y = 0;
		IntVec3 scan_coord = IntVec3.Zero();
		IntVec3 max_range = new IntVec3(20, 255, 20);

		// Get the top most voxel position
		bool foundTop = false;
		// Scans downward from y = 255; foundTop stops every loop at the first layer holding any
		// solid voxel and leaves scan_coord.y on that layer.
		scan_coord.y = max_range.y;
		while (scan_coord.y >= 0 && !foundTop) {
			for (scan_coord.x = -max_range.x; scan_coord.x <= max_range.x && !foundTop; scan_coord.x++) {
				for (scan_coord.z = -max_range.z; scan_coord.z <= max_range.z; scan_coord.z++) {
					if (terrain.GetWorldVoxel(scan_center + scan_coord) != 0) {
						foundTop = true;
						break;
					}
				}
			}
			if (!foundTop) scan_coord.y--;
		}

		// Get the average position of all solid voxels on that layer
		IntVec3 avg = IntVec3.Zero();
		int numSolidOnThisLayer = 0;
		for (scan_coord.x = -max_range.x; scan_coord.x <= max_range.x; scan_coord.x++) {
			for (scan_coord.z = -max_range.z; scan_coord.z <= max_range.z; scan_coord.z++) {
				if (terrain.GetWorldVoxel(scan_center + scan_coord) != 0) {
					avg += scan_coord;
					numSolidOnThisLayer++;
				}
			}
		}
		// Mean of the solid cells' offsets, e.g. (2,y,0) and (4,y,2) give (3,y,1); y stays on the
		// top layer because every summed offset shares it.
		avg = new IntVec3(avg.AsVector3() / numSolidOnThisLayer);

		// Set world position
		transform.position = terrain.WorldVoxelToWorldSpace(avg + scan_center);

		yield break;
	}

	IEnumerator FindSpiritTree() {
		origin = new Vector2(transform.position.x, transform.position.z);

		FPSPlayer player = null;
		while (player == null) {
			player = LocalPlayerRegistry.instance.player;
			if (player == null) {
				yield return null;
			}
		}
		while (true) {
			Vector2 point = new Vector2(player.transform.position.x, player.transform.position.z);
			// The distance is measured in the XZ plane only, so height difference is ignored, and
			// it is checked once per second.
			float dist = (point - origin).magnitude;

			if (dist < 45.0f) {
				quests.CompleteQuest(Quest.FIND_SPIRIT_TREE);
				yield break;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	public void MeditateInVitasEnergy() {
		quests.CompleteQuest(quests.CurrentQuest());
	}

}
