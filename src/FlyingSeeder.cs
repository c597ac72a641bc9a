/*
 * Places one prefab instance per terrain chunk and then removes itself. Start finds the chunk
 * coordinate under this object and starts a coroutine. The coroutine waits frame by frame until
 * that chunk is active, then scans one horizontal voxel layer per frame from y 255 downward. The
 * first layer holding any non-zero voxel sets the spawn height.
 */
using UnityEngine;
using System.Collections;
using radium;

public class FlyingSeeder : MonoBehaviour {

    public GameObject prefab;

    private TerrainManager terrain;
    private TerrainChunk chunk;
    private IntVec3 chunkCoord;
    private IntVec3 v;
    private Transform PREFABS;

	// Use this for initialization
	void Start () {
        terrain = TerrainManager.instance;
        PREFABS = GameObject.Find("/PREFABS").transform;
        chunkCoord = terrain.WorldSpaceToChunkCoord(transform.position);
        StartCoroutine("SearchForSpot");
	}

    private IEnumerator SearchForSpot(){
        while (chunk == null) {
            terrain.chunks_active.TryGetValue(chunkCoord, out chunk);
            yield return null;
        }

        // Scanning starts at the top layer. v.y is kept between frames, so each CheckSpot call
        // handles the next layer down.
        v = new IntVec3(0,255,0);
        while (true) {
            CheckSpot();
            yield return null;
        }

    }

    private void CheckSpot(){
        for(v.x = 0; v.x < chunk.voxels.width; ++v.x){
            for(v.z = 0; v.z < chunk.voxels.width; ++v.z){
                byte mat = chunk.voxels.GetVoxel(v);
                if (mat != 0) {
                    // x and z are redrawn in [4, width-4), since the int Random.Range excludes its
                    // max. y stays at the layer where solid material was found.
                    v.x = Random.Range( 4, chunk.voxels.width-4);
                    v.z = Random.Range( 4, chunk.voxels.width-4);

                    Vector3 p = chunk.VoxelToWorldSpace(v);
                    p.y += 5;
                    GameObject np = Instantiate(prefab, p, Quaternion.identity) as GameObject;
                    np.SetActive(true);
                    np.transform.parent = PREFABS;
                    Destroy(this.gameObject);
                    return;   // only place 1 nest per chunk
                }
            }
        }

        v.y -= 1;
        // After layer 26 is scanned empty, v.y becomes 25 and the seeder gives up without
        // spawning, so layers 255 through 26 are checked over at most 230 frames.
        if (v.y <= 25) {
            Destroy(this.gameObject);
            return;
        }
    }



}
