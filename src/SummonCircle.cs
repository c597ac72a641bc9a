/*
 * Runs a biome's boss summoning circle. Start stamps a voxel platform under the circle (except in
 * GASPING_BURROWS), shifts the circle half a voxel, sets the prompt text and turns the effects
 * off. PlayerDetectedNearCircle completes the biome's FIND quest and enables summoning. From then
 * on, Update turns the effects and the interactable on while the player is within 1 unit and off
 * when they leave. SummonBoss disables summoning, completes the summon quest and spawns the
 * biome's boss, mostly at the spirit tree landmark with a shield around it.
 */
using UnityEngine;
using radium;

public class SummonCircle : MonoBehaviour {
	[Header("Bosses")]
	public GameObject darkTickNest;
	public GameObject silkenMother;
	public GameObject horik;
	public GameObject bloat;
	public GameObject pazuzu;
	public GameObject primeTorment;

	[Header("VFX")]
	public GameObject summonEffects;

	public TextAsset platformVoxelAsset;
	private VoxelModel voxelModel;

	/// <summary>
	/// Set by PlayerDetectedNearCircle and cleared by SummonBoss; Update does nothing while it is
	/// false.
	/// </summary>
	bool canSummon;
	/// <summary>
	/// Tracks whether the effects are on, so TurnOn and TurnOff are broadcast only when player
	/// proximity changes.
	/// </summary>
	bool activated;
	InteractableItem interactable;
	TerrainManager terrain;

	void Awake() {
		terrain = TerrainManager.instance;
	}

	// Use this for initialization
	public void Start () {
		interactable = gameObject.GetComponent<InteractableItem>();

		// Load Voxel File
		if(terrain.biome != BiomeEnum.GASPING_BURROWS) {
			voxelModel = new VoxelModel();
			voxelModel.LoadVoxels(platformVoxelAsset);
			
			IntVec3 pivot = terrain.WorldSpaceToWorldVoxel(transform.position);
			// Model voxel positions are offsets from a pivot two voxels below the circle.
			pivot.y -= 2;
			for(int i=0; i < voxelModel.voxels.Count; i++) {
				terrain.EditTerrain(pivot + voxelModel.voxels[i].pos, voxelModel.voxels[i].material);
			}
		}

		// Offset to fit on the place holder
		Vector3 new_pos = transform.position;
		// Moves the circle half a voxel along -x, e.g. 0.5 units for voxelSize 1, after the
		// platform was stamped at the unshifted position.
		new_pos.x -= terrain.data.voxelSize * 0.5f;
		transform.position = new_pos;

		// Set Message of Interactable
		switch(terrain.biome) {
			case BiomeEnum.FLORID_PEAKS:
				interactable.popUpMessage = "Summon The Silken Mother";
				break;
			case BiomeEnum.GOLDEN_WASTE:
				interactable.popUpMessage = "Summon Horik";
				break;
			case BiomeEnum.MOTTLED_SLAG:
				interactable.popUpMessage = "Summon Bloat";
				break;
			case BiomeEnum.SINKING_CLIFFS:
				interactable.popUpMessage = "N/A";
				break;
			case BiomeEnum.GASPING_BURROWS:
				interactable.popUpMessage = "Summon The Prime Torment";
				break;
			default: 
				// Only the five listed biomes have a prompt; any other throws from Start, as
				// PlayerDetectedNearCircle and SummonBoss do too.
				throw new UnityException("Unknown biome for summoning in.");
		}

		// The effects start off and come on only through Update, once summoning is allowed and the
		// player is close.
		BroadcastMessage("TurnOff");
	}
	
	public void Update () {
		if(canSummon) {
			// A 1-unit radius means the player has to stand practically on the circle.
			bool playerNearby = LayerDetector.CheckPlayerNearby(transform.position, 1.0f);
			if(!activated && playerNearby) {
				
				// Activate Effects
				activated = true;
				BroadcastMessage("TurnOn");
				
				// Set Interactable On
				interactable.enabled = true;

			}	
			
			if(activated && !playerNearby) {
				
				// Deactivate Effects
				activated = false;
				BroadcastMessage("TurnOff");
				
				// Set Interactable Off
				interactable.enabled = false;

			}
		}
	}
	
	public void PlayerDetectedNearCircle() {
		switch(terrain.biome) {
			case BiomeEnum.FLORID_PEAKS:
				QuestManager.instance.CompleteQuest(Quest.FIND_PEAK_TREE);
				canSummon = true;
				break;
			case BiomeEnum.GOLDEN_WASTE:
				QuestManager.instance.CompleteQuest(Quest.FIND_WASTE_TREE);
				canSummon = true;
				break;
			case BiomeEnum.MOTTLED_SLAG:
				QuestManager.instance.CompleteQuest(Quest.FIND_SLAG_TREE);
				canSummon = true;
				break;
			case BiomeEnum.SINKING_CLIFFS:
				QuestManager.instance.CompleteQuest(Quest.FIND_CLIFF_TREE);
				canSummon = true;
				break;
			case BiomeEnum.GASPING_BURROWS:
				QuestManager.instance.CompleteQuest(Quest.SCALE_THE_GREAT_STUMP);
				canSummon = true;
				break;
			default:
				throw new UnityException("Unknown biome for summoning in.");
		}
	}
	
