/*
 * Tries once per frame to place a prefab at a random voxel of its chunk, and destroys itself after
 * the first success. A candidate must hold a material listed in foundOn. It must also have a
 * neighbour in one of the prefab's allowed directions that equals air, and an all-air world-voxel
 * box, offset by the prefab's min and max, around that neighbour. Any failed check just waits for
 * the next frame's random pick.
 */
using UnityEngine;
using System.Collections;
using radium;

public class PrefabSeeder : MonoBehaviour {

    public TerrainPrefabSeedSettings prefab;

    public TerrainChunk chunk;
    public TerrainManager terrain;
    public BlockList foundOn;
    
    private IntVec3 o = new IntVec3();
    private IntVec3 v = new IntVec3();
    private IntVec3 chunk_origin;
    private IntVec3 start = new IntVec3();
    private IntVec3 end = new IntVec3();
    private IntVec3 b = new IntVec3();
    private IntVec3 t = new IntVec3();
    private Vector3 pos;
    private int w;
    private VoxelContainer voxels;
    private byte air;
    private byte mat;
    private int y_min;
    private int y_max;
    private Transform PREFABS;


	void Start () {
        terrain = TerrainManager.instance;
        // World voxel coordinate of the chunk's first voxel; e.g. chunk (2,0,0) with chunkWidth 32
        // gives (64,0,0), which is added to the chunk-local o below.
        chunk_origin = chunk.chunkCoord * terrain.data.chunkWidth;
        w = chunk.voxels.width;
        this.voxels = chunk.voxels;
        this.y_min = (int)prefab.heightRange.x;
        this.y_max = (int)prefab.heightRange.y;
        PREFABS = GameObject.Find("/PREFABS").transform;
        StartCoroutine("SearchForSpot");
	}

	void ResetPoolState(){
	}

    private IEnumerator SearchForSpot(){
        while (true) {
            CheckSpot();
            yield return null;
        }
    }

    private void CheckSpot(){
        // x and z fall in [0, w) and y in [y_min, y_max), since int Random.Range excludes its max.
        o.Set(Random.Range(0, w), Random.Range(this.y_min, y_max), Random.Range(0, w));

        mat = this.voxels.GetVoxel(o);
        if (!foundOn.HasType(mat)) {
            return;
        }

        bool canPlace = false;
        Direction dir = new Direction();

        // Directions are tried in list order, so the first one with air beside o wins.
        foreach(Direction d in prefab.directions){
            v = o + d.AsIntVec3();
            if (voxels.GetVoxelOuterFour(v) == air) {
                canPlace = true;
                dir = d;
                break;
            }
        }

        if (!canPlace) {
            return;
        }

        bool space_is_empty = true;

        b = this.chunk_origin + o + dir.AsIntVec3();
        // Box bounds are inclusive; e.g. b (67,41,5) with min (-1,0,-1) and max (1,2,1) checks x
        // 66..68, y 41..43, z 4..6, which is 27 voxels. The loops stop at the first non-air voxel.
        this.start = b + this.prefab.min;
        this.end = b + this.prefab.max;

        for (t.x = this.start.x; t.x <= this.end.x && space_is_empty; ++t.x)
        {
            for (t.y = this.start.y; t.y <= this.end.y && space_is_empty; ++t.y)
            {
                for (t.z = this.start.z; t.z <= this.end.z && space_is_empty; ++t.z)
                {
                    if (this.terrain.GetWorldVoxel(t) != air)
                    {
                        space_is_empty = false;
                    }
                }
            }
        }

        if (!space_is_empty)
        {
            return;
        }

        Vector3 pos_offset = dir.VoxelOffset(terrain.voxelSize);

        // The direction's offset, scaled by voxel size, moves the spawn point from the found voxel
        // toward the air neighbour.
        pos = chunk.VoxelToWorldSpace(o) + pos_offset;

        GameObject np = Instantiate(this.prefab.prefab, pos, Quaternion.identity) as GameObject;
        np.transform.SetParent(PREFABS);
        np.SetActive(true);
        Destroy(this.gameObject);  // take ourselves out of circulation
    }

}
