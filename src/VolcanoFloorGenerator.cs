/*
 * Lays a dirt floor from y = 0 around the first landmark's location. Each column's height is the
 * squared closeness to that point times a noise factor, the world mask and 85.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;

public class VolcanoFloorGenerator : IVoxelGenerator {
	
	//Shape Based
	private FastNoise hillNoise;
	private FastNoise volumeNoise; 
	public VolcanoFloorGenerator(int seed){
		hillNoise = new FastNoise(seed);
		hillNoise.Frequency = 0.015f;
		hillNoise.OctaveCount = 2;
		hillNoise.NoiseQuality = NoiseQuality.Standard;
		volumeNoise = new FastNoise(seed);
		volumeNoise.Frequency = 0.065f;
		volumeNoise.OctaveCount = 1;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = chunk.wsOffset;
		float max_height = 85;

		IntVec3 volcano_pos = biome.assets.landmarks [0].location;
		IntVec2 centerXZPos = new IntVec2 (volcano_pos.x, volcano_pos.z);
		float range = 0.002f;

		float noise_value, rel_dist; 
		int column_height;
		float worldMask;
		for(pos.x = 0; pos.x < container.width; pos.x++){
			int x = pos.x + wsPos.x;
			for(pos.z = 0; pos.z < container.width; pos.z++){
				int z = pos.z + wsPos.z;

				worldMask = biome.GetWorldMask(x, z);

				noise_value = (float) hillNoise.GetValue(x, 0, z);
				// (v + 2) * 0.5 maps noise from -1 to 1 onto 0.5 to 1.5, so the noise can raise or
				// lower the floor but never zero it.
				noise_value = (noise_value + 2f) * 0.5f;

				// With range 0.002 the closeness is 1 at the landmark and falls linearly with
				// distance. The Max keeps it from going negative.
				rel_dist = Mathf.Max(0f, 1f - Mathf.Sqrt(centerXZPos.SqDistanceTo(new IntVec2(x,z))) * range);
				// Squaring makes the slope gentler away from the centre; distances past 500
				// stay at zero.
				rel_dist = Mathf.Pow(rel_dist, 2);

				// Example: 250 away the closeness is 0.5, squared to 0.25. With noise 1 and mask 1
				// that gives 21 dirt voxels.
				column_height = (int) (rel_dist * noise_value * worldMask * max_height);

				for(pos.y = 0; pos.y < column_height; pos.y++) {
					container.SetVoxel(pos, (byte) Material.TYPE_DIRT_LOW);
				}
			}
		}
	}
}
