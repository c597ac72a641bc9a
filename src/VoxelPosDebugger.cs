/*
 * A debug component that shows, each frame, which world voxel, chunk and chunk-local voxel its
 * transform sits in, and whether that voxel is on the surface. Inspector toggles let it snap to a
 * chosen voxel or start one of the four FireManager effect types at its position.
 */
using UnityEngine;

public class VoxelPosDebugger : MonoBehaviour {

    public bool goToVoxelPosition;
    public radium.IntVec3 goToVoxel;

    public radium.IntVec3 worldVoxel;
    public radium.IntVec3 chunkVoxel;
    public radium.IntVec3 chunk;
    public bool isOnSurface;

    public bool startFire;
    public bool startFastFire;
    public bool startAcid;
    public bool startSmallAcid;

    // Update is called once per frame
    void Update() {
        worldVoxel = TerrainManager.instance.WorldSpaceToWorldVoxel(transform.position);
        chunk = TerrainManager.instance.WorldSpaceToChunkCoord(transform.position);
        // The chunk-local voxel is the world voxel minus the chunk's origin in voxels. With a
        // chunkDim of 16, world x 35 in chunk 2 gives local x 3.
        chunkVoxel = worldVoxel - chunk * TerrainManager.instance.data.chunkDim;
        isOnSurface = TerrainManager.instance.IsWorldVoxelOnSurface(worldVoxel);

        if (goToVoxelPosition) {
            // While the toggle stays on, the transform is snapped back every frame.
            transform.position = TerrainManager.instance.WorldVoxelToWorldSpace(goToVoxel);
        }

        if (startFire) {
            FireManager.instance.StartNewSystem(transform.position, VoxelEffectType.FIRE);
        }

        if (startFastFire) {
            FireManager.instance.StartNewSystem(transform.position, VoxelEffectType.FAST_FIRE);
        }

        if (startAcid) {
            FireManager.instance.StartNewSystem(transform.position, VoxelEffectType.ACID);
        }

        if (startSmallAcid) {
            FireManager.instance.StartNewSystem(transform.position, VoxelEffectType.SMALL_ACID);
        }

        // The start toggles are cleared every frame, so each tick starts exactly one system.
        startFire = false;
        startFastFire = false;
        startAcid = false;
        startSmallAcid = false;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Bounds bounds = new Bounds(transform.position, new Vector3(0.75f, 0.75f, 0.75f));
        DebugExtension.DebugBounds(bounds, 0f, true);
    }
}
