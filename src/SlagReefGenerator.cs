/*
 * Lays a reef-like surface around the biome's first landmark. Two 2D hill noises are averaged,
 * then multiplied by the world mask, by a linear falloff with distance and by 30 to give each
 * column's height. Layers up to y 13 are type 16. Above that, a vertically squeezed 3D noise picks
 * one of four bands, each with a top type for the highest voxel and a fill type beneath it.
 */
using UnityEngine;
using LibNoise;
using radium;

public class SlagReefGenerator : IVoxelGenerator
{
	FastNoise highFreqHillNoise;
    FastNoise lowFreqHillNoise;
    FastNoise volumeNoise;
	
    public SlagReefGenerator(int seed)
    {
        highFreqHillNoise = new FastNoise(seed);
        highFreqHillNoise.Frequency = 0.2f;
        highFreqHillNoise.OctaveCount = 2;
		highFreqHillNoise.NoiseQuality = NoiseQuality.Standard;
		
        lowFreqHillNoise = new FastNoise(seed+1);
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
		float max_height = 30f;
		
        IntVec3 abCoords = new IntVec3();
        // get landmark position
        IntVec3 ctr_coords = biome.assets.landmarks[0].location;
        IntVec2 ctr = new IntVec2(ctr_coords.x, ctr_coords.z);
		
        float invBridgeDist = 0.00125f;
        float val_1, val_2, val_3, scale;
        int maxheight;
        IntVec3 lsCoords = new IntVec3();
        float worldMask;

        for (lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {
            abCoords.x = lsCoords.x + offset.x;

            for (lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                abCoords.z = lsCoords.z + offset.z;

                // get mask value from world create class
                worldMask = biome.GetWorldMask(abCoords.x, abCoords.z);
                
                // get  high and low freq noise vals
                val_2 = (float)lowFreqHillNoise.GetValue(abCoords.x, 0.0, abCoords.z);
                val_2 = (val_2 + 1.0f) * 0.5f;
                // The low noise takes raw world x and z while this one scales them by 0.1, giving
                // effective frequencies of 0.035 and 0.02.
                val_1 = (float)highFreqHillNoise.GetValue(abCoords.x * 0.1f, 0.0, abCoords.z * 0.1f);
                val_1 = (val_1 + 1.0f) * 0.5f;
                // average them
                float valueheight = (val_2 + val_1) * 0.5f;
                // determine distance from the center of the map zero being center and 1.0 being the farthest
                float distFromCtr = Mathf.Sqrt(ctr.SqDistanceTo(abCoords));
                // scale is 1.0 at center and ~0.0 on the far side
                scale = 1.0f - distFromCtr * invBridgeDist;
                // gives us a y position for layer based on dist from the center
                maxheight = (int) (scale * valueheight * worldMask * max_height);

                // iterate the height and determine block type based on height
                for (lsCoords.y = 0; lsCoords.y < maxheight; lsCoords.y++)
                {
                    // Layers at or below y 13 are type 16 regardless of noise and skip the 3D
                    // lookup.
                    if (lsCoords.y <= 13)
                    {
                        voxels.SetVoxel(lsCoords, 16);
                        continue;
                    }
                    abCoords.y = lsCoords.y + offset.y;
                    // Doubling world y squeezes the noise vertically, so the bands change quickly
                    // with height.
                    val_3 = (float)volumeNoise.GetValue(abCoords.x, abCoords.y * 2.0, abCoords.z);
                    val_3 = (val_3 + 1.0f) * 0.5f;

                    // The four bands by sample value are: below 0.15, top 1 over fill 12; below
                    // 0.33, top 5 over 16; below 0.66, top 47 over 16; otherwise top 3 over 2. For
                    // example, a sample of 0.5 on the top voxel gives type 47.
                    if (val_3 < 0.15)
                    {
                        // Only the voxel at maxheight - 1 counts as the top; every layer under it
                        // gets the band's fill type.
                        if (lsCoords.y == (maxheight - 1))
                        {
                            // we are on 'top'
                            voxels.SetVoxel(lsCoords, 1);
                        }
                        else
                        {
                            voxels.SetVoxel(lsCoords, 12);
                        }
                    }
                    else if(val_3 < 0.33)
                    {
                        if (lsCoords.y == (maxheight - 1))
                        {
                            voxels.SetVoxel(lsCoords, 5);
                        }
                        else
                        {
                            voxels.SetVoxel(lsCoords, 16);
                        }
                    }
                    else if (val_3 < 0.66f)
                    {
                        if (lsCoords.y == (maxheight - 1))
                        {
                            // we are on 'top'
                            voxels.SetVoxel(lsCoords, 47);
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
                            voxels.SetVoxel(lsCoords, 3);
                        }
                        else
                        {
                            voxels.SetVoxel(lsCoords, 2);
                        }
                    }
                }
            }
        }
	}
}
