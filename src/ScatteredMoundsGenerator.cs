/*
 * Scatters mounds where the world mask times the second biome colour component is high. Each
 * column's height combines a clamped mound noise, scaled by the configured maximum, with a signed
 * low-frequency noise scaled by 30. Layers up to a toggle height of 15 to 20 are type 16. Above
 * that, a vertically stretched billow noise keeps voxels above 0.45 and colours them from an
 * eight-entry strata table.
 */
using UnityEngine;
using LibNoise;
using radium;

public class ScatteredMoundsGenerator : IVoxelGenerator
{
    private FastNoise lowFreqMoundNoise;
    private FastNoise moundNoise;
	private Billow volumeNoise;
    private FastNoise strataNoise;
    private float moundHeight;
	
	public ScatteredMoundsGenerator(int seed, int maxHeight)
    {
        moundHeight = maxHeight;

        moundNoise = new FastNoise(seed + 2);
        moundNoise.Frequency = 2.0f;
        moundNoise.OctaveCount = 1;
        moundNoise.NoiseQuality = NoiseQuality.Standard;

        lowFreqMoundNoise = new FastNoise(seed + 3);
        lowFreqMoundNoise.Frequency = 0.01f;
        lowFreqMoundNoise.OctaveCount = 1;
        lowFreqMoundNoise.NoiseQuality = NoiseQuality.Standard;

        volumeNoise = new Billow();
        volumeNoise.Seed = seed;
        volumeNoise.Frequency = 0.02f;
        volumeNoise.OctaveCount = 1;
		
		strataNoise = new FastNoise(seed + 1);
        strataNoise.Frequency = 0.015f;
        strataNoise.OctaveCount = 1;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk)
    {
		VoxelContainer voxels = chunk.voxels;
		IntVec3 offset = chunk.wsOffset;
		IntVec3 lsCoords = new IntVec3();
		IntVec3 abCoords = new IntVec3();
        Vector3 biomeColor;
        Vector3 red = new Vector3(0, 1, 0);
		float val_1, val_2, val_3, worldMask;
        byte voxelType = 0;
        int l = 0;
        float stratDiv = 0.25f;
        byte[] strata = new byte[8] { 1, 1, 1, 1, 4, 12, 12, 12 };

        int maxheight;
        int toggleheight;

        for(lsCoords.x = 0; lsCoords.x < voxels.width; lsCoords.x++)
        {                    
            abCoords.x = lsCoords.x + offset.x;

            for(lsCoords.z = 0; lsCoords.z < voxels.width; lsCoords.z++)
            {
                abCoords.z = lsCoords.z + offset.z;

                // get mask value from world create class
                worldMask = biome.GetWorldMask(abCoords.x, abCoords.z);

                biomeColor = biome.GetBiomeColor(abCoords.x, abCoords.z);
                // Dotting with (0, 1, 0) takes only biomeColor's second component, so just that
                // channel scales the mask.
                worldMask *= Vector3.Dot(biomeColor, red);

                // high frequency moundNoise for splatter effect
                val_1 = (float)moundNoise.GetValue(abCoords.x * 0.003f, 0, abCoords.z * 0.003f);
                // Scaling the coordinates by 0.003 brings the effective frequency to 0.006;
                // Clamp01 drops negative samples to 0, so those spots get no mound height.
                val_1 = Mathf.Clamp01(val_1);
                val_1 *= worldMask;

                // below lowFreqMoundNoise used to generate a height value for each column based purely on location
                // so mounds and deeper valleys appear on the map
                val_2 = (float)lowFreqMoundNoise.GetValue(abCoords.x * 1.0, 0, abCoords.z * 1.0);
                // val_2 stays signed, so it can lower the column by up to 30 times the mask.
                val_2 *= worldMask;

                // Example: val_1 0.5, moundHeight 80 and val_2 0.2 give 40 + 6 = 46 layers, with
                // toggleheight 15 + (int)2.5 = 17.
                maxheight = (int)(((val_1 * moundHeight) + (30.0f * val_2)));
                toggleheight = 15 + (int)(5.0f * val_1);

                float strataVal = (float)strataNoise.GetValue(abCoords.x, 0, abCoords.z);
                strataVal = (strataVal + 1.0f) * 0.5f;

                for (lsCoords.y = 0; lsCoords.y < maxheight; lsCoords.y++)
                {
                    if (lsCoords.y <= toggleheight)
                    {
                        voxels.SetVoxel(lsCoords, 16);
                        continue;
                    }

                    abCoords.y = lsCoords.y + offset.y;
                    // The billow is sampled at world y scaled by 0.4, which stretches its shapes
                    // vertically; voxels at or below 0.45 are left as they were.
                    val_3 = (float)volumeNoise.GetValue((double)abCoords.x, (double)(abCoords.y * 0.4f), (double)abCoords.z);
                    val_3 = (val_3 + 1.0f) * 0.5f;

                    if (val_3 > 0.45f)
                    {
                        l = (int)(lsCoords.y * strataVal * stratDiv);
                        voxelType = strata[l % 8];
                        voxels.SetVoxel(lsCoords, voxelType);
                    }
                }
            }
        }
    }
}
