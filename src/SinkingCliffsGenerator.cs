/*
 * Fills columns where the world mask exceeds 0.5 up to a height built from the biome colour and a
 * large-scale height noise. Each voxel is kept only where a 3D noise value times the mask reaches
 * 0.5. Columns whose colour y channel is positive use billow noise and the cliff material table;
 * the rest use cave noise and the stamp table. Materials cycle through the chosen eight-entry
 * table by local height and a per-column strata noise value.
 */
using UnityEngine;
using radium;
using LibNoise;

public class SinkingCliffsGenerator : IVoxelGenerator
{
    private FastNoise caveNoise;
    private Billow cliffNoise;
    private FastNoise strataNoise;
    private FastNoise heightNoise;

    public SinkingCliffsGenerator(int seed)
    {
        caveNoise = new FastNoise(seed);
        caveNoise.Frequency = 0.035f;
        caveNoise.OctaveCount = 1;
        cliffNoise = new Billow();
        cliffNoise.Seed = seed;
        cliffNoise.Frequency = 0.015f;
        cliffNoise.OctaveCount = 1;
        // heightNoise and strataNoise share seed + 1 but differ in frequency and octave count.
        heightNoise = new FastNoise(seed + 1);
        heightNoise.Frequency = 0.001f;
        heightNoise.OctaveCount = 7;
        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }
    
    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 vec = new IntVec3();
        IntVec3 offset = new IntVec3();
        IntVec3 wsOffset = chunk.wsOffset;
        float c, height, mask;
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
        byte[] cliffMat = new byte[8];
        cliffMat[0] = 4;
        cliffMat[1] = 9;
        cliffMat[2] = 9;
        cliffMat[3] = 11;
        cliffMat[4] = 8;
        cliffMat[5] = 4;
        cliffMat[6] = 11;
        cliffMat[7] = 8;
        byte[] workingArr;
        byte mat;
        int whichMat;

        for (int x1 = 0; x1 < voxels.width; x1++)
        {
            offset.x = x1 + wsOffset.x;
            for (int z1 = 0; z1 < voxels.width; z1++)
            {
                offset.z = z1 + wsOffset.z;
                mask = biome.GetWorldMask(offset.x, offset.z);
                biomeColor = biome.GetBiomeColor(offset.x, offset.z);
                if (mask <= 0.5f)
                {
                    continue;
                }
                height = (float)heightNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                float h = 0;
                h += biomeColor.x * 30f;
                h += biomeColor.y * 70f;
                float v = 0;
                v += biomeColor.x * 10f;
                v += biomeColor.y * 130f;
                // Example: colour x 0, y 1 and height noise 0.5 give h 70, v 130 and cliffHeight
                // 70 + 65 = 135; a negative noise value lowers the height, and a result at or
                // below 0 fills nothing.
                int cliffHeight = (int)(h + height * v);
                cliffHeight = cliffHeight >= 255 ? 255 : cliffHeight;
                bool isOutsideCliff = biomeColor.y > 0;
                if (isOutsideCliff)
                    workingArr = cliffMat;
                else
                    workingArr = stampMat;
                float amt = (float)strataNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                amt = (amt + 1) * 0.5f;

                for (int y = 0; y < cliffHeight; y++)
                {
                    // Noise uses world y, while the material index and the write position use
                    // local y.
                    offset.y = y + wsOffset.y;
                    if (isOutsideCliff)
                    {
                        // y is scaled by 0.15 for billow noise and 0.3 for cave noise, which
                        // stretches features vertically.
                        c = (float)cliffNoise.GetValue((double)offset.x, (double)offset.y * 0.15f, (double)offset.z);
                        c = (c + 1) * 0.5f;
                    }
                    else
                    {
                        c = (float)caveNoise.GetValue((double)offset.x, (double)offset.y * 0.3f, (double)offset.z);
                        c = (c + 1) * 0.5f;
                    }
                    // Scaling by the mask (above 0.5 here) thins voxels near the mask edge: with
                    // mask 0.6, c must reach about 0.83 before scaling.
                    c *= mask;
                    if (c >= 0.5f)
                    {
                        whichMat = (int)(y * amt * x);
                        mat = workingArr[whichMat % 8];

                        vec.Set(x1, y, z1);
                        voxels.SetVoxel(vec, mat);
                    }
                }
            }
        }
    }
}
