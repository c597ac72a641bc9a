/*
 * Lays a dirt floor from y = 0 in every column. Each column's height is the product of the
 * closeness to the terrain centre, MAX_HEIGHT, a noise factor and the world mask.
 */
using UnityEngine;
using LibNoise; 
using radium; 
using Material = radium.Material;
public class GoldenFloorGenerator : IVoxelGenerator {

	//Shape Based
	private FastNoise noise; 
	private float MAX_HEIGHT;

	public GoldenFloorGenerator(int seed, float height){

		MAX_HEIGHT = height; 


		noise = new FastNoise(seed);
		noise.Frequency = 0.015f;
		noise.OctaveCount = 3;
	}
	
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){

		VoxelContainer container = chunk.voxels;
		IntVec3 wsPos = chunk.wsOffset;

		float noise_value;

		IntVec3 pos = new IntVec3();
		IntVec2 center = new IntVec2();
		center.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
		center.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;
		// With range = 1 / center.x, rel_dist falls from 1 at the centre to 0 at a distance of
		// center.x. Farther columns get a negative height and receive no voxels.
		float range = 1f/ center.x * 1f;

		float rel_dist;
		int column_height;
		float worldMask;
		for(pos.x = 0; pos.x < container.width; pos.x++){
			int x = pos.x + wsPos.x;
			for(pos.z = 0; pos.z < container.width; pos.z++){
				int z = pos.z + wsPos.z;

				worldMask =  biome.GetWorldMask(x, z);

				// The noise is sampled with x and z swapped.
				noise_value = (float) noise.GetValue(z, 0, x);
				// (v + 2) * 0.5 turns a noise of -1 into 0.5 and 1 into 1.5, so noise varies the
				// height without zeroing it.
				noise_value = (noise_value + 2f) * 0.5f;
				
				rel_dist = 1f - Mathf.Sqrt(center.SqDistanceTo(new IntVec2(x,z))) * range;

				// Example: center.x 256, a column 128 away (rel_dist 0.5), MAX_HEIGHT 40, noise 1
				// and mask 1 give 20 dirt voxels.
				column_height = (int) (rel_dist * MAX_HEIGHT * noise_value * worldMask); 

				for(pos.y = 0; pos.y < column_height; pos.y++) {
					container.SetVoxel(pos, (byte) Material.TYPE_DIRT_LOW);
				}
			}
		}
	}
}
