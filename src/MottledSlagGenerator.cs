/*
 * Raises a single rounded mound of banded rock around the biome's first landmark, reaching out 100
 * blocks in x and z. Column height falls from 133 at the centre to 0 at the edge along 1 -
 * (d/100)^4. A 3D noise, weighted toward the outer slopes and lower layers, carves gaps. Kept
 * voxels take types from an eight-entry strata table stepped by height and a per-column strata
 * noise.
 */
using UnityEngine;
using LibNoise;
using radium;

public class MottledSlagGenerator : IVoxelGenerator
{
    private int seed = 0;

    private FastNoise mountainNoise;
    private FastNoise strataNoise;
    private FastNoise heightNoise;
    
    public MottledSlagGenerator(int in_seed)
    {        
        seed = in_seed;

        mountainNoise = new FastNoise(seed);
        mountainNoise.Frequency = 0.085f;
        mountainNoise.OctaveCount = 1;

        heightNoise = new FastNoise(seed + 1);
        heightNoise.Frequency = 0.045f;
        heightNoise.OctaveCount = 3;

        strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
    }

	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
        // get landmark position
        IntVec3 ctr_coords = biome.assets.landmarks[0].location;
        IntVec2 ctr = new IntVec2(ctr_coords.x, ctr_coords.z);
        float max_dist = 100.0f;
        float max_height = 133f;
        int j = 0;
        IntVec3 offset = chunk.wsOffset;
        IntVec3 abCoords = new IntVec3();
        int size = chunk.voxels.width;
        VoxelContainer voxels = chunk.voxels;
        IntVec3 lsCoords = new IntVec3();
        byte voxelType = 0;
        float stratDiv = 0.25f;
        byte[] strata = new byte[8] { 4, 4, 4, 4, 1, 12, 12, 12 };

        for (int ix = 0; ix < size; ix++)
        {
            abCoords.x = ix + offset.x;
            for (int iz = 0; iz < size; iz++)
            {
                // if the current voxels is not within max_dist of the ctr, we can continue :)
                abCoords.z = iz + offset.z;
                // Columns farther than 100 blocks from the landmark are left untouched.
                float distFromCtr = Mathf.Sqrt(ctr.SqDistanceTo(abCoords));
                if (distFromCtr > max_dist)
                    continue;
                
                // use dist to determine mountain height
                float tmp1 = 1.0f - distFromCtr / max_dist;
                // tmp2 equals 1 - (d/100)^4: at d = 50, tmp1 is 0.5 and (-0.5)^4 = 0.0625, so tmp2
                // is 0.9375 and the column is (int)(0.9375 * 133) = 124 high.
                float tmp2 = Mathf.Pow(tmp1 - 1, 4) * -1 + 1;

                int mheight = (int) (tmp2 * max_height);
                float strataVal = (float)strataNoise.GetValue(abCoords.x, 0, abCoords.z);
                strataVal = (strataVal + 1.0f) * 0.5f;

                for (int iy = 0; iy < mheight; iy++)
                {
                    // to get cavernous mountain, need to scale by the mountain height also
                    float tmp = 1.0f - (iy / max_height);
                    abCoords.y = iy + offset.y;
                    float val = (float)mountainNoise.GetValue(abCoords.x, abCoords.y * 0.5f, abCoords.z);
                    val = (val + 1.0f) * 0.5f;
                    // val becomes noise (0..1) times d/100 times 1 - iy/133, so it can pass 0.5
                    // only when the column lies beyond 50 blocks from the centre and iy is below
                    // about 66; nearer columns and higher layers are never carved.
                    val *= (1 - tmp1);
                    val *= tmp;

                    if (val > 0.5f) // only has effect at lower half of mountain (PILLARS)
                        continue;

                    // Example: iy 60 with strataVal 0.4 gives (int)(60 * 0.4 * 0.25) = 6,
                    // selecting strata[6], type 12.
                    j = (int)(iy * strataVal * stratDiv);
                    voxelType = strata[j % 8];
                    lsCoords.Set(ix, iy, iz);
                    voxels.SetVoxel(lsCoords, voxelType);
                }
            }
        }
    }
}
