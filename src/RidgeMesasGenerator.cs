/*
 * Shapes ridges and mesas from a ridged noise weighted by the world mask and the first biome
 * colour component. Columns where that value exceeds 0.5 become tall banded cliffs, whose height
 * follows a low-frequency billow noise plus the ridge value. The rest become low ground up to 30
 * high, in two types split at y 18. In both cases a 3D cave noise above 0.7 leaves voxels empty.
 */
using UnityEngine;
using LibNoise;
using radium;

public class RidgeMesasGenerator : IVoxelGenerator
{
    FastNoise caveNoise;
    Billow heightNoise;
    FastNoise strataNoise;
    FastRidgedMultifractal ridgeNoise;
    int maxCliffHeight;

    public RidgeMesasGenerator(int seed, int inHeight)
    {
        maxCliffHeight = inHeight;

        caveNoise = new FastNoise(seed);
        caveNoise.Frequency = 0.035f;
        caveNoise.OctaveCount = 1;

        heightNoise = new Billow();
        heightNoise.Seed = seed;
        heightNoise.Frequency = 0.003f;
        heightNoise.OctaveCount = 1;

        ridgeNoise = new FastRidgedMultifractal();
        ridgeNoise.Seed = seed;
        ridgeNoise.Frequency = 0.017f;
        ridgeNoise.Lacunarity = 1.5f;
        ridgeNoise.OctaveCount = 1;

        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        VoxelContainer voxels = chunk.voxels;
        IntVec3 wsCoords = new IntVec3();
        IntVec3 lsCoords = new IntVec3();
        IntVec3 offset = chunk.wsOffset;

        float worldMask;
        Vector3 biomeColor;
        byte voxelType;
        int l;

        float stratDiv = 0.25f;
        byte[] strata = new byte[8] { 4, 12, 12, 11, 8, 9, 9, 8 };
        float maxCliffH = maxCliffHeight;

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            wsCoords.x = lsCoords.x + offset.x;

            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                wsCoords.z = lsCoords.z + offset.z;
                worldMask = biome.GetWorldMask(wsCoords.x, wsCoords.z);
                biomeColor = biome.GetBiomeColor(wsCoords.x, wsCoords.z);

                // generate ridge
                float ridgeVal = (float)ridgeNoise.GetValue(wsCoords.x, 0, wsCoords.z);
                ridgeVal = (ridgeVal + 1) * 0.5f;
                ridgeVal *= worldMask;
                ridgeVal *= biomeColor[0];

                if (ridgeVal > 0.5f)
                {
                    // get strata color
                    float strataVal = (float)strataNoise.GetValue(wsCoords.x, 0, wsCoords.z);
                    strataVal = (strataVal + 1.0f) * 0.5f;

                    // vary the cliff height using low freq noise
                    float variation = (float)heightNoise.GetValue(wsCoords.x, 0, wsCoords.z);
                    variation = (variation + 1.0f) * 0.5f;
                    variation += ridgeVal * 0.25f;

                    // Cliff height is 30 plus (billow 0..1 + ridgeVal * 0.25) times
                    // maxCliffHeight. For example, billow 0.4, ridgeVal 0.6 and a height of 100
                    // give 30 + (int)(0.55 * 100) = 85.
                    int maxheight = 30 + (int)(variation * maxCliffH);

                    for (lsCoords.y = 0; lsCoords.y < maxheight; lsCoords.y++)
                    {
                        // Cave noise is sampled at local y, so the carving does not shift with the
                        // chunk's vertical offset.
                        float caveVal = (float)caveNoise.GetValue(wsCoords.x, lsCoords.y, wsCoords.z);
                        caveVal = (caveVal + 1.0f) * 0.5f;

                        if (caveVal > 0.7f)
                            continue;

                        // Example: strataVal 0.5 at y 40 gives (int)(40 * 0.5 * 0.25) = 5, which
                        // selects strata[5], type 9.
                        l = (int)(lsCoords.y * strataVal * stratDiv);
                        voxelType = strata[l % 8];
                        voxels.SetVoxel(lsCoords, voxelType);
                    }
                }
                else
                {
                    // In this branch ridgeVal is at most 0.5, so the height is at most 30 and a
                    // value of 0 leaves the column empty.
                    int maxheight = (int)(ridgeVal * 60.0f);
                    maxheight = UnityEngine.Mathf.Min(maxheight, 255);

                    for (lsCoords.y = 0; lsCoords.y < maxheight; lsCoords.y++)
                    {
                        float caveVal = (float)caveNoise.GetValue(wsCoords.x, lsCoords.y, wsCoords.z);
                        caveVal = (caveVal + 1.0f) * 0.5f;

                        if (caveVal > 0.7f)
                            continue;

                        // Low ground is type 16 below y 18 and type 9 from y 18 up.
                        voxelType = (lsCoords.y < 18) ? (byte)16 : (byte)9;
                        voxels.SetVoxel(lsCoords, voxelType);
                    }
                }
            }
        }
    }
}
