/*
 * Builds terrain column by column from a ridged noise value scaled by the world mask and by the
 * larger of the biome colour's x and y channels. Where that value exceeds 0.5, a tall column is
 * filled from y 0 to 30 plus billow noise times the configured height, with materials from an
 * eight-entry strata table. Elsewhere a low column up to r * 60 gets one material below y 18 and
 * another above. In both branches, voxels where 3D cave noise exceeds 0.7 are left untouched,
 * which carves openings.
 */
using UnityEngine;
using radium;
using LibNoise;

public class RidgeCliffsGenerator : IVoxelGenerator
{
    private FastNoise caveNoise;
    private Billow heightNoise;
    private FastNoise strataNoise;
    private FastRidgedMultifractal ridgeNoise;
    private int maxCliffHeight;

    public RidgeCliffsGenerator(int seed, int inHeight)
    {
        // Scales the billow height term that sets cliff column height in EditVoxels.
        maxCliffHeight = inHeight;
        caveNoise = new FastNoise(seed);
        caveNoise.Frequency = 0.035f;
        caveNoise.OctaveCount = 1;

        heightNoise = new Billow();
        heightNoise.Seed = seed;
        heightNoise.Frequency = 0.003f;
        heightNoise.OctaveCount = 1;
        ridgeNoise = new FastRidgedMultifractal();
        ((FastNoiseBasis)ridgeNoise).Seed = seed;
        ridgeNoise.Frequency = 0.007f;
        ridgeNoise.Lacunarity = 1.5;
        ridgeNoise.OctaveCount = 1;

        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        // offset starts as the chunk's world offset, so its y keeps that value; x and z are
        // overwritten for each column with world coordinates for the mask and noise lookups.
        IntVec3 offset = chunk.wsOffset;
        float height, mask;
        Vector3 biomeColor;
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

        float h = maxCliffHeight;
        for (vec.x = 0; vec.x < voxels.width; vec.x++)
        {
            offset.x = vec.x + chunk.wsOffset.x;
            for (vec.z = 0; vec.z < voxels.width; vec.z++)
            {
                offset.z = vec.z + chunk.wsOffset.z;

                mask = biome.GetWorldMask(offset.x, offset.z);
                biomeColor = biome.GetBiomeColor(offset.x, offset.z);
                float r = (float)ridgeNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                r = (r + 1) * 0.5f;
                r *= mask;
                // Example: ridge value 0 maps to r 0.5; with mask 1 and colour channels 0.8 and
                // 0.3, r becomes 0.4, so the column takes the low branch with th = 24.
                r *= Mathf.Max(biomeColor.x,biomeColor.y);
                if (r > 0.5f)
                {
                    float amt = (float)strataNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                    amt = (amt + 1) * 0.5f;
                    height = (float)heightNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                    height = (height + 1) * 0.5f;
                    height += r * 0.25f; //Because we limit the low point to height above the base, it's ok to raise the ceiling with higher frequency peaks.
                    // Example: height 0.6 plus r 0.8 * 0.25 gives 0.8; with h 100 the column is 30
                    // + 80 = 110 voxels.
                    int cliffHeight = 30 + (int)(height * h);
                    for (vec.y = 0; vec.y < cliffHeight; vec.y++)
                    {
                        // Cave noise is sampled at the local y together with the world x and z.
                        float cave = (float)caveNoise.GetValue((double)offset.x, (double)vec.y, (double)offset.z);
                        cave = (cave + 1) * 0.5f;
                        if (cave > 0.7f) continue;
                        // Strata noise depends only on x and z, so the material changes with
                        // height within a column: y 40 and amt 0.5 give index 5, stampMat[5].
                        whichMat = (int)(vec.y * amt * x);
                        mat = stampMat[whichMat % 8];
                        voxels.SetVoxel(vec, mat);
                    }
                }
                else
                {
                    // r is at most 0.5 in this branch, so th is at most 30, while cliff columns
                    // always start at 30.
                    int th = Mathf.Min((int)(r * 60), 255);
                    for (vec.y = 0; vec.y < th; vec.y++)
                    {
                        float cave = (float)caveNoise.GetValue((double)offset.x, (double)vec.y, (double)offset.z);
                        cave = (cave + 1) * 0.5f;
                        if (cave > 0.7f) continue;
                        if (vec.y < 18)
                        {
                            voxels.SetVoxel(vec, 16);
                        }
                        else
                        {
                            voxels.SetVoxel(vec, 2);
                        }
                    }
                }
            }
        }
    }
}
