/*
 * Walks every column of the chunk from near the top down to just above the water level, counting
 * the air voxels (value 0) seen since the last solid voxel. When a voxel of one of the listed
 * materials comes after a run of at least 20 air voxels, it is replaced and the voxel above it is
 * set to a paired material; shorter runs only reset the counter. The biome supplies the water
 * level and the chunk supplies the voxel container, both read once per call.
 */
using UnityEngine;
using radium;
using LibNoise;

public class AddGrassToCliffs : IVoxelGenerator
{
    public AddGrassToCliffs()
    {
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        int waterLevel = biome.terrain.waterBlockLevel;
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        IntVec3 above = new IntVec3();
        byte mat;
        int aboveAirCount = 0;
        for (vec.x = 0; vec.x < voxels.width; vec.x++)
        {
            above.x = vec.x;
            for (vec.z = 0; vec.z < voxels.width; vec.z++)
            {
                above.z = vec.z;
                // Starting at 100 makes the first listed voxel in each column count as exposed
                // even when fewer than 20 air voxels lie above it in this chunk.
                aboveAirCount = 100;
                // Starting at height - 2 keeps above.y = vec.y + 1 at most height - 1; the loop
                // stops at waterLevel + 1, so nothing at or below the water level changes.
                for (vec.y = voxels.height - 2; vec.y > waterLevel; vec.y--)
                {
                    mat = voxels.GetVoxel(vec);
                    if (mat == 0)
                    {
                        aboveAirCount += 1;
                    }
                    else if (mat == 1
                        || mat == 12
                        || mat == 4
                        || mat == 9
                        || mat == 8
                        || mat == 11
                        || mat == 9)
                    {
                        // Example: a listed voxel with 5 air voxels above it (counter 5) is left
                        // alone and the counter resets, so only the first solid voxel under a tall
                        // air gap is edited.
                        if (aboveAirCount < 20)
                        {
                            aboveAirCount = 0;
                            continue;
                        }
                        above.y = vec.y + 1;
                        if (mat == 1)
                        {
                            voxels.SetVoxel(vec, 2);
                            voxels.SetVoxel(above, 5);
                        }
                        else if (mat == 12)
                        {
                            voxels.SetVoxel(vec, 2);
                            voxels.SetVoxel(above, 3);
                        }
                        else if (mat == 4)
                        {
                            voxels.SetVoxel(vec, 2);
                            voxels.SetVoxel(above, 3);
                        }
                        else if (mat == 9)
                        {
                            voxels.SetVoxel(vec, 16);
                            voxels.SetVoxel(above, 47);
                        }
                        else if (mat == 8)
                        {
                            voxels.SetVoxel(vec, 16);
                            voxels.SetVoxel(above, 47);
                        }
                        else if (mat == 11)
                        {
                            voxels.SetVoxel(vec, 16);
                            voxels.SetVoxel(above, 31);
                        }
                        // Resetting here means a solid voxel directly below an edited one sees a
                        // counter of 0 and is skipped.
                        aboveAirCount = 0;
                    }
                    else
                    {
                        aboveAirCount = 0;
                    }
                }
            }
        }
    }
}
