/*
 * Fills chunk columns with banded, hollowed rock. Each column's height comes from the world mask,
 * the configured maximum and an undulation noise. Each voxel below that height is kept solid where
 * a 3D volume noise reaches 0.3. Solid voxels take a type from an eight-entry strata table indexed
 * by height scaled by a per-column strata noise, so the bands tilt and stretch across the map.
 */
using UnityEngine;
using LibNoise;
using radium;

public class ForestCaveGenerator : IVoxelGenerator
{
    private FastNoise volumeNoise;
    private FastNoise strataNoise;
    private FastNoise undulationNoise;

    private float MAXHEIGHT;

    public ForestCaveGenerator(int seed, int inHeight)
    {
        MAXHEIGHT = inHeight;

        volumeNoise = new FastNoise(seed + 1);
        volumeNoise.Frequency = 0.025f;
        volumeNoise.OctaveCount = 1;

        undulationNoise = new FastNoise(seed + 2);
        undulationNoise.Frequency = 0.015f;
        undulationNoise.OctaveCount = 1;

        strataNoise = new FastNoise(seed + 3);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 lCoords = new IntVec3();
        IntVec3 wCoords = new IntVec3();
        IntVec3 offset = chunk.wsOffset;
        float noiseVal, undulation, worldMask;

        float stratDiv = 0.25f;
        int l = 0;
        byte[] strata = new byte[8] {4, 12, 12, 11, 8, 9, 9, 8};
        byte voxelType = 0;

        for (int ix = 0; ix < voxels.width; ix++)
        {
            wCoords.x = ix + offset.x;
            for (int iz = 0; iz < voxels.width; iz++)
            {
                wCoords.z = iz + offset.z;
                worldMask = biome.GetWorldMask(wCoords.x, wCoords.z);

                undulation = (float)undulationNoise.GetValue(wCoords.x, 0, wCoords.z);
                undulation = (undulation + 1) * 0.5f;

                // Example: a mask of 1, inHeight 100 and undulation 0.5 give a 50-high column;
                // Mathf.Min caps the height at 255.
                float maxh = worldMask * MAXHEIGHT * undulation;
                maxh = Mathf.Min(255, maxh);

                float strataVal = (float)strataNoise.GetValue(wCoords.x, 0, wCoords.z);
                strataVal = (strataVal + 1.0f) * 0.5f;

                for (int iy = 0; iy < (int)maxh; iy++)
                {
                    wCoords.y = iy + offset.y;
                    // World y is halved before sampling, which stretches the hollows to twice
                    // their horizontal size in height.
                    noiseVal = (float)volumeNoise.GetValue(wCoords.x, wCoords.y * 0.5f, wCoords.z);
                    noiseVal = (noiseVal + 1.0f) * 0.5f;

                    if (noiseVal >= 0.3f)
                    {
                        // The band index uses local iy: with strataVal 0.5, iy 40 gives (int)(40 *
                        // 0.5 * 0.25) = 5 and strata[5 % 8] is type 9; the modulo repeats the
                        // bands every eight steps.
                        l = (int)(iy * strataVal * stratDiv);
                        voxelType = strata[l % 8];
                        lCoords.Set(ix, iy, iz);
                        voxels.SetVoxel(lCoords, voxelType);
                    }
                }
            }
        }
    }
}
