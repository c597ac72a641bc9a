/*
 * Raises cliff columns where the world mask times the dot product of the biome colour with a
 * configured colour weighting exceeds 0.5. Column height is the configured height times a shifted
 * height noise times that weighted mask, capped at 255. A voxel is kept when volume noise scaled
 * by the mask, plus a bonus that shrinks with height, reaches 0.5. Kept voxels at local y 13 or
 * below get one material, and higher ones come from an eight-entry strata table.
 */
using UnityEngine;
using radium;
using LibNoise;

public class TallCliffsGenerator : IVoxelGenerator
{
    private FastNoise volumeNoise;
    private FastNoise strataNoise;
    private FastNoise heightNoise;
    private Vector3 biomeColorMask;
    private float height;

    /// <summary>
    /// biomeMask weights the colour channels: for example (0, 1, 0) makes the weighted mask the
    /// world mask times the colour's y channel.
    /// </summary>
    public TallCliffsGenerator(int seed, int inHeight, Vector3 biomeMask)
    {
        height = inHeight;
        volumeNoise = new FastNoise(seed);
        volumeNoise.Frequency = 0.055f;
        volumeNoise.OctaveCount = 1;
        heightNoise = new FastNoise(seed + 1);
        heightNoise.Frequency = 0.008f;
        heightNoise.OctaveCount = 1;
        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
        biomeColorMask = biomeMask;
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        // vec holds world x, y and z for the lookups, while local holds the chunk position that is
        // written.
        IntVec3 offset = chunk.wsOffset;
        IntVec3 local = new IntVec3();
        float c, stamp, mask;
        Vector3 biomeColor;
        float p;
        float x = 0.25f;
        byte[] stampMat = new byte[8];
        stampMat[0] = 1;
        stampMat[1] = 1;
        stampMat[2] = 1;
        stampMat[3] = 1;
        stampMat[4] = 4;
        stampMat[5] = 12;
        stampMat[6] = 12;
        stampMat[7] = 12;
        byte mat;
        int whichMat;

        for (int x1 = 0; x1 < voxels.width; x1++)
        {
            vec.x = x1 + offset.x;
            for (int z1 = 0; z1 < voxels.width; z1++)
            {
                vec.z = z1 + offset.z;
                mask = biome.GetWorldMask(vec.x, vec.z);
                biomeColor = biome.GetBiomeColor(vec.x, vec.z);
                mask *= Vector3.Dot(biomeColor, biomeColorMask);
                if (mask <= 0.5f)
                {
                    continue;
                }
                p = (float)heightNoise.GetValue((double)vec.x, 0.0, (double)vec.z);
                p = (p + 1) * 0.5f;
                // Adding 0.25 lifts every column: a noise value of 0 gives p 0.75.
                p += 0.25f;
                Mathf.Clamp01(p);
                // Example: height 100, p 0.75 and mask 0.8 give a column of 60 voxels.
                int cliffHeight = (int)(height * p * mask);
                cliffHeight = Mathf.Min(255, cliffHeight);
                float amt = (float)strataNoise.GetValue((double)vec.x, 0.0, (double)vec.z);
                amt = (amt + 1) * 0.5f;
                for (int y = 0; y < cliffHeight; y++)
                {
                    vec.y = y + offset.y;
                    // Example: with height 100, y 0 gives stamp 0.25 and y 50 gives 0.0625, so low
                    // voxels need less noise to pass 0.5.
                    stamp = (1 - (float)y / (float)height) * 0.5f;
                    stamp *= stamp;
                    c = (float)volumeNoise.GetValue((double)vec.x, (double)vec.y*0.25, (double)vec.z);
                    c = (c + 1) * 0.5f;
                    c *= mask;
                    c += stamp;
                    if (c >= 0.5f)
                    {
                        local.Set(x1, y, z1);
                        // Local y 0 through 13 always get material 16, whatever the strata value.
                        if (y <= 7 + 6)
                        {
                            voxels.SetVoxel(local, 16);
                        }
                        else
                        {
                            whichMat = (int)(y * amt * x);
                            mat = stampMat[whichMat % 8];
                            voxels.SetVoxel(local, mat);
                        }
                    }
                }
            }
        }
    }
}
