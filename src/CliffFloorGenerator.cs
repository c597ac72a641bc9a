/*
 * Builds a low floor in each chunk column. Two 2D hill noises are averaged, then scaled by the
 * biome world mask and by 23 to give a column height, and the column is filled from y 0. Layers up
 * to y 13 are type 16. Above that, a 3D noise sample decides only the topmost voxel, type 3 or 5,
 * while everything under it stays 16. Voxels are only set, never cleared, so content above the
 * column top is kept.
 */
using UnityEngine;
using LibNoise;
using radium;

public class CliffFloorGenerator : IVoxelGenerator
{
    FastNoise highFreqHillNoise;
    FastNoise lowFreqHillNoise;
    FastNoise volumeNoise;

    public CliffFloorGenerator(int seed)
    {
        highFreqHillNoise = new FastNoise(seed);
        highFreqHillNoise.Frequency = 0.8f;
        highFreqHillNoise.OctaveCount = 2;
        highFreqHillNoise.NoiseQuality = NoiseQuality.Standard;

        lowFreqHillNoise = new FastNoise(seed + 1);
        lowFreqHillNoise.Frequency = 0.035f;
        lowFreqHillNoise.OctaveCount = 1;
        lowFreqHillNoise.NoiseQuality = NoiseQuality.Standard;

        volumeNoise = new FastNoise(seed);
        volumeNoise.Frequency = 0.085f;
        volumeNoise.OctaveCount = 1;
    }

	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		VoxelContainer voxels = chunk.voxels;
		IntVec3 offset = chunk.wsOffset;
		float max_height = 23f;

        IntVec3 lsCoords = new IntVec3();
        IntVec3 abCoords = new IntVec3();
		
		float val_1, val_2, val_3;
        float worldMask;
		int maxheight;

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            abCoords.x = lsCoords.x + offset.x;

            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                abCoords.z = lsCoords.z + offset.z;

                // get mask value from world create class
                worldMask = biome.GetWorldMask(abCoords.x, abCoords.z);
                
                // get  high and low freq noise vals
                val_2 = (float)lowFreqHillNoise.GetValue(abCoords.x * 0.1f, 0.0, abCoords.z * 0.1f);
                val_2 = (val_2 + 1.0f) * 0.5f;
                // Both hill noises take world x and z pre-scaled (0.1 for the low one, 0.05 here),
                // which brings the effective frequencies to 0.0035 and 0.04; each result is mapped
                // from -1..1 to 0..1.
                val_1 = (float)highFreqHillNoise.GetValue(abCoords.x * 0.05f, 0.0, abCoords.z * 0.05f);
                val_1 = (val_1 + 1.0f) * 0.5f;
                // average them
                float valueheight = (val_2 + val_1) * 0.5f;
                // multiply by world mask val
                valueheight *= worldMask;

                // Example: an averaged value of 0.6 with a mask of 1 gives (int)(0.6 * 23) = 13,
                // so the column spans y 0..12 and is entirely type 16; with a mask of 1 the height
                // never exceeds 23.
                maxheight = (int)(valueheight * max_height);

                // iterate the height and determine block type based on height
                for (lsCoords.y = 0; lsCoords.y < maxheight; lsCoords.y++)
                {
                    // Layers at or below y 13 are always type 16 and skip the 3D noise lookup.
                    if (lsCoords.y <= 13)
                    {
                        voxels.SetVoxel(lsCoords, 16);
                        continue;
                    }
                    
                    // abCoords.y receives the world height only here, for the 3D volume noise
                    // sample.
                    abCoords.y = lsCoords.y + offset.y;
                    val_3 = (float)volumeNoise.GetValue(abCoords.x, abCoords.y, abCoords.z);
                    val_3 = (val_3 + 1.0f) * 0.5f;

                    // The volume noise only picks the top voxel (lsCoords.y == maxheight - 1),
                    // type 3 below 0.5 and type 5 otherwise; voxels beneath the top are 16 on both
                    // branches.
                    if (val_3 < 0.5f)
                    {
                        if (lsCoords.y == (maxheight - 1))
                        {
                            // we are on 'top'
                            voxels.SetVoxel(lsCoords, 3);
                        }
                        else
                        {
                            voxels.SetVoxel(lsCoords, 16);
                        }
                    }
                    else
                    {
                        if (lsCoords.y == (maxheight - 1))
                        {
                            // we are on 'top'
                            voxels.SetVoxel(lsCoords, 5);
                        }
                        else
                        {
                            voxels.SetVoxel(lsCoords, 16);
                        }
                    }
                }
            }
        }
	}
}
