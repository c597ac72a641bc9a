/*
 * Stamps a voxel shape from the biome's cave stamp list at each structure origin the chunk holds,
 * choosing the stamp by the origin's height. A stamp voxel is kept only where it lies above world
 * y 0, the clamped mask is at least 0.5, and volume noise scaled by its normalized distance from
 * the origin stays at or below 0.4. Kept voxels take a material from an eight-entry strata table
 * indexed by world height times a strata noise value. They are written through the chunk's
 * outer-set call.
 */
using UnityEngine;
using System;
using radium;
using LibNoise;

public class BuildSpiresGenerator : IVoxelGenerator
{
    private int seed;
    private System.Random randomizer;
    private FastNoise volumeNoise;
    private FastNoise strataNoise;
    private byte[] strataMat;
    private bool thickToThin;

    /// <summary>
    /// thickAtBase selects how an origin's height maps to a stamp index in EditVoxels; the strata
    /// noise uses seed + 1, so its pattern differs from the volume noise.
    /// </summary>
    public BuildSpiresGenerator(int inSeed, bool thickAtBase)
    {
        seed = inSeed;
        thickToThin = thickAtBase;
        volumeNoise = new FastNoise(seed);
        volumeNoise.Frequency = 0.045f;
        volumeNoise.OctaveCount = 2;
        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        IntVec3 wsOffset = chunk.wsOffset;
        float p, n;
        float y = 0.25f;
        strataMat = new byte[8];
        strataMat[0] = 4;
        strataMat[1] = 4;
        strataMat[2] = 1;
        strataMat[3] = 1;
        strataMat[4] = 9;
        strataMat[5] = 12;
        strataMat[6] = 12;
        strataMat[7] = 12;
        byte mat;
        int whichMat;
        float amt;
        float mask;

        float recipMax = 0.003921569f; //1 / 255.0f
        for (int c = 0; c < chunk.voxelStructureOrigins.Count; c++)
        {
            // Example: origin y 127 gives pct about 0.498, so sectionIdx is 9 normally, or (1 -
            // 0.248) * 20 = 15 when thickToThin is set.
            float pct = chunk.voxelStructureOrigins[c].y * recipMax; //0-1 height value for this cave
            int sectionIdx;
            if (thickToThin)
            {
                sectionIdx = (int)((1 - Mathf.Pow(pct, 2)) * 20.0f);
            } 
            else
            {
                sectionIdx = (int)(pct * 20.0f);
            }
            // Clamping to 3..23 means the stamp list is indexed up to 23, and recipLength never
            // divides by zero.
            sectionIdx = Mathf.Max(3, Mathf.Min(23, sectionIdx));
            float recipLength = 1.0f / sectionIdx;
            VoxelStamp stamp = biome.caveStamps[sectionIdx];

            for (int a = 0; a < stamp.voxels.Length; a++)
            {
                IntVec3 pos = chunk.voxelStructureOrigins[c] + stamp.voxels[a].pos;
                IntVec3 globalPos = pos + wsOffset;

                if (globalPos.y <= 0)
                {
                    continue;
                }
                mask = biome.GetMaskClamped(globalPos.x, globalPos.z);
                if (mask < 0.5f)
                {
                    //asset shouldn't appear at this location
                    continue;
                }
                n = (float)volumeNoise.GetValue((double)globalPos.x, (double)globalPos.y, (double)globalPos.z);
                n = (n + 1) * 0.5f;
                // Voxels far from the origin get a larger p and are dropped more often by the 0.4
                // test below; near the origin n * p stays small and the voxel survives.
                p = stamp.voxels[a].distToOrigin * recipLength; //normalized height
                n *= p;
                if (n > 0.4)
                {
                    continue;
                }

                amt = (float)strataNoise.GetValue((double)globalPos.x, 0.0,(double)globalPos.z);
                amt = (amt + 1) * 0.5f;

                // globalPos.y is positive here, so the index is never negative. Example: world y
                // 40 with amt 0.5 gives (int)(40 * 0.5 * 0.25) = 5 and strataMat[5]; amt varies
                // only with x and z, so bands follow height within a column.
                whichMat = (int)(globalPos.y * amt * y);

                mat = strataMat[whichMat % 8];
                chunk.voxels.SetVoxelOuter(pos, mat, true);
            }
        }
    }
}
