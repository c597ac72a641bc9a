/*
 * Waits until the current biome is initialized and, if waitTillFinalized, until the chosen
 * landmark's location is finalized. It then spawns objectToPlace at that landmark's voxel
 * location, optionally offset by one of its key points plus nudgeOffset, parents it under the
 * /PREFABS object and destroys itself.
 */
using UnityEngine;
using radium;

public class LandmarkSeeder : MonoBehaviour {
	public bool waitTillFinalized = true;
    public bool offsetWithKeyPoint = true;

	public GameObject objectToPlace;
	public VoxelLandmark landmark;
	public int keyPointIndex; 
	public Vector3 nudgeOffset;
	bool initialized;

	TerrainManager terrain;
	Transform PREFABS;	

	void Start() {
		terrain = TerrainManager.instance;
		PREFABS = GameObject.Find("/PREFABS").transform;
	}

	void Update() {
		if (!Initialized()) return;
	}

	bool Initialized() {
		if (!initialized && terrain.currentBiome.initialized) {
			terrain = TerrainManager.instance;
			LandmarkVoxelAssetSet voxelSet = terrain.currentBiome.assets.GetLandmark(landmark);
			if (voxelSet == null) {
				// A biome without this landmark removes the seeder for good instead of leaving it
				// polling every frame.
				Destroy(gameObject);
				return false;
			}
			if (waitTillFinalized && !voxelSet.locationFinalized) return false;
			
			initialized = true;

			IntVec3 keyPoint = voxelSet.location;
            if (offsetWithKeyPoint)
            {
                keyPoint += voxelSet.asset.keyPoints[keyPointIndex];
            }
            
			Vector3 new_pos = terrain.WorldVoxelToWorldSpace(keyPoint);
			new_pos += nudgeOffset;

			GameObject new_obj = Instantiate(objectToPlace, new_pos, Quaternion.identity) as GameObject;
			new_obj.transform.parent = PREFABS;
			new_obj.SetActive(true);
			Destroy(gameObject);

			return true;
		}
		return false;
	}

}
