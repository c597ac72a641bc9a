/*
 * Raises one mountain centred on the terrain, on columns where the world mask is above 0.5. Each
 * column's top is the cube of the closeness to the centre times 230, plus height noise times 30,
 * capped at 255. Inside a column, 3D noise times the world mask, faded over the bottom 10 world
 * voxels, fills voxels at 0.4 or more. Filled voxels take a material from an 8-entry band table
 * keyed by height and strata noise.
 */
using UnityEngine;
using LibNoise;
using radium;
using Material = radium.Material;

public class LoneMountainGenerator : IVoxelGenerator {

	//Shape Based 
	private FastNoise mountainNoise;
	private FastNoise strataNoise; 
	private FastNoise heightNoise; 
	private float max_height;
	
	public LoneMountainGenerator(int seed, int in_max_voxel) {
		mountainNoise = new FastNoise(seed);
		mountainNoise.Frequency = 0.065f;
		mountainNoise.OctaveCount = 1;
		heightNoise = new FastNoise(seed + 1);
		heightNoise.Frequency = 0.025f;
		heightNoise.OctaveCount = 3;
		strataNoise = new FastNoise(seed + 1);
		strataNoise.Frequency = 0.015f;
		strataNoise.OctaveCount = 1;
	}
	private static float FLOOR_HEIGHT = 10f; 
	private static float UNDULATION = 30f; 
	void IVoxelGenerator.EditVoxels(Biome biome, TerrainChunk chunk){
		VoxelContainer container = chunk.voxels;
		IntVec3 pos = new IntVec3();
		IntVec3 wsPos = new IntVec3();
		IntVec3 wsOffset = chunk.wsOffset;
		float noiseVal;
		float noise2d; 
		float worldMask;
		IntVec2 center = new IntVec2();
		center.x = biome.terrain.chunksAlongX * biome.terrain.data.chunkWidth / 2;
		center.z = biome.terrain.chunksAlongZ * biome.terrain.data.chunkWidth / 2;
		// range = 1.5 / center.x makes the falloff reach 0 at two thirds of center.x. Example:
		// with center.x 300 it reaches 0 at 200 voxels.
		float range = 1f/ center.x * 1.5f;
		
		byte material;
		int bandWidth;
		float bandFreqScale = 0.25f;
		byte[] bandMaterials = new byte[8];
		bandMaterials[0] = (byte) Material.TYPE_GRANITE;
		bandMaterials[1] = (byte) Material.TYPE_GRANITE;
		bandMaterials[2] = (byte) Material.TYPE_GRANITE;
		bandMaterials[3] = (byte) Material.TYPE_GRANITE;
		bandMaterials[4] = (byte) Material.TYPE_SANDSTONE;
		bandMaterials[5] = (byte) Material.TYPE_HOLY_STONE;
		bandMaterials[6] = (byte) Material.TYPE_HOLY_STONE;
		bandMaterials[7] = (byte) Material.TYPE_HOLY_STONE;
		
		for(int xx = 0; xx < container.width; xx++) {
			wsPos.x = xx + wsOffset.x;
			for(int zz = 0; zz < container.width; zz++){
				wsPos.z = zz + wsOffset.z;
				worldMask = biome.GetWorldMask(wsPos.x, wsPos.z);
				if(worldMask <= 0.5f) continue; 
				float pos_filter = 1f - Mathf.Sqrt(center.SqDistanceTo(wsPos)) * range;
				noise2d = (float) heightNoise.GetValue(wsPos.x, 0, wsPos.z);
				// Example: pos_filter 0.5 cubes to 0.125, giving about 28 voxels, with height
				// noise adding up to ±30. Past the falloff edge the cube goes negative and the
				// column may stay empty.
				int max_voxel = (int) ((pos_filter * pos_filter * pos_filter * 230) + noise2d * UNDULATION);
				max_voxel = max_voxel >= 255 ? 255 : max_voxel;
				float strataOffset = (float) strataNoise.GetValue (wsPos.x, 0, wsPos.z);
				strataOffset = (strataOffset + 1f) * 0.5f;
				for(int y = 0; y < max_voxel; y++) {
					// pos.y temporarily holds the world-space height for the noise and floor fade
					// below.
					pos.y = y + wsOffset.y;
					noiseVal = (float) mountainNoise.GetValue(wsPos.x, pos.y * 0.5f, wsPos.z); 
					noiseVal = (noiseVal + 1f) * 0.5f;
					noiseVal *= worldMask;
					// Below FLOOR_HEIGHT the noise is scaled by y / 10, so at world y 5 it is
					// halved and at 0 nothing is filled.
					noiseVal *= pos.y >= FLOOR_HEIGHT ? 1f : pos.y / FLOOR_HEIGHT; 
					if(noiseVal >= 0.4f){
						bandWidth = (int) (y * strataOffset * bandFreqScale);
						material = bandMaterials[bandWidth%8];
						// pos.Set replaces the world height with the local y before writing into
						// the chunk.
						pos.Set(xx, y, zz);
						container.SetVoxel(pos, material);
					}
				}			
			}
		}
	}
}