	public void SummonBoss() {
		// Clearing canSummon first stops Update from broadcasting TurnOn again while the player
		// stays in range.
		canSummon = false;
		BroadcastMessage("TurnOff");

		switch(terrain.biome) {
			case BiomeEnum.FLORID_PEAKS:
				QuestManager.instance.CompleteQuest(Quest.SUMMON_SILKEN_MOTHER);
				SummonSilkenMotherBoss();
				break;
			case BiomeEnum.GOLDEN_WASTE:
				QuestManager.instance.CompleteQuest(Quest.SUMMON_HORIK);
				SummonHorikBoss();
				break;
			case BiomeEnum.MOTTLED_SLAG:
				QuestManager.instance.CompleteQuest(Quest.SUMMON_BLOAT);
				SummonBloatBoss();
				break;
			case BiomeEnum.GASPING_BURROWS:
				// The stump quest is already done when the circle was found, so this finds nothing;
				// SummonPrimeTormentBoss then completes its own summon quest.
				QuestManager.instance.CompleteQuest(Quest.SCALE_THE_GREAT_STUMP);
				SummonPrimeTormentBoss();
				break;
			default:
				throw new UnityException("Unknown biome for summoning in.");
		}
	}
	
	public void SummonSilkenMotherBoss() {
		// As used here, key point 1 of the spirit tree asset is the boss spawn and key point 0 the
		// nest spawn; the radius-100 shield is centered on the landmark's location.
		LandmarkVoxelAssetSet spirit_tree = terrain.currentBiome.assets.GetLandmark(VoxelLandmark.SPIRIT_TREE);

		// Position
		Vector3 platformPos = terrain.WorldVoxelToWorldSpace(spirit_tree.location);
		ShieldManager.instance.SetShieldOn(platformPos, 100.0f);

		// Spawn Boss
		IntVec3 pos = spirit_tree.location + spirit_tree.asset.keyPoints[1];
		Vector3 new_pos = terrain.WorldVoxelToWorldSpace(pos);
		GameObject new_obj = Instantiate(silkenMother, new_pos, Quaternion.identity) as GameObject;
		new_obj.SetActive(true);

		// Spawn Nest
		IntVec3 pos_nest = spirit_tree.location + spirit_tree.asset.keyPoints[0];
		Vector3 new_pos_nest = terrain.WorldVoxelToWorldSpace(pos_nest);
		GameObject new_obj_nest = Instantiate(darkTickNest, new_pos_nest, Quaternion.identity) as GameObject;
		new_obj_nest.SetActive(true);
	}

	public void SummonHorikBoss() {
		LandmarkVoxelAssetSet spirit_tree = terrain.currentBiome.assets.GetLandmark(VoxelLandmark.SPIRIT_TREE);

		// Position
		Vector3 platformPos = terrain.WorldVoxelToWorldSpace(spirit_tree.location);
		ShieldManager.instance.SetShieldOn(platformPos, 100.0f);

		// Spawn Boss
		IntVec3 pos = spirit_tree.location + spirit_tree.asset.keyPoints[1];
		Vector3 new_pos = terrain.WorldVoxelToWorldSpace(pos);
		GameObject new_obj = Instantiate(horik, new_pos, Quaternion.identity) as GameObject;
		new_obj.SetActive(true);
	}

	public void SummonBloatBoss() {
		LandmarkVoxelAssetSet spirit_tree = terrain.currentBiome.assets.GetLandmark(VoxelLandmark.SPIRIT_TREE);

		// Position
		Vector3 platformPos = terrain.WorldVoxelToWorldSpace(spirit_tree.location);
		ShieldManager.instance.SetShieldOn(platformPos, 100.0f);

		// Spawn Boss
		IntVec3 pos = spirit_tree.location + spirit_tree.asset.keyPoints[1];
		// Bloat appears 10 units above its key point.
		Vector3 new_pos = terrain.WorldVoxelToWorldSpace(pos) + new Vector3(0, 10, 0);
		GameObject new_obj = Instantiate(bloat, new_pos, Quaternion.identity) as GameObject;
		new_obj.SetActive(true);
	}

	void SummonPrimeTormentBoss() {
		// Complete Quest
		QuestManager.instance.CompleteQuest(Quest.SUMMON_THE_PRIME_TORMENT);

		// Spawn Enraged Boss
		Vector3 pos = transform.position + new Vector3(0, 10, 0);
		GameObject new_obj = Instantiate(primeTorment, pos, Quaternion.identity) as GameObject;
		new_obj.SetActive(true);

		// Activate Shield
		IntVec3 center_vox = terrain.currentBiome.assets.landmarks[0].location;
		Vector3 center = terrain.WorldVoxelToWorldSpace(center_vox);
		ShieldManager.instance.SetShieldOn(center, 48.0f);
	}
}
