/*
 * Fills the bottom two layers (y 0 and 1) of the chunk's columns with one material. Chunks within
 * two chunks of the terrain edge look up the world mask and fill only columns whose mask exceeds
 * 0.2; interior chunks use 1 and fill every column without a lookup.
 */
using UnityEngine;
using radium;
using LibNoise;

public class SandyFloorGenerator : IVoxelGenerator
{
    public SandyFloorGenerator()
    {
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        IntVec3 chunkCoord = chunk.chunkCoord;
        int maxChunkX = biome.terrain.chunksAlongX - 2;
        int maxChunkZ = biome.terrain.chunksAlongZ - 2;
        // Example: with 10 chunks along x, maxChunkX is 8, so chunks at x 0, 1, 8 and 9 count as
        // border.
        bool isBorder = chunkCoord.x < 2 || chunkCoord.x >= maxChunkX || chunkCoord.z < 2 || chunkCoord.z >= maxChunkZ;

        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        IntVec3 wsOffset = chunk.wsOffset;
        for (vec.x = 0; vec.x < voxels.width; vec.x++)
        {
            for (vec.z = 0; vec.z < voxels.width; vec.z++)
            {
                float mask = isBorder ? biome.GetWorldMask(vec.x + wsOffset.x, vec.z + wsOffset.z) : 1f;
                for (vec.y = 0; vec.y < 2; vec.y++)
                {
                    if (mask > 0.2f)
                        voxels.SetVoxel(vec, 16);
                }
            }
        }
    }
}
