/*
 * Recolours exposed surfaces of existing terrain. A 2D noise gives each column a height, and every
 * voxel at or below it whose upper neighbour is empty is swapped to a matching grass type: 1 to
 * 109, 12 to 110 and 4 to 111. Other types, and voxels at y 13 or lower, are left unchanged.
 */
using UnityEngine;
using LibNoise;
using radium;

public class AddGrassToSwampGenerator : IVoxelGenerator
{
    private FastNoise grassHeightNoise;

    private int maxGrassHeight = 150;

    public AddGrassToSwampGenerator(int seed)
    {
        grassHeightNoise = new FastNoise(seed + 5);
        grassHeightNoise.Frequency = 0.02f;
        grassHeightNoise.OctaveCount = 1;
        grassHeightNoise.NoiseQuality = NoiseQuality.Standard;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 wsCoords = new IntVec3();
        IntVec3 lsCoords = new IntVec3();

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            wsCoords.x = lsCoords.x + offset.x;
            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                wsCoords.z = lsCoords.z + offset.z;

                // determine the height of the grass for this column
                float grassHeightNoiseVal = (float)grassHeightNoise.GetValue(wsCoords.x, 0, wsCoords.z);
                grassHeightNoiseVal = (grassHeightNoiseVal + 1.0f) * 0.5f;
                grassHeightNoiseVal *= maxGrassHeight;
                grassHeightNoiseVal += 25;

                // replace exposed blocks with grass
                bool prevBlockEmpty = true;
                // The scan runs downward from one above the noise height to y 14. The first step
                // only reads that top voxel to seed prevBlockEmpty, because the y <= height test
                // fails there. With a sample of 0 the height is 0.5 * 150 + 25 = 100 and the scan
                // starts at 101.
                for (lsCoords.y = (int)grassHeightNoiseVal + 1; lsCoords.y > 13; lsCoords.y--)
                {
                    byte voxelType = voxels.GetVoxel(lsCoords);

                    if (lsCoords.y <= (int)grassHeightNoiseVal && prevBlockEmpty)
                    {
                        if (voxelType == 1)
                            voxels.SetVoxel(lsCoords, 109);
                        else if (voxelType == 12)
                            voxels.SetVoxel(lsCoords, 110);
                        else if (voxelType == 4)
                            voxels.SetVoxel(lsCoords, 111);
                    }

                    // Recorded after the check so the next, lower voxel knows whether the one
                    // above it was empty; a voxel just replaced still counts as solid because
                    // voxelType was read before the change.
                    prevBlockEmpty = voxelType == 0;
                }
            }
        }
    }
}
