/*
 * Fills columns in the lowest layer of chunks from y = 0 with one material. The height used is the
 * larger of two values. One is ridged noise times max_voxel times the world mask. The other is a
 * mound from billow noise times closeness to the terrain centre, times 30 and the world mask.
 */
using UnityEngine;
using LibNoise; 
using radium; 

public class LowRidgesAndHillsGenerator : IVoxelGenerator {
	
	//Shape Based
	private FastBillow base_noise; 
	private FastRidgedMultifractal noise;
	private float max_voxel; 
	private byte material; 

	public LowRidgesAndHillsGenerator(int seed, int in_max_voxel, byte in_material, int in_biome){
		base_noise = new FastBillow(seed);
		base_noise.Frequency = 0.015f;
		base_noise.OctaveCount = 1;
		base_noise.NoiseQuality = NoiseQuality.Standard;
		noise = new FastRidgedMultifractal(seed);
		noise.Frequency = 0.02f; 
		noise.OctaveCount = 1; 
		noise.NoiseQuality = NoiseQuality.Standard;
		max_voxel = in_max_voxel; 
		material = in_material; 
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		if(chunk.chunkCoord.y > 0) return;
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = chunk.wsOffset;
		
		int x, z, y, columnHeight, mColumnHeight;
		float value;
		
		IntVec3 wsColumnPos = new IntVec3();
		
		IntVec2 center = new IntVec2();
		center.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
		center.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;
		float range = 1f/ center.x * 1f;

		
		for(int xx = 0; xx < container.width; xx++){
			wsColumnPos.x = xx + wsPos.x;
			for(int zz = 0; zz < container.width; zz++){
				wsColumnPos.z = zz + wsPos.z;
				float worldMask = biome.GetWorldMask(wsColumnPos.x, wsColumnPos.z);
				value = (float) noise.GetValue(wsColumnPos.x, 0, wsColumnPos.z);
				value = (value + 1f) * 0.5f;
				// The world mask is applied here and again below, so ridges scale with its square.
				// Example: a mask of 0.5 quarters the ridge height.
				value *= biome.GetWorldMask(wsColumnPos.x, wsColumnPos.z); 
				columnHeight = (int)(value * max_voxel * worldMask);
				value = (float) base_noise.GetValue(wsColumnPos.z, 0, wsColumnPos.x);
				// (v + 2) * 0.5 keeps the mound factor positive, 0.5 to 1.5 for noise from -1 to
				// 1, and the billow is sampled with x and z swapped.
				value = (value + 2f) * 0.5f;
				
				float rel_dist = 1f - Mathf.Sqrt(center.SqDistanceTo(wsColumnPos)) * range;
				// Example: rel_dist 0.5, factor 1 and mask 1 give a mound of 15 voxels. Past
				// center.x rel_dist is negative and the mound contributes nothing.
				mColumnHeight = (int) (rel_dist * 30f * value * worldMask);

				// Taking the maximum lets ridges rise out of the central mound without digging
				// below it.
				columnHeight = (columnHeight > mColumnHeight) ? columnHeight : mColumnHeight;
				for(y = 0; y < columnHeight; y++){
					pos.Set(xx, y, zz);
					container.SetVoxel(pos, material);
				}
				
			}
		}
	}
}
