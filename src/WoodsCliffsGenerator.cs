/*
 * Fills columns where the world mask exceeds 0.5 up to a height from the biome colour and a
 * large-scale height noise. A voxel is kept where cave noise times the mask, plus a tenth of the
 * colour's y channel, reaches 0.5. Columns with a positive colour y channel take materials from
 * the cliff table and the rest from the stamp table, indexed by local height and a per-column
 * strata noise value.
 */
using UnityEngine;
using radium;
using LibNoise;

public class WoodsCliffsGenerator : IVoxelGenerator
{
    private FastNoise caveNoise;
    private FastNoise strataNoise;
    private FastNoise heightNoise;

    public WoodsCliffsGenerator(int seed)
    {
        caveNoise = new FastNoise(seed);
        caveNoise.Frequency = 0.035f;
        caveNoise.OctaveCount = 1;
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
                // Example: colour x 1, y 0 and height noise 0.2 give h 30, v 10 and cliffHeight
                // 32.
                int cliffHeight = (int)(h + height * v);
                cliffHeight = cliffHeight >= 255 ? 255 : cliffHeight;
                if (biomeColor.y > 0)
                    workingArr = cliffMat;
                else
                    workingArr = stampMat;
                float amt = (float)strataNoise.GetValue((double)offset.x, 0.0, (double)offset.z);
                amt = (amt + 1) * 0.5f;

                for (int y = 0; y < cliffHeight; y++)
                {
                    offset.y = y + wsOffset.y;
                    c = (float)caveNoise.GetValue((double)offset.x, (double)offset.y*0.3f, (double)offset.z);
                    c = (c + 1) * 0.5f;
                    c *= mask;
                    // Example: with colour y 1 the bonus of 0.1 lowers the scaled noise needed to
                    // 0.4, so cliff-table columns fill denser than stamp-table columns at the same
                    // noise.
                    c += biomeColor.y*0.1f;
                    if (c >= 0.5f)
                    {
                        // y is local, so strata bands restart at each chunk's base while noise
                        // uses world y; for example y 24 and amt 0.5 give index 3 and material
                        // workingArr[3].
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
