/*
 * Overwrites every voxel in the chunk according to the world mask: material 1 where the mask at
 * that world x-z exceeds 0.5 and 2 elsewhere, giving full-height columns that show the mask's
 * shape.
 */
using UnityEngine;
using radium;
using LibNoise;

public class VisualizeWorldMask : IVoxelGenerator
{
    public VisualizeWorldMask()
    {
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        IntVec3 offset = chunk.wsOffset;
        for (int x = 0; x < voxels.width; x++)
        {
            for (int z = 0; z < voxels.width; z++)
            {
                for (int y = 0; y < voxels.height; y++)
                {
                    // The mask depends only on x and z, so each y repeats the same lookup with the
                    // same result.
                    float mask = biome.GetWorldMask(x + offset.x, z + offset.z);
                    byte mat = mask > 0.5f ? (byte)1 : (byte)2;
                    vec.Set(x, y, z);
                    voxels.SetVoxel(vec, mat);
                }
            }
        }
    }
}
