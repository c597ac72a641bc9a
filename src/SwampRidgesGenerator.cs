/*
 * Raises swamp ridges, but only in the lowest chunks. For each column, a billow noise, the world
 * mask and the first biome colour component give a height of up to 50. A 3D ridged noise above 0.5
 * decides which voxels below that height are solid. Solid voxels take banded types from an
 * eight-entry strata table, except at or below y 13, where they are type 16.
 */
using UnityEngine;
using LibNoise;
using radium;

public class SwampRidgesGenerator : IVoxelGenerator
{
    private FastBillow heightNoise;
    private FastRidgedMultifractal ridgeNoise;
    private FastNoise strataNoise;
    private float MAXHEIGHT = 50;
    
    public SwampRidgesGenerator(int seed)
    {
        heightNoise = new FastBillow(seed);
        heightNoise.Frequency = 0.005f;
        heightNoise.OctaveCount = 1;
        heightNoise.NoiseQuality = NoiseQuality.Standard;

        ridgeNoise = new FastRidgedMultifractal(seed);
        ridgeNoise.Frequency = 0.02f;
        ridgeNoise.OctaveCount = 1;
        ridgeNoise.NoiseQuality = NoiseQuality.Standard;

        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;

    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        // Chunks whose chunk coordinate y is above 0 are returned unchanged, so only chunks at y 0
        // or below get ridges.
        if (chunk.chunkCoord.y > 0)
            return;

        VoxelContainer voxels = chunk.voxels;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 wsCoords = new IntVec3();
        byte voxelType;

        float stratDiv = 0.25f;
        int l = 0;
        byte[] strata = new byte[8] { 1, 1, 1, 1, 4, 12, 12, 12 };

        float worldMask;
        Vector3 biomeColor;
        Vector3 red = new Vector3(1, 0, 0);

        IntVec2 ctr = new IntVec2();
        ctr.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
        ctr.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;
        IntVec3 lsCoords = new IntVec3();
        IntVec3 abCoords = new IntVec3();

        // In this method abCoords holds the chunk-local index and lsCoords the world position, the
        // reverse of the other generators.
        for (abCoords.x = 0; abCoords.x < voxels.width; abCoords.x++)
        {
            lsCoords.x = abCoords.x + offset.x;

            for (abCoords.z = 0; abCoords.z < voxels.width; abCoords.z++)
            {
                lsCoords.z = abCoords.z + offset.z;

                worldMask = biome.GetWorldMask(lsCoords.x, lsCoords.z);

                biomeColor = biome.GetBiomeColor(lsCoords.x, lsCoords.z);
                // Dotting with (1, 0, 0) takes only biomeColor's first component to scale the
                // mask.
                worldMask *= Vector3.Dot(biomeColor, red);

                float h = (float)heightNoise.GetValue(lsCoords.x, 0, lsCoords.z);
                h = (h + 1) * 0.5f;

                float x = 1.0f;
                
                // Example: mask 1, colour component 1 and h 0.6 give (int)(50 * 0.6) = 30 layers;
                // x is 1.0, so it leaves the product unchanged.
                int maxheight = (int)(x * MAXHEIGHT * worldMask * h);
                maxheight = Mathf.Min(255, maxheight);

                float strataVal= (float)strataNoise.GetValue(lsCoords.x, 0, lsCoords.z);
                strataVal = (strataVal + 1.0f) * 0.5f;

                for (abCoords.y = 0; abCoords.y < maxheight;abCoords.y++)
                {
                    // The ridged noise uses world x and z with local y halved, so its pattern does
                    // not shift with the chunk's vertical offset.
                    float r = (float)ridgeNoise.GetValue(lsCoords.x, abCoords.y * 0.5f, lsCoords.z);
                    
                    r = (r + 1) * 0.5f;

                    if (r > 0.5f)
                    {
                        l = (int)(abCoords.y * strataVal * stratDiv);
                        voxelType = strata[l % 8];

                        // Band example: y 20 with strataVal 0.8 gives (int)(20 * 0.8 * 0.25) = 4,
                        // so strata[4] is type 4; at y 13 or lower the band is overridden with 16.
                        voxelType = (abCoords.y <= 13) ? (byte)16 : voxelType;

                        voxels.SetVoxel(abCoords, voxelType);
                    }
                }
            }
        }
    }
}
