/*
 * Builds canyon walls where the world mask times the first biome colour component exceeds 0.5.
 * Each column's height combines a squared falloff from the first landmark with a raw height noise.
 * A 3D canyon noise, weighted by the same mask, decides which voxels below that height are solid.
 * Solid voxels take banded types from an eight-entry strata table.
 */
using UnityEngine;
using LibNoise;
using radium;

public class PerimeterCanyonGenerator : IVoxelGenerator
{
    private FastNoise canyonNoise;
    private FastNoise heightNoise;
    private FastNoise strataNoise;
    private FastRidgedMultifractal caveNoise;

    public PerimeterCanyonGenerator(int seed)
    {
        canyonNoise = new FastNoise(seed);
        canyonNoise.Frequency = 0.065f;
        canyonNoise.OctaveCount = 1;

        heightNoise = new FastNoise(seed + 1);
        heightNoise.Frequency = 0.007f;
        heightNoise.OctaveCount = 3;

        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }

    void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        IntVec3 ctr_coords = biome.assets.landmarks[0].location;
        IntVec2 ctr = new IntVec2(ctr_coords.x, ctr_coords.z);
        float max_dist = 500.0f;

        VoxelContainer voxels = chunk.voxels;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 wCoords = new IntVec3();
        IntVec3 lCoords = new IntVec3();
        float worldMask, dispMask;
        double noiseVal;
        byte voxelType = 0;

        float stratDiv = 0.25f;
        int l = 0;
        byte[] strata = new byte[8] { 4, 9, 9, 11, 8, 4, 11, 8 };

        for (int ix = 0; ix < voxels.width; ix++)
        {
            wCoords.x = ix + offset.x;
            for (int iz = 0; iz < voxels.width; iz++)
            {
                wCoords.z = iz + offset.z;
                worldMask = biome.GetWorldMask(wCoords.x, wCoords.z);

                // get biome color and make sure it is red
                Vector3 biomeColor = biome.GetBiomeColor(wCoords.x, wCoords.z);
                dispMask = worldMask * biomeColor[0];

                if (dispMask <= 0.5f)
                    continue;

                // determine dist from center of map and adjust voxel height
                float distFromCtr = Mathf.Sqrt(ctr.SqDistanceTo(wCoords));
                // Falls to zero at 500 blocks from the centre and stays at zero beyond, so far
                // columns get little or no base height.
                float tmp = Mathf.Max(0.0f, 1.0f - distFromCtr / max_dist);
                tmp *= tmp;

                // get height displacement and adjust voxel height
                float dispVal = (float)heightNoise.GetValue(wCoords.x, 0, wCoords.z);
                // dispVal stays in -1..1, so it can add or remove up to 60 blocks. At 250 blocks
                // from the centre tmp is 0.25, and with dispVal 0.5 the height is 50 + 30 = 80. A
                // negative total leaves the column empty.
                int max_height = (int)(200.0f * tmp + dispVal * 60.0f);
                max_height = System.Math.Min(255, max_height);

                // get strata displacement
                float strataVal = (float)strataNoise.GetValue(wCoords.x, 0, wCoords.z);
                strataVal = (strataVal + 1.0f) * 0.5f;

                for (int iy = 0; iy < max_height; iy++)
                {
                    // The 3D sample uses local iy halved rather than world y, so the result does
                    // not depend on the chunk's vertical offset.
                    noiseVal = canyonNoise.GetValue(wCoords.x, iy * 0.5, wCoords.z);
                    noiseVal = (noiseVal + 1.0) * 0.5f;

                    noiseVal *= dispMask;

                    // Because the sample is scaled by dispMask, a voxel needs a normalized value
                    // of at least 0.3 / dispMask; with dispMask 0.6 that is 0.5, so weaker masks
                    // leave more empty space.
                    if (noiseVal >= 0.3f)
                    {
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
