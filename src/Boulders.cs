/*
 * Adds boulders to the lowest layer of chunks only. Per column, billow noise scaled by the world
 * mask and the biome colour match sets a top between min_voxel and min_voxel + max_voxel. Inside
 * that span, 3D billow noise above 0.4 makes a solid voxel. A second noise picks between voxel
 * type 4 and holey stone for it. Noise is faded in over the first 20 voxels above min_voxel so
 * boulders taper into the ground.
 */
using UnityEngine;
using LibNoise;
using radium;

public class Boulders : IVoxelGenerator {

	//Shape Based
	private Billow noise;
	private FastNoise volumeNoise;
	private float max_voxel;
	private int min_voxel;
	private float FLOOR_FALLOFF;
	private Vector3 biomeColorMask;

	public Boulders(int seed, int in_min_voxel, int in_max_voxel, byte in_material, Vector3 biomeMask){
		noise = new Billow();
		noise.Seed = seed;
		noise.Frequency = 0.013f;
		noise.OctaveCount = 2;
		noise.NoiseQuality = NoiseQuality.Standard;

		volumeNoise = new FastNoise(seed + 1);
		volumeNoise.Frequency = 0.1f;
		volumeNoise.OctaveCount = 2;

		min_voxel = in_min_voxel;
		max_voxel = in_max_voxel; 
		biomeColorMask = biomeMask; 

		FLOOR_FALLOFF = 20f;
	}

	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		if(chunk.chunkCoord.y > 0) return;
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = chunk.wsOffset;

		int x, z, columnHeight;
		float value;

		for(int xx = 0; xx < container.width; xx++){
			x = xx + wsPos.x;
			for(int zz = 0; zz < container.width; zz++){
				z = zz + wsPos.z;
				Vector3 biome_color = biome.GetBiomeColor(x, z); 
				float biomeColor = Vector3.Dot(biome_color, biomeColorMask); 
				float worldMask = biome.GetWorldMask(x, z) * 3.5f;
				worldMask *= biomeColor; 
				value = (float) noise.GetValue(x, 0, z);
				value = (value + 1f) * 0.5f;
				// The combined mask is capped at 1 but not floored, so strong masks only allow
				// full height and weak ones shrink it. Example: world mask 0.2 times 3.5 is 0.7,
				// and with a colour match of 1 the noise is scaled by 0.7.
				value *= worldMask > 1f ? 1f: worldMask; 
				// Example: min_voxel 10, max_voxel 40 and a scaled value of 0.5 give a column top
				// of 30.
				columnHeight = min_voxel + (int) (value * max_voxel);
				int distance = 0; 
				for(int y = min_voxel; y < columnHeight; y++){
					value = (float) noise.GetValue(x, y * 0.55f, z);
					// At distance 0 the noise is zeroed, so the voxel at min_voxel is never solid.
					// At 10 it is halved, and from 20 up it is at full strength.
					value *= distance > FLOOR_FALLOFF ? 1f : distance / FLOOR_FALLOFF; 
					if(value > 0.4f){
						int actualYPos = y + wsPos.y;
						float volumeVal = (float) volumeNoise.GetValue(x, actualYPos * 2, z); 
						volumeVal = (volumeVal + 1f) * 0.5f;
						if(volumeVal > 0.5f){
							pos.Set(xx, y, zz);
							container.SetVoxel(pos, 4);
						}else{
							pos.Set(xx, y, zz);
							container.SetVoxel(pos, BlockDatabase.HOLEY_STONE);
						}

					}
					distance++;
				}
			}
		}
	}
}
